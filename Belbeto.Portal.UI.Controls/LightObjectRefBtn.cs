/*
 * Image button that opens an object selector page as a modal dialog and carries the selection back
 * to the server in a hidden input. Unless a script was assigned explicitly, OnClientClick builds
 * the click script from the settings: DictCode chooses the selector URL, PageWidth and PageHeight
 * set the dialog features, SingleMutiple goes into InputParamObject, and ControlsAndFields names
 * the controls to fill from the result. RenderContents writes its own hidden input and re-renders
 * the value posted under that name. When ResultHiXmlId names an existing HtmlInputHidden on the
 * form, the result goes to that field instead and no input is rendered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Belbeto.Portal.UI.Controls.Design;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    ///     选择器
    /// </summary>
    [ToolboxData("<{0}:LightObjectRefBtn runat=server></{0}:LightObjectRefBtn>")]
    [ToolboxBitmap(typeof(LightPowerGridView), "Resources.logo.bmp")]
    public class LightObjectRefBtn : ImageButton
    {
        public LightObjectRefBtn()
        {
            // This is a default image; an ImageUrl set later in markup or code replaces it.
            this.ImageUrl = ResolveUrl("~/Themes/Images/btn_select.gif");
        }



        /// <summary>
        ///     选择器的返回结果
        /// </summary>
        public XmlDocument Result { get; set; }

        public string ResultInputId
        {
            // The id and the name are the same, so RenderContents can read the posted selection
            // back through Request under this name. For example, ClientID "ctl00_sel" gives
            // "ctl00_sel_res".
            get { return this.ClientID + "_res"; }
        }
        public string ResultInputName
        {
            get { return this.ClientID + "_res"; }
        }

        /// <summary>
        /// 将选择的结果绑到何处
        /// </summary>
        public string ResultHiXmlId
        {
            get
            {
                // Unlike the other properties, an unset value returns null. Both OnClientClick and
                // RenderContents test it with IsNullOrEmpty, so null and "" both mean the control
                // renders its own hidden input.
                if (this.ViewState["HiXmlId"] == null)
                    return null;
                return Convert.ToString(this.ViewState["HiXmlId"]);
            }
            set
            {
                this.ViewState["HiXmlId"] = value;
            }
        }

        /// <summary>
        ///     自定义页面宽度
        /// </summary>
        public Unit PageWidth
        {
            get
            {
                // Unit.Empty has Value 0, so an unset size gives "0px" in the dialog feature
                // string.
                if (ViewState["PWidth"] == null)
                    return Unit.Empty;
                return (Unit)ViewState["PWidth"];
            }
            set
            {
                ViewState["PWidth"] = value;
            }
        }

        /// <summary>
        ///     自定义页面高度
        /// </summary>
        public Unit PageHeight
        {
            get
            {
                if (ViewState["PHeight"] == null)
                    return Unit.Empty;
                return (Unit)ViewState["PHeight"];
            }
            set
            {
                ViewState["PHeight"] = value;
            }
        }

        /// <summary>
        /// s=single
        /// m=mutiple
        /// </summary>
        public string SingleMutiple
        {
            get
            {
                // An unset mode means single selection ("s").
                if (ViewState["SingleMutiple"] == null)
                    return "s";
                return Convert.ToString(ViewState["SingleMutiple"]);
            }
            set
            {
                ViewState["SingleMutiple"] = value;
            }
        }
        /// <summary>
        /// 被赋值的控件ClientID集合;extraFlag配置，多个控件用“|”分隔。设置单个控件属性：控件Id+“;”+解析的属性;给多个控件赋值，情形：从选择器中选择的应用数据可能分别来自于多个XML节点
        /// </summary>
        public string ControlsAndFields
        {
            get
            {
                if (ViewState["ControlsAndFields"] == null)
                    return string.Empty;
                return Convert.ToString(ViewState["ControlsAndFields"]);
            }
            set
            {
                ViewState["ControlsAndFields"] = value;
            }
        }

        /// <summary>
        ///     单击回调处理
        ///     <para>"javascript:" 开头的处理是本地的javascript调用，如 javascript:testParam</para>
        /// </summary>
        [UrlProperty]
        [Editor(typeof(UrlItemListEditor), typeof(UITypeEditor))]
        public override string OnClientClick
        {
            get
            {
                // A script assigned explicitly takes precedence, and none of the selector script
                // is generated then.
                if (string.IsNullOrEmpty(base.OnClientClick))
                {
                    // 弹出框属性
                    string dlgAttrs =
                        string.Format("dialogHeight:{0}px;dialogWidth:{1}px;resizable:Yes;scroll:auto;status:no;", this.PageHeight.Value, this.PageWidth.Value);

                    string appendFieldValueScript = string.Empty;

                    //遍历选择器输出XML的属性，一次赋值到相应控件
                    if (ControlsAndFields != string.Empty)
                    {
                        // For example "txtName;name|txtCode;code" gives two statements of the form
                        // $('#<clientId>').val(r.buildAttrJson('o', 'name'));. Each entry must
                        // contain a ';' followed by the attribute, and its id is looked up with
                        // FindControl in this button's naming container.
                        string[] fields = ControlsAndFields.Split('|');
                        foreach (string s in fields)
                        {
                            Control ctl = FindControl(s.Split(';')[0]);
                            string clientId = ctl.ClientID;
                            appendFieldValueScript += string.Format("$('#{0}').val(r.buildAttrJson('o', '{1}')); ", clientId, s.Split(';')[1]);
                        }
                    }

                    //  弹出选择器
                    var resultInputId = this.ResultInputId;
                    if (!string.IsNullOrEmpty(this.ResultHiXmlId))
                    {
                        //以页面上已有的隐藏域的Client ID为结果字段的渲染name
                        HtmlInputHidden hiXml = this.Page.Form.FindControl(this.ResultHiXmlId) as HtmlInputHidden;
                        resultInputId = hiXml.ClientID;
                    }

                    // The doubled braces escape string.Format. Both branches return false, so the
                    // click never posts back by itself, and the field assignments run only when
                    // the selector returns a non-null result.
                    string scr = string.Format(
  @"var param = new InputParamObject('{0}'); 
                                                    var r=buildSelector('{1}',param,null, '{2}', '{3}'); 
                                                    if(r!=null){{ {4} return false;}} else{{return false;}}", this.SingleMutiple,
                                                    resultInputId,
                                                    this.ResolveUrl(string.Format("~/Custom/list/ObjectSelector.aspx?dictcode={0}", DictCode)),
                                                    dlgAttrs, appendFieldValueScript);

                    return scr;
                }
                else
                {
                    return base.OnClientClick;
                }
            }
            set
            {
                base.OnClientClick = value;
            }
        }

        public string DictCode
        {
            get
            {
                return Convert.ToString(ViewState["DictCode"]);
            }
            set
            {
                ViewState["DictCode"] = value;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(this.ResultHiXmlId))
            {
                // Writing the posted value back, HTML-encoded, keeps the last selection in the
                // hidden input across postbacks.
                string selectResult = this.Page.Request[this.ResultInputName];

                writer.Write(string.Format(
@"<input ruant='server' type='hidden' id='{0}' name='{1}' value='{2}'/>",
             this.ResultInputId, this.ResultInputName, HttpUtility.HtmlEncode(selectResult)));
            }

            base.RenderContents(writer);

        }

    }
}
