namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// XPDL package, the root element Package of a .xpdl file. Processes added to it get the
    /// package as owner.
    /// </summary>
    [Serializable]
    [XmlType(Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    [XmlRoot("Package", Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false)]
    public class PackageType
    {
        private WorkflowProcesses workflowProcessesField;
        private string idField;
        private string nameField;

        public PackageType()
        {
            this.workflowProcessesField = new WorkflowProcesses(this);
        }

        [XmlArrayItem("WorkflowProcess", IsNullable=false)]
        public WorkflowProcesses WorkflowProcesses
        {
            get
            {
                return this.workflowProcessesField;
            }
            set
            {
                this.workflowProcessesField = value;
            }
        }

        [XmlAttribute(DataType="NMTOKEN")]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [XmlAttribute]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <summary>
        /// A process is copied (Clone) together with its package. Each transition of the copy is
        /// given its transition list, which OTHERWISE conditions look through.
        /// </summary>
        [OnDeserialized]
        private void SetTransitionOwners(StreamingContext context)
        {
            foreach (WorkflowProcess process in this.WorkflowProcesses)
            {
                SetTransitionOwner(process.Transitions);
                foreach (ActivitySet activitySet in process.ActivitySets)
                {
                    SetTransitionOwner(activitySet.Transitions);
                }
            }
        }

        private static void SetTransitionOwner(Transitions transitions)
        {
            if (transitions == null) return;
            foreach (Transition transition in transitions)
            {
                transition.Owner = transitions;
            }
        }
    }
}
