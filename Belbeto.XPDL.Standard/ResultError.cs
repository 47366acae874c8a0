/*
 * Maps an XPDL ResultError element whose only data is the ErrorCode attribute, kept as a plain
 * string.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class ResultError
    {
        private string errorCodeField;

        [XmlAttribute]
        public string ErrorCode
        {
            get
            {
                return this.errorCodeField;
            }
            set
            {
                this.errorCodeField = value;
            }
        }
    }
}
