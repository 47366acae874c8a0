/*
 * Data-contract record describing a resource by ID, name, code and role; unlike ContractResource
 * it has no task link, unit or edit status.
 */
using System.Runtime.Serialization;

namespace Belbeto.GanttLib
{
    [DataContract]
    public class ResourceItem
    {
        //ID
        [DataMember]
        public string ID { get; set; }
        /// <summary>
        /// 资源姓名
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 资源编号
        /// </summary>
        [DataMember]
        public string Code { get; set; }
        /// <summary>
        /// 资源角色
        /// </summary>
        [DataMember]
        public string Role { get; set; }
    }
}
