using System.Collections.Generic;

namespace Belbeto.Portal.BDM
{
    public class BDDataObject
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 子对象
        /// </summary>
        public List<BDDataObject> Properties { get; set; }
    }
}
