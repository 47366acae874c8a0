/*
 * A data-contract project that carries an untyped ID and ParentID, its task list, user field
 * access, field configuration lists and a project-level AccessLevel.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Belbeto.GanttLib
{
    [DataContract]
    public class ContractProject
    {
        [DataMember]
        public object ID { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public List<ContractTask> Tasks { get; set; }
        [DataMember]
        public object ParentID { get; set; }

        [DataMember]
        public ContractType.UserFieldAccess UserFieldAccess { get; set; }

        /// <summary>
        /// Reuses the XmlSerializer configuration types StandardField and CustomField, so column
        /// settings travel with the project data.
        /// </summary>
        [DataMember]
        public List<DataConfig.StandardField> StandardFields { get; set; }

        [DataMember]
        public List<DataConfig.CustomField> CustomFields { get; set; }

        [DataMember]
        public AccessLevel AccessLevel { get; set; }
    }
}
