/*
 * Sibling members in document order, each mapped from a TablixMember child.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 层次结构成员集合
    /// </summary>
    [Serializable]
    public partial class TablixMembersType
    {
        [XmlElement("TablixMember")]
        public TablixMemberType[] TablixMember;
    }
}
