/*
 * Holds the DataSet child elements as an array; GetDataSets substitutes an empty array when it is
 * null.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 数据集集合
    /// </summary>
    [Serializable]
    public partial class DataSetsType
    {
        [XmlElement("DataSet")]
        public DataSetType[] DataSet;
    }
}
