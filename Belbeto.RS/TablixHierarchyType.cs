/*
 * Row or column hierarchy; Items wraps the top-level TablixMembers element that holds the members.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 行或列的层次结构
    /// </summary>
    [Serializable]
    public partial class TablixHierarchyType
    {
        [XmlElement("TablixMembers", typeof(TablixMembersType))]
        public object[] Items;
    }
}
