/*
 * Maps an XPDL 1.0 element whose only data is a PropertyId attribute; XmlSerializer reads and
 * writes it under the XPDL 1.0 namespace.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class PropertyInput
    {
        private string propertyIdField;

        /// <summary>
        /// Typed as an NMTOKEN, which is a single name token with no spaces.
        /// </summary>
        [XmlAttribute(DataType="NMTOKEN")]
        public string PropertyId
        {
            get
            {
                return this.propertyIdField;
            }
            set
            {
                this.propertyIdField = value;
            }
        }
    }
}
