/*
 * Renders a read-only text box, a multi-line text box or a link button that opens a hidden,
 * absolutely positioned popup. The popup holds a zTree list and an optional confirm button. OnInit
 * builds the child controls from ShowType, Title, CssClass, Width and the tree sizes, so those
 * must be set before the Init phase. OnPreRender serializes the data source and the current
 * selection into an options object and registers a startup call of the client toDropDownSelector
 * plugin on this control's element. The selection comes back through three hidden inputs holding
 * JSON, which Values, Texts and GetSelectItems parse on the server, and a postback aimed at this
 * control raises SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Belbeto.Framework;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:DropDownSelector runat=server></{0}:DropDownSelector>")]
    public class DropDownSelector : WebControl, IPostBackEventHandler
    {
        /// <summary>
        /// Child controls are created once per instance and wired together in OnInit; their IDs are
        /// this control's ID plus a fixed suffix.
        /// </summary>
        private LightTextBox textbox = new LightTextBox();
        private LinkButton button = new LinkButton();
        /// <summary>
        /// Holds the selected values as a JSON string array; Values reads and writes it, and
        /// OnPreRender sends it to the client as SelectValue.
        /// </summary>
        private HtmlInputHidden hiValue = new HtmlInputHidden();
        /// <summary>
        /// Holds the matching display texts as a JSON string array, read by Texts.
        /// </summary>
        private HtmlInputHidden hiText = new HtmlInputHidden();
        /// <summary>
        /// Holds the selected nodes as a JSON array, which GetSelectItems deserializes into a type
        /// the caller chooses.
        /// </summary>
        private HtmlInputHidden hiNode = new HtmlInputHidden();
        /// <summary>
        /// Popup container; OnInit hides it, positions it absolutely and places the tree list and
        /// then the confirm area inside it.
        /// </summary>
        private HtmlGenericControl div = new HtmlGenericControl { TagName = "div" };
        private HtmlGenericControl ul = new HtmlGenericControl { TagName = "ul" };
        private HtmlGenericControl sureDiv = new HtmlGenericControl { TagName = "div" };
        private HtmlInputButton sureBtn = new HtmlInputButton { Value = "确定" };

        /// <summary>
        /// 构造函数
        /// </summary>
        public DropDownSelector()
        {
            // ShowType is a plain property, not view state, so markup or code must set it before
            // OnInit on every request.
            this.ShowType = CtrlType.HiddenInput;
        }
        /// <summary>
        /// 数据源
        /// </summary>
        public object DataSource
        {
            get
            {
                if (ViewState["DataSource"] == null) return null;
                // The value is stored as JSON text, so it comes back as Json.NET's untyped object
                // model, not the original type: a list of entities returns as a JSON array object.
                return JsonConvert.DeserializeObject(ViewState["DataSource"].ToString());
            }
            set
            {
                if (value == null) ViewState["DataSource"] = null;
                else
                {
                    // Serializing on set keeps view state a plain string, so the assigned object
                    // needs no view-state serialization support of its own.
                    ViewState["DataSource"] = JsonConvert.SerializeObject(value);
                }
            }
        }
        /// <summary>
        /// 树形标题
        /// </summary>
        public string Title
        {
            get
            {
                // Fallback title when none is set; the title also becomes the text box tooltip and
                // the button caption.
                if (ViewState["Title"] == null) return "点击选择";
                return ViewState["Title"].ToString();
            }
            set
            {
                ViewState["Title"] = value;
            }
        }

        public Unit TreeWidth { get; set; }
        public Unit TreeHeight { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IsMutiple
        {
            get
            {
                bool b = false;
                if (ViewState["IsMutiple"] != null)
                {
                    // A missing entry means single selection.
                    b = Convert.ToBoolean(ViewState["IsMutiple"]);
                }
                return b;
            }
            set
            {
                ViewState["IsMutiple"] = value;
            }
        }

        /// <summary>
        /// 显示确定按钮
        /// </summary>
        public bool ShowSureBtn
        {
            get
            {
                // The confirm button shows unless it is turned off.
                bool b = true;
                if (ViewState["ShowSureBtn"] != null)
                {
                    b = Convert.ToBoolean(ViewState["ShowSureBtn"]);
                }
                return b;
            }
            set
            {
                ViewState["ShowSureBtn"] = value;
            }
        }
        /// <summary>
        /// 控件类型
        /// </summary>
        public CtrlType ShowType { get; set; }

        /// <summary>
        /// 按钮URL
        /// </summary>
        [UrlProperty]
        public string ButtonImgUrl
        {
            get
            {
                return Convert.ToString(this.ViewState["ButtonImgUrl"]);
            }
            set
            {
                this.ViewState["ButtonImgUrl"] = value;
            }
        }

        /// <summary>
        /// CSS样式
        /// </summary>
        public override string CssClass { get; set; }

        /// <summary>
        /// Layout and child IDs are fixed here, so later changes to ShowType, Title or the sizes
        /// have no effect for this request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            button.ID = this.ID + "_button";
            button.Width = this.Width;

            textbox.ID = this.ID + "_textbox";
            textbox.Width = this.Width;
            // Read-only keeps typing out, so the field shows only what the popup selection writes
            // into it.
            textbox.Attributes.Add("readonly", "readonly");
            textbox.Attributes.Add("title", this.Title);
            if (this.ShowType == CtrlType.Button)
            {
                HtmlGenericControl span = new HtmlGenericControl()
                {
                    TagName = "span",
                    InnerText = this.Title
                };
                if (!string.IsNullOrEmpty(this.ButtonImgUrl))
                {
                    // Inserted at index 0 so the image renders before the title text inside the
                    // span.
                    span.Controls.AddAt(0, new HtmlImage() { Src = this.ButtonImgUrl });
                }
                button.Controls.Add(span);
                this.Controls.Add(button);
            }
            else if (this.ShowType == CtrlType.MultipleText)
            {
                textbox.TextMode = TextBoxMode.MultiLine;
                textbox.EnableTheming = false;
                textbox.CssClass = "kpms-textarea";
                this.Controls.Add(textbox);
            }
            else
            {
                this.Controls.Add(textbox);
            }

            if (!string.IsNullOrEmpty(this.CssClass))
            {
                textbox.CssClass = this.CssClass;
                button.CssClass = this.CssClass;
            }

            hiValue.ID = this.ID + "_hiValue";
            hiText.ID = this.ID + "_hiText";
            hiNode.ID = this.ID + "_hiNode";
            div.ID = this.ID + "_div";
            ul.ID = this.ID + "_ul";
            sureBtn.ID = this.ID + "_sureBtn";

            // The hidden inputs are added in every mode, so posted selection data reaches them
            // whatever ShowType is.
            this.Controls.Add(hiValue);
            this.Controls.Add(hiText);
            this.Controls.Add(hiNode);
            div.Controls.Add(ul);
            div.Style.Add("display", "none");
            div.Style.Add("position", "absolute");
            ul.Style.Add("margin-top", "0");
            // TreeWidth and TreeHeight are plain properties read here, so they too must be set
            // before Init.
            ul.Style.Add("width", this.TreeWidth.ToString());
            ul.Style.Add("height", this.TreeHeight.ToString());
            ul.Style.Add("overflow", "auto");
            sureDiv.Controls.Add(sureBtn);
            div.Controls.Add(sureDiv);

            ul.Attributes.Add("class", "ztree dropdownselector_ul");
            sureDiv.Attributes.Add("class", "dropdownselector_surediv");
            sureBtn.Attributes.Add("class", "dropdownselector_surebtn");
            div.Attributes.Add("class", "dropdownselector_div");
            // An invisible control is not rendered, so the confirm button drops out while the tree
            // list stays.
            if (!this.ShowSureBtn) sureDiv.Visible = false;
            this.Controls.Add(div);
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The lookup by a fixed ID adds the stylesheet once per page even with several
            // selectors; Page.Header is only available when the page head runs at the server.
            if (this.Page.Header.FindControl("ZTreeCss") == null)
            {
                HtmlLink link = new HtmlLink();
                link.ID = "ZTreeCss";
                link.Attributes.Add("type", "text/css");
                link.Attributes.Add("rel", "stylesheet");
                link.Attributes.Add("href", "~/Themes/Styles/zTreeStyle.css");
                this.Page.Header.Controls.Add(link);
            }
            // Registrations under fixed keys are emitted once per page however many selectors
            // render.
            this.Page.ClientScript.RegisterClientScriptInclude("zTree", this.ResolveUrl("~/UI/Script/jquery.ztree.all-3.5.min.js"));
            this.Page.ClientScript.RegisterClientScriptResource(typeof(LightObjectSelector), "Belbeto.Portal.UI.Controls.Resources.Script.dropdownselector.js");

            // Doubled braces are literal braces in string.Format. The result looks like
            // {Data:[...],SelectValue:'[\"a\"]',IsMutiple:'False',ClientClick:null,PostBack:'True',Enabled:'True',Type:'HiddenInput'},
            // with the flags arriving as the strings True or False.
            string jsonformat = "{{Data:{0},SelectValue:'{1}',IsMutiple:'{2}',ClientClick:{3},PostBack:'{4}',Enabled:'{5}',Type:'{6}'}}";

            string jsonData = string.Format(jsonformat
                  , JsonConvert.SerializeObject(this.DataSource, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml })
                  , HttpUtility.JavaScriptStringEncode(hiValue.Value)//显示当前已选择内容
                  , this.IsMutiple
                  , string.IsNullOrEmpty(this.OnClientClick) ? "null" : this.OnClientClick
                  , this.SelectedIndexChanged != null
                  , this.Enabled
                  , this.ShowType);

            string js = string.Format("$('#{0}').toDropDownSelector({1});", this.ClientID, jsonData);
            // Keyed by ClientID, so each selector on the page registers its own initialization.
            ScriptManager.RegisterStartupScript(this, this.GetType(), this.ClientID + "_contentgrid", js, true);
            // Enabled is applied at PreRender rather than Init so that changes made during event
            // handling still take effect.
            this.textbox.Enabled = this.Enabled;
            this.button.Enabled = this.Enabled;
            base.OnPreRender(e);
        }
        /// <summary>
        /// 获取名称列表
        /// </summary>
        public List<string> Texts
        {
            get
            {
                // Reads what the client posted back; an empty field yields an empty list, and text
                // that is not a JSON string array makes deserialization throw.
                string texts = hiText.Value;
                List<string> list = new List<string>();
                if (!String.IsNullOrEmpty(texts))
                    list = JsonConvert.DeserializeObject<List<string>>(texts);
                return list;
            }
        }

        /// <summary>
        /// 获取或设置值列表（仅支持List<string>,否则出错）
        /// </summary>
        public List<string> Values
        {
            get
            {
                string values = hiValue.Value;
                List<string> list = new List<string>();
                if (!String.IsNullOrEmpty(values))
                    list = JsonConvert.DeserializeObject<List<string>>(values);
                return list;
            }
            set
            {
                if (value == null) hiValue.Value = String.Empty;
                else
                {
                    // Writing JSON here also changes what OnPreRender sends as SelectValue, so
                    // setting Values preselects items on the client.
                    hiValue.Value = JsonConvert.SerializeObject(value);
                }
            }
        }

        /// <summary>
        /// 获取选择的项目集合（dataSource是由web GridView控件构造，不能直接转换成实体，需要后台解析）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> GetSelectItems<T>()
        {
            List<T> dataSource = new List<T>();
            if (!String.IsNullOrEmpty(hiNode.Value))
            {
                // The JSON comes from client-side node objects, so T needs properties whose names
                // match their fields for those values to be filled.
                dataSource = JsonConvert.DeserializeObject<List<T>>(hiNode.Value);
            }
            return dataSource;
        }

        private string onClientClick;
        /// <summary>
        /// 点击列表项目的客户端回调函数
        /// </summary>
        public string OnClientClick
        {
            get { return onClientClick; }
            set
            {
                onClientClick = value;
            }
        }

        /// <summary>
        /// 选择时触发
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        /// <summary>
        /// 触发点击事件
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnClick(EventArgs e)
        {
            // Handlers are optional; with none attached the call does nothing.
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, e);
            }
        }

        /// <summary>
        /// 回发触发事件
        /// </summary>
        /// <param name="eventArgument"></param>
        public void RaisePostBackEvent(string eventArgument)
        {
            // The event argument is ignored; every postback that targets this control raises
            // SelectedIndexChanged with empty arguments.
            this.OnClick(EventArgs.Empty);
        }
    }
}
