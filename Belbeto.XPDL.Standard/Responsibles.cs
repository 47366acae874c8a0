/*
 * Maps the Responsibles list. Each array entry becomes a sibling Responsible element, and
 * RedefinableHeader holds this list under its Responsibles member.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class Responsibles
    {
        private Responsible[] responsibleField;

        [XmlElement("Responsible")]
        public Responsible[] Responsible
        {
            get
            {
                return this.responsibleField;
            }
            set
            {
                this.responsibleField = value;
            }
        }
    }
}
