/*
 * Image input control that carries the common form-control properties plus settings for an option
 * source: whether to save display text and the text field, parameter type, system parameter ID,
 * table, value and text columns, filter and sort, a list of options and repeat layout. Only
 * auto-properties are declared in this partial class, with no behaviour of their own.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Web.UI.HtmlControls;
using System.Xml.Schema;
using System.Web.UI.WebControls;

namespace Belbeto.Portal.UI.Controls
{
    public partial class XHtmlInputImage : HtmlInputImage, IXControl, IXmlSerializable
    {
        public string XActiveStatus
        {
            get;
            set;
        }

        public string XDisplayStatus
        {
            get;
            set;
        }

        public string ParentId
        {
            get;
            set;
        }

        public int Trpos
        {
            get;
            set;
        }

        public int Tdpos
        {
            get;
            set;
        }

        public string CtrlName
        {
            get;
            set;
        }

        public string DefaultValue
        {
            get;
            set;
        }

        public string DefaultAct
        {
            get;
            set;
        }

        public bool IsDataCustom
        {
            get;
            set;
        }

        public string XField
        {
            get;
            set;
        }

        public string XTableName
        {
            get;
            set;
        }

        public bool XReq
        {
            get;
            set;
        }

        public bool IsSaveText
        {
            get;
            set;
        }

        public string TextField
        {
            get;
            set;
        }

        /// <summary>
        /// The Param* group below is declared identically on XHtmlTable; each holds a plain string
        /// with no validation.
        /// </summary>
        public string ParamType
        {
            get;
            set;
        }

        public string SystemParamId
        {
            get;
            set;
        }

        public string ParamTable
        {
            get;
            set;
        }

        public string ParamValue
        {
            get;
            set;
        }

        public string ParamText
        {
            get;
            set;
        }

        public string ParamFilter
        {
            get;
            set;
        }

        public string ParamSort
        {
            get;
            set;
        }

        /// <summary>
        /// Options has no initializer here, so it holds null until assigned.
        /// </summary>
        public List<string> Options
        {
            get;
            set;
        }

        /// <summary>
        /// Direction and RepeatColumns use the WebControls RepeatDirection layout types for
        /// arranging options.
        /// </summary>
        public RepeatDirection Direction
        {
            get;
            set;
        }

        public int RepeatColumns
        {
            get;
            set;
        }
    }
}
