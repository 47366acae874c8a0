/*
 * Maps an XPDL record type to its list of members for XmlSerializer.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class RecordType
    {
        private Member[] memberField;

        /// <summary>
        /// Each array entry is written as a Member element directly under the record, with no
        /// wrapping element. A null array writes none.
        /// </summary>
        [XmlElement("Member")]
        public Member[] Member
        {
            get
            {
                return this.memberField;
            }
            set
            {
                this.memberField = value;
            }
        }
    }
}
