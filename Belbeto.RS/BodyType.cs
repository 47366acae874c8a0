using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表主体
    /// </summary>
    [Serializable]
    public partial class BodyType
    {
        /// <summary>
        /// 主体中的报表项
        /// </summary>
        public ReportItemsType ReportItems;
    }
}
