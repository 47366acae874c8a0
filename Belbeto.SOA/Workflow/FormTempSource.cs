/*
 * Data tree for form templates: each module holds two scope lists, HScopes and VScopes, and each
 * scope holds its forms; every member is a plain settable property.
 */
using System.Collections.Generic;

namespace Belbeto.SOA.Workflow
{
    public class FormTempSource
    {
        /// <summary>
        /// 视图设计 模块（流程 or 非）
        /// </summary>
        public List<FormModule> Modules { get; set; }

        public class FormModule
        {
            public string Id { get; set; }

            public string Name { get; set; }

            public List<FormScope> HScopes { get; set; }

            public List<FormScope> VScopes { get; set; }
        }

        /// <summary>
        /// Inside FormTempSource this nested FormScope hides the Workflow.FormScope class, so
        /// FormModule's scope lists use this Id, Name and Forms shape.
        /// </summary>
        public class FormScope
        {
            public string Id { get; set; }

            public string Name { get; set; }

            public List<Form> Forms { get; set; }
        }

        public class Form
        {
            public string Id { get; set; }

            public string Name { get; set; }

            public string PName { get; set; }

            public string XpdlId { get; set; }

            public string PVer { get; set; }

            public string MVer { get; set; }
        }
    }
}
