/*
 * Each Action child element is read into Items as an ActionType.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 操作集合
    /// </summary>
    [Serializable]
    public partial class ActionsType
    {
        [XmlElement("Action", typeof(ActionType))]
        public object[] Items;
    }
}
