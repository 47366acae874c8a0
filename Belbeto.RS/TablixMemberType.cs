/*
 * One hierarchy member. Its Group, SortExpressions, TablixHeader and nested TablixMembers arrive
 * in Items in document order and are distinguished by runtime type. The nested members form the
 * tree.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 层次结构成员：分组、排序、表头与子成员；叶成员（如 &lt;TablixMember /&gt;）的 Items 为 null
    /// </summary>
    [Serializable]
    public partial class TablixMemberType
    {
        [XmlElement("Group", typeof(GroupType))]
        [XmlElement("SortExpressions", typeof(SortExpressionsType))]
        [XmlElement("TablixHeader", typeof(TablixHeaderType))]
        [XmlElement("TablixMembers", typeof(TablixMembersType))]
        public object[] Items;
    }
}
