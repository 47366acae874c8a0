using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;

namespace Belbeto.Portal.UI.Controls.Design
{
    /// <summary>
    /// Design-time editor of a control's OnClientClick: a URL opened by the control
    /// ("javascript:" values are local script calls). The property grid shows the URL picker
    /// dialog of System.Web's UrlEditor; at run time the attribute is only read by designers.
    /// </summary>
    public class UrlItemListEditor : UrlEditor
    {
        /// <summary>
        /// 选择对话框的标题
        /// </summary>
        protected override string Caption
        {
            get { return "选择URL"; }
        }

        /// <summary>
        /// 选择对话框的文件过滤
        /// </summary>
        protected override string Filter
        {
            get { return "Web Files (*.aspx;*.htm;*.html)|*.aspx;*.htm;*.html|All Files (*.*)|*.*"; }
        }
    }
}
