/*
 * Maps an XPDL Reference element, whose only data is the id of an activity. The id is kept in the
 * ActivityId attribute and typed as an NMTOKEN.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class Reference
    {
        private string activityIdField;

        [XmlAttribute(DataType="NMTOKEN")]
        public string ActivityId
        {
            get
            {
                return this.activityIdField;
            }
            set
            {
                this.activityIdField = value;
            }
        }
    }
}
