using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表节（RDL 2010 起）
    /// </summary>
    [Serializable]
    public partial class ReportSectionType
    {
        /// <summary>
        /// 报表节的主体
        /// </summary>
        public BodyType Body;
    }
}
