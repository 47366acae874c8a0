/*
 * Maps a Tablix element. The corner, body, both hierarchies, filters and sorting are typed
 * children, while the fixed-header flags and the data set name stay raw strings.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix（表、矩阵、列表）：角、主体、行列层次结构、数据集、筛选与排序、固定表头
    /// </summary>
    [Serializable]
    public partial class TablixType
    {
        public TablixCornerType TablixCorner;
        public TablixBodyType TablixBody;
        public TablixHierarchyType TablixColumnHierarchy;
        public TablixHierarchyType TablixRowHierarchy;
        /// <summary>
        /// These hold the element text as written, so callers must interpret values such as true or
        /// false themselves.
        /// </summary>
        public string FixedColumnHeaders;
        public string FixedRowHeaders;
        public string DataSetName;
        public FiltersType Filters;
        public SortExpressionsType SortExpressions;

        [XmlAttribute(DataType = "normalizedString")]
        public string Name;
    }
}
