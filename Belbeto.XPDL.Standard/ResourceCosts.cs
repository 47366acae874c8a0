/*
 * Maps a named resource cost for XmlSerializer. The name, the amount and the cost unit of time are
 * written as child elements in the order they are declared.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class ResourceCosts
    {
        private string resourceCostNameField;
        /// <summary>
        /// This is a decimal value type, so it is always written, as 0 when it was never set.
        /// </summary>
        private decimal resourceCostField;
        /// <summary>
        /// This is also a value type with no Specified flag, so an unset value is written as the
        /// enum's default member.
        /// </summary>
        private ResourceCostsCostUnitOfTime costUnitOfTimeField;

        public string ResourceCostName
        {
            get
            {
                return this.resourceCostNameField;
            }
            set
            {
                this.resourceCostNameField = value;
            }
        }

        public decimal ResourceCost
        {
            get
            {
                return this.resourceCostField;
            }
            set
            {
                this.resourceCostField = value;
            }
        }

        public ResourceCostsCostUnitOfTime CostUnitOfTime
        {
            get
            {
                return this.costUnitOfTimeField;
            }
            set
            {
                this.costUnitOfTimeField = value;
            }
        }
    }
}
