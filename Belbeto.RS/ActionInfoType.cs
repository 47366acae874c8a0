/*
 * XmlSerializer fills Items with one ActionsType for each Actions child element.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 操作信息
    /// </summary>
    [Serializable]
    public partial class ActionInfoType
    {
        [XmlElement("Actions", typeof(ActionsType))]
        public object[] Items;
    }
}
