/*
 * Renders a lookup field as a one-row table. The table holds either a read-only text input or,
 * when enabled and Writeable, the span itself made content-editable. Two hidden inputs carry the
 * selected value and the result XML, and an optional button opens a selection page as a dialog or
 * an iframe. In PreRender the control registers client functions named from its ClientID (filter,
 * before-select, after-select), and the dialog, iframe and autocomplete calls receive those names.
 * Filter and ResultForControls entries are turned into JavaScript expressions so that control
 * values are read in the browser. After postback, GetAttr parses ResultXml, and the button's
 * postback raises Click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;

using System.Web.UI.WebControls;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Reflection;
using Belbeto.Framework;
using System.Web.Script.Serialization;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 对象选择控件
    /// </summary>
    [ToolboxData("<{0}:LightObjectSelector runat=server></{0}:LightObjectSelector>")]
    public class LightObjectSelector : WebControl, IPostBackEventHandler
    {
        /// <summary>
        /// Used as the button image whenever ImageUrl is empty; Render resolves it through
        /// ResolveUrl either way.
        /// </summary>
        const string DEFAULT_IMG = "~/Themes/Images/look-up.gif";
        /// <summary>
        /// Value and HiddenClientID read through to this input. The selected value therefore
        /// travels as posted form data, not ViewState, and its ID is derived in OnInit.
        /// </summary>
        private HtmlInputHidden hiValue = new HtmlInputHidden();
        /// <summary>
        /// Backs ResultXml, which is the text GetAttr parses after a selection has been posted
        /// back.
        /// </summary>
        private HtmlInputHidden hiXml = new HtmlInputHidden();
        public LightObjectSelector()
        {
            // ShowSelectBtn is a plain auto-property, not ViewState, so this default of true
            // applies on every request unless markup or code sets it again.
            this.ShowSelectBtn = true;
        }
        /// <summary>
        /// 选择控件样式类名
        /// </summary>
        private string SelectorClass
        {
            get
            {
                // Class of the outer table written at the start of Render.
                return "choose-table";
            }
        }

        #region 属性
        /// <summary>
        /// 用于指定子页面打开的方式，（模态、线模态、浮动子窗口）
        /// </summary>
        public DialogMode SelectPageMode { get; set; }

        /// <summary>
        /// 获取或设置数据源的选择方式
        /// </summary>
        public SourceMode SourceMode { get; set; }



        /// <summary>
        /// 选择文本框的输入模式（多行还是单行）
        /// </summary>
        public TextBoxMode TextBoxMode { get; set; }


        /// <summary>
        /// 获取或设置隐藏域的值
        /// </summary>
        public string Value
        {
            // Nothing is stored in ViewState here. The value is restored from the posted hidden
            // field and written back out by RenderChildren and RenderInput.
            get { return hiValue.Value; }
            set { hiValue.Value = value; }
        }

        /// <summary>
        /// 返回隐藏域的客户端ID
        /// </summary>
        public String HiddenClientID
        {
            get { return hiValue.ClientID; }
        }
        /// <summary>
        /// 返回隐藏域的客户端ID
        /// </summary>
        public String HiddenXmlClientID
        {
            get { return hiXml.ClientID; }
        }
        /// <summary>
        /// 窗口选择的属性值
        /// </summary>
        public string ResultAttr
        {
            get
            {

                // Falls back to "name" when never set; the value is passed to every client open
                // and autocomplete call.
                if (this.ViewState["ResultAttr"] == null)
                    return "name";
                return System.Convert.ToString(this.ViewState["ResultAttr"]);

            }
            set { this.ViewState["ResultAttr"] = value; }
        }

        /// <summary>
        /// 是否隐藏选择控件的边框
        /// </summary>
        public bool IsHideBorder
        {
            get
            {
                if (this.ViewState["IsHideBorder"] == null)
                    return false;
                return System.Convert.ToBoolean(this.ViewState["IsHideBorder"]);
            }
            set { this.ViewState["IsHideBorder"] = value; }
        }
        /// <summary>
        /// 此页面的地址(不包括文件名和地址字符串,src=xxxxxx?name=22)
        /// </summary>
        public string PageUrl
        {
            get
            {
                if (this.ViewState["PageUrl"] == null)
                    return string.Empty;
                return System.Convert.ToString(this.ViewState["PageUrl"]);
            }
            set
            {
                // The comparison ignores case. Only a genuinely different URL clears Value and
                // ResultXml and stores the new URL. For example, setting "~/A.aspx" and then
                // "~/a.aspx" keeps the earlier selection and the earlier spelling.
                if (string.Compare(System.Convert.ToString(this.ViewState["PageUrl"]), value, true) != 0)
                {
                    this.Value = string.Empty;
                   this.ResultXml = string.Empty;
                   this.ViewState["PageUrl"] = value;
                }
            }
        }
        /// <summary>
        /// 页面请求的Handler地址
        /// </summary>
        public string HandlerUrl
        {
            get
            {
                // Default endpoint, used only by GetAutocompleteScript when SourceMode is not
                // SelectorPage.
                if (this.ViewState["HandlerUrl"] == null)
                    return this.ResolveUrl("~/Sys/Handler/JsonSelectorHandler.ashx");
                return System.Convert.ToString(this.ViewState["HandlerUrl"]);
            }
            set { this.ViewState["HandlerUrl"] = value; }
        }
        /// <summary>
        /// 标识符。组件根据标识符判别列表布局、请求的Handler
        /// </summary>
        public string HandlerFlag { get; set; }

        /// <summary>
        /// 当SourceMode为SelectorPage时只出现选择按钮.
        /// </summary>
        public bool OnlyShowButton { get; set; }



        /// <summary>
        /// 返回或设置选择框的图片地址
        /// </summary>
        [UrlProperty]
        public string ImageUrl { get; set; }

        /// <summary>
        /// Shown as the button caption only in the button-only layout (SelectorPage with
        /// OnlyShowButton); it is not kept in ViewState.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 输入查询字符串
        /// </summary>
        public string Filter
        {
            // Parsed by GetFilter as a JSON object when ShowJsonRowColName is true, otherwise as
            // '|'-separated tokens. Values of the form "ctrl@id" or "property@Name" are resolved
            // to client expressions or server values.
            get { return this.ViewState["Filter"] as string; }
            set { this.ViewState["Filter"] = value; }
        }

        /// <summary>
        /// 当DialogMode=Dialog的时候，页面的大小
        /// </summary>
        public Unit PageWidth
        {
            get
            {
                // Defaults to 700px. Only the numeric part (Unit.Value) reaches the client, so
                // 700px is passed as 700.
                if (this.ViewState["PWidth"] == null)
                    return new Unit("700px");
                return (Unit)this.ViewState["PWidth"];
            }
            set { this.ViewState["PWidth"] = value; }
        }
        /// <summary>
        /// 当DialogMode=Dialog的时候，页面的大小
        /// </summary>
        public Unit PageHeight
        {
            get
            {
                if (this.ViewState["PHeight"] == null)
                    return new Unit("600px");
                return (Unit)this.ViewState["PHeight"];
            }
            set { this.ViewState["PHeight"] = value; }
        }
        /// <summary>
        /// 是否能多选(返回或设置是否允许按CTRL多选，默认为否)
        /// </summary>
        public bool IsMutiple
        {
            get
            {
                // Unset means single selection; the client open functions receive "m" or "s" from
                // this flag.
                bool isMutiple = false;
                if (this.ViewState["IsMutiple"] != null)
                {
                    isMutiple = System.Convert.ToBoolean(this.ViewState["IsMutiple"]);
                }
                return isMutiple;
            }
            set { this.ViewState["IsMutiple"] = value; }
        }
        
        /// <summary>
        /// Convert.ToString turns a missing ViewState entry into an empty string, so an unset code
        /// is passed to the client as ''.
        /// </summary>
        public string DictCode { get { return Convert.ToString(ViewState["DictCode"]); } set { ViewState["DictCode"] = value; } }
        public string PageCode { get { return Convert.ToString(ViewState["PageCode"]); } set { ViewState["PageCode"] = value; } }
        /// <summary>
        /// Chooses the JSON parsing path in GetFilter and is also passed as a string argument to
        /// the autocomplete script.
        /// </summary>
        public bool ShowJsonRowColName { get; set; }
        /// <summary>
        /// 是否显示选择按扭（当SourceMode=SelectorPage时有效）
        /// </summary>
        public bool ShowSelectBtn { get; set; }
        /// <summary>
        /// 选择后对应的控件
        /// </summary>
        public string ResultForControls
        {
            // JSON object whose keys are server control IDs and whose values are passed through as
            // written. GetResultForControls turns it into "clientId,value" pairs for the client
            // scripts.
            get
            {
                if (this.ViewState["ResultForControls"] == null)
                    return string.Empty;
                return System.Convert.ToString(this.ViewState["ResultForControls"]);

            }
            set { this.ViewState["ResultForControls"] = value; }
        }

        public string XmlField { get; set; }
        public string XmlTableName { get; set; }
        public string OnClientClick { get; set; }
        /// <summary>
        /// 选中的值显示到文本框的（在ResultAttr包含‘value’的情况下有效）
        /// </summary>
        public string ShowAttrs
        {
            // Defaults to "value" when unset; passed to the autocomplete script only.
            get
            {
                if (this.ViewState["ShowAttrs"] == null)
                    return "value";
                return System.Convert.ToString(this.ViewState["ShowAttrs"]);

            }
            set { this.ViewState["ShowAttrs"] = value; }
        }
        /// <summary>
        /// 如果为选择窗口模式(点击取消时是否取消上次的返回值)
        /// </summary>
        public bool DoCancel { get; set; }
        /// <summary>
        /// 选择框能否输入
        /// </summary>
        public bool Writeable { get; set; }

        /// <summary>
        /// 返回或设置客户端过滤条件脚本
        /// </summary>
        public string FilterFunction
        {
            // A client-side expression. It takes precedence over Filter in OnPreRender, and
            // trailing semicolons are trimmed so that it can follow "return".
            get { return this.ViewState["FilterFunction"] as string; }
            set { this.ViewState["FilterFunction"] = value; }
        }

        /// <summary>
        /// Expression whose result the generated _beforeSelect function returns. When unset, that
        /// function returns true.
        /// </summary>
        public string BeforeSelect
        {
            get { return this.ViewState["BeforeSelect"] as string; }
            set { this.ViewState["BeforeSelect"] = value; }
        }

        /// <summary>
        /// Unlike BeforeSelect, this is placed in the generated _afterSelect function as a
        /// statement, and its result is not returned.
        /// </summary>
        public string AfterSelect
        {
            get { return this.ViewState["AfterSelect"] as string; }
            set { this.ViewState["AfterSelect"] = value; }
        }


        public string ResultXml
        {
            get { return hiXml.Value; }
            set { hiXml.Value = value; }
        }

        /// <summary>
        /// With ClientID "ctl00_sel" this yields "ctl00_sel_getFilter". The name is written
        /// unquoted into the client calls, so it must match the function registered in OnPreRender.
        /// </summary>
        private string GetFilterFuncName
        {
            get
            {
                return this.ClientID + "_getFilter";
            }
        }

        private string BeforeSelectFuncName
        {
            get
            {
                return this.ClientID + "_beforeSelect";
            }
        }

        private string AflterSelectFuncName
        {
            get
            {
                return this.ClientID + "_afterSelect";
            }
        }
#endregion
       
        /// <summary>
        /// An explicit OnClientClick replaces the generated script. Otherwise the Piror and None
        /// modes open a dialog and every other SelectPageMode opens an iframe.
        /// </summary>
        private string ClientClick
        {
            get
            {
                if (string.IsNullOrEmpty(this.OnClientClick))
                {
                    if (this.SelectPageMode == DialogMode.Piror || this.SelectPageMode == DialogMode.None)
                    {
                        return GetShowDialogScript();
                    }
                    else
                    {
                        return GetShowIframeScript();
                    }
                }
                else
                {
                    return this.OnClientClick;
                }
            }
        }


        protected override void OnInit(EventArgs e)
        {
            // The child IDs come from ID, not ClientID. With ID "sel" the inputs are "sel_hivalue"
            // and "sel_hixml", and their client IDs are then prefixed by the naming container.
            this.hiValue.ID = this.ID + "_hivalue";
            this.hiValue.Attributes.Add("ValueCtrl", "1");
            // Added to every instance, but RenderInput skips contenteditable, so it reaches the
            // browser only on the span rendered in writable mode.
            this.Attributes.Add("contenteditable", "true");
            this.Attributes.Add("AutoUpdateMark", "1");

            this.hiXml.ID = this.ID + "_hixml";
            // The hidden inputs are child controls from Init onward, so their posted values load
            // into Value and ResultXml on postback.
            this.Controls.Add(this.hiValue);
            this.Controls.Add(this.hiXml);
            // The span class depends on TextBoxMode and IsHideBorder as they stand during Init, so
            // values present at that point (such as those set in markup) decide it.
            if (this.TextBoxMode == TextBoxMode.MultiLine)
            {
                if (this.IsHideBorder)
                {
                    this.CssClass = "kpms-textareaspan-tra";
                }
                else
                {
                    this.CssClass = "kpms-textareaspan";
                }
            }
            else
            {
                if (this.IsHideBorder)
                {
                    this.CssClass = "kpms-textspan-tra";
                }
                else
                {
                    this.CssClass = "kpms-textspan";
                }
            }
        }

        /// <summary>
        /// In writable mode base.Render emits this span, with the control's attributes and the text
        /// written by RenderChildren.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Span;
            }
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // Writes only the encoded value instead of the child controls. Render writes the
            // hidden inputs itself, so they are not emitted inside the span a second time.
            writer.WriteEncodedText(this.hiValue.Value);
            
        }
        protected override void OnPreRender(EventArgs e)
        {
            // The client script library is registered only for an enabled, visible control, the
            // same condition under which the functions below are emitted.
            if (Enabled && this.Visible)
            {
                ScriptManager.RegisterClientScriptResource(this, typeof(LightObjectSelector), "Belbeto.Portal.UI.Controls.Resources.Script.lightobjectselector.js");
            }

            if (Enabled && this.Visible)
            {

                // A JavaScript empty-string literal, so _getFilter returns '' when neither
                // FilterFunction nor Filter is set.
                string filter = "''";
                if (!String.IsNullOrEmpty(this.FilterFunction))
                {
                    filter = this.FilterFunction.Trim().TrimEnd(new char[] { ';' });
                }
                else if (!String.IsNullOrEmpty(this.Filter))
                {
                    filter = GetFilter(ShowJsonRowColName);
                }

                // The doubled braces are literal braces under string.Format. With ClientID "sel"
                // and FilterFunction "getX();" this gives "function sel_getFilter(){ return
                // getX();};".
                string filterscript = string.Format("function {0}(){{ return {1};}};",GetFilterFuncName, filter);
                // The key includes ClientID, so each selector on a page gets its own function,
                // while a repeated registration with the same key adds nothing.
                ScriptManager.RegisterStartupScript(this, this.GetType(),this.ClientID+"_getFilter", filterscript, true);


                string beforeselectscript = string.Empty;
                if (!String.IsNullOrEmpty(this.BeforeSelect))
                {
                    beforeselectscript = string.Format("function {0}(){{ return {1};}};", this.BeforeSelectFuncName, this.BeforeSelect.Trim().TrimEnd(new char[] { ';' }));
                }
                else
                {
                    beforeselectscript = string.Format("function {0}(){{return true;}};", this.BeforeSelectFuncName);
                }
                ScriptManager.RegisterStartupScript(this, this.GetType(), this.ClientID + "_beforeSelect", beforeselectscript, true);


                string afterselectscript = string.Empty;
                if (!String.IsNullOrEmpty(this.AfterSelect))
                {
                    afterselectscript = string.Format("function {0}(){{ {1};}};", this.AflterSelectFuncName, this.AfterSelect.Trim().TrimEnd(new char[] { ';' }));
                }
                else
                {
                    afterselectscript = string.Format("function {0}(){{}};", this.AflterSelectFuncName);
                }
                ScriptManager.RegisterStartupScript(this, this.GetType(), this.ClientID + "_afterSelect", afterselectscript, true);

                // Autocomplete wiring is emitted only for Writeable selectors, whose text the user
                // can edit.
                if (this.Writeable)
                {
                    string dropScript = GetAutocompleteScript();
                    ScriptManager.RegisterStartupScript(this, this.GetType(), this.ClientID + "_dropscript", dropScript, true);
                }
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            
            // The table, cells and button are written by hand. The control's own span tag appears
            // only in the writable branch through base.Render.
            writer.Write("<table cellpadding='0' cellspacing='0' class='" + SelectorClass + "'>");
            string tdStyle = string.Empty;
            string btnClass = "btn-look-up";
            string btnText = string.Empty;
            string btnTdStyle = "width:20px;";
            // Button-only layout: the input cell is hidden, the button gets an extra class and the
            // Text caption, and the fixed 20px width is dropped.
            if (this.SourceMode == SourceMode.SelectorPage && this.OnlyShowButton)
            {
                tdStyle = "style='display:none'";
                btnClass += " border-btnleft";
                btnText = Text;
                btnTdStyle = string.Empty;
            }
            writer.Write(string.Format("<tr><td {0}>",tdStyle));

            // The width is set to 100% for base.Render so that the span fills its cell, then
            // restored so that the Width property keeps its configured value.
            if (this.Enabled && this.Writeable)
            {
                Unit w = this.Width;
                this.Width = new Unit(100, UnitType.Percentage);
                base.Render(writer);
                this.Width = w;
            }
            else
            {
                RenderInput(writer);
            }

            // Both hidden inputs are rendered in every branch and sit in the first cell, after the
            // visible field.
            hiValue.RenderControl(writer);
            hiXml.RenderControl(writer);
            if (Enabled && this.Visible)
            {
                // The button appears only in SelectorPage mode with ShowSelectBtn set. Other
                // source modes rely on the autocomplete script instead.
                if (this.ShowSelectBtn && this.SourceMode == SourceMode.SelectorPage)
                {
                    string imgUrl = this.ResolveUrl(string.IsNullOrEmpty(this.ImageUrl) ? DEFAULT_IMG : this.ImageUrl);
                    // onclick runs ClientClick, which starts with "return". The href postback,
                    // which reaches RaisePostBackEvent and Click, follows only if that script does
                    // not return false.
                    writer.Write(@"</td><td valign='middle' style=""" + btnTdStyle + @"""><a class='" + btnClass + "' style=\"height:18px;" + btnTdStyle + ";padding:0px\"" + " id=\"" + this.ClientID + "_btn\" onclick=\"" + ClientClick + "\" href=\"javascript:" + Page.ClientScript.GetPostBackEventReference(this, "") + "\"><img src=\"" + imgUrl + "\" style='padding:0px'>" + btnText + "</a>");
                }
                
            }
            writer.Write("</td></tr></table>");
            
        }

        private void RenderInput(HtmlTextWriter writer)
        {
            // Copies the control's attributes except "disabled" and "contenteditable", and drops
            // "req" only when the control is disabled; all three names are compared without case.
            // For example, req="1" on a disabled selector is not rendered.
            foreach (string key in this.Attributes.Keys)
            {
                if ((string.Compare(key, "req", true) != 0 || Enabled) && string.Compare(key, "disabled", true) != 0 && string.Compare(key, "contenteditable", true) != 0)
                {
                    writer.AddAttribute(key, this.Attributes[key]);
                }
            }

            // The input is always read-only. Its text changes only through the selection scripts,
            // and writable selectors take the other branch in Render.
            writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            writer.AddAttribute("style", this.Style.Value);            

            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");

            // A disabled field loses its border and carries an isDisabled marker instead of the
            // standard disabled attribute.
            if (!Enabled)
            {
                writer.AddStyleAttribute("border", "none");
                writer.AddAttribute("isDisabled", "true");
            }

            // The input takes the control's ClientID, which is also the first argument of every
            // client open and autocomplete call.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);

            // Multi-line mode puts the encoded Value inside a textarea; single-line mode puts it
            // in the value attribute of a text input.
            if (this.TextBoxMode == TextBoxMode.MultiLine)
            {
                if (this.IsHideBorder)
                {
                    writer.AddAttribute("class", "kpms-textarea-tra");
                }
                else
                {
                    writer.AddAttribute("class", "kpms-textarea");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
                writer.WriteEncodedText(this.Value);
                writer.RenderEndTag();
            }
            else
            {
                if (this.IsHideBorder)
                {
                    writer.AddAttribute("class", "kpms-textbox-tra");
                }
                else
                {
                    writer.AddAttribute("class", "kpms-textbox");
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, this.Value);
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// 返回需要赋值的控件
        /// </summary>
        /// <returns></returns>
        private string GetResultForControls()
        {
            // For ResultForControls {"txtName":"name","txtCode":"code"} with both controls found,
            // this returns "ctl00_txtName,name|ctl00_txtCode,code". IDs that FindControl cannot
            // resolve are skipped, and an empty setting yields "".
            string result = string.Empty;
            if (this.ResultForControls != string.Empty)
            {
                JavaScriptSerializer helper = new JavaScriptSerializer();
                // The cast requires the JSON to be an object; each value is joined with ToString,
                // so nested values do not keep their JSON form.
                var dictObj = (Dictionary<string, object>)helper.DeserializeObject(this.ResultForControls);
                foreach (var item in dictObj)
                {
                    var control=GetCtrlById(item.Key);
                    if (control != null)
                    {
                        string id = control.ClientID; //clientid 是前台客户端的id标记
                        result += id + "," + item.Value + "|";
                    }
                }              
            }

            // Removes the separator left after the last pair.
            result = result.TrimEnd(new char[] { '|' });
            return result;
        }

        //得到过滤条件对应的js
        private string GetFilter(bool isJson)
        {
            string filters = string.Empty;

            // Builds a JavaScript expression that evaluates to a string shaped like an object
            // literal with single-quoted keys and values. For example,
            // {"dept":"ctrl@ddlDept","kind":"A"}, where ddlDept has ClientID "ctl00_ddlDept",
            // becomes "{'dept':'"+$('#ctl00_ddlDept').val()+"','kind':'A'}".
            if (isJson)
            {
                JavaScriptSerializer helper = new JavaScriptSerializer();
                var dictObj = (Dictionary<string, object>)helper.DeserializeObject(this.Filter);
                Dictionary<string, object> newdictObj = new Dictionary<string, object>();

                var list = new List<string>();
                var list2 = new List<string>();
                foreach (var item in dictObj.Keys)
                {
                    // Only values with exactly two '@'-separated parts are references. Others, and
                    // references that cannot be resolved, fall through to the literal branch
                    // below.
                    string[] keyvalue = Convert.ToString(dictObj[item]).Split(new char[] { '@' });
                    if (keyvalue.Count() == 2)
                    {
                        if (keyvalue[0] == "ctrl")
                        {
                            Control control = GetCtrlById(keyvalue[1]);
                            if (control != null)
                            {
                                newdictObj.Add(item, GetJsByControl(control));
                                list.Add(item);
                            }
                        }
                        else if (keyvalue[0] == "property")
                        {
                            var proStr = GetPropertyValue(keyvalue[1]);
                            if (proStr != null)
                            {
                                newdictObj.Add(item, proStr);
                                list2.Add(item);
                            }
                        }
                    }
                }
                filters += "\"{";
                // The second pass walks the original keys, so the output keeps their order. list
                // and list2 record which keys were resolved to a control expression or a property
                // value.
                foreach (var item in dictObj.Keys)
                {

                    if (list.Contains(item))
                    {
                        filters += ("'" + item + "':'\"+" + newdictObj[item] + "+\"',");
                    }
                    else if (list2.Contains(item))
                    {
                        // Encoded twice: for the quoted value in the filter text, then for the
                        // JS string that holds that text.
                        filters += ("'" + item + "':'" + HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(newdictObj[item]))) + "',");
                    }
                    else
                    {
                        filters += ("'" + item + "':'" + dictObj[item] + "',");
                    }
                }

                filters = filters.TrimEnd(new char[] { ',' });
                filters += "}\"";
            }
            else
            {
                // Token path. For example, "ctrl@txtA|B", where txtA has ClientID "ctl00_txtA",
                // becomes $('#ctl00_txtA').val()+'|'+'B|'. Each resolved control index is stored
                // in filtersList so that it is emitted unquoted.
                var filtersList = new List<int>();
                var filtersArr = Filter.Split(new char[] { '|' });
                for (int i = 0; i < filtersArr.Count(); i++)
                {
                    string[] keyvalue = filtersArr[i].Split(new char[] { '@' });
                    if (keyvalue.Count() == 2)
                    {
                        if (keyvalue[0] == "ctrl")
                        {
                            Control control = GetCtrlById(keyvalue[1]);
                            if (control != null)
                            {
                                filtersArr[i] = GetJsByControl(control);
                                filtersList.Add(i);
                            }
                        }
                        else if (keyvalue[0] == "property")
                        {
                            var proStr = GetPropertyValue(keyvalue[1]);
                            if (proStr != null)
                                filtersArr[i] = HttpUtility.JavaScriptStringEncode(proStr);
                        }
                    }
                }
                for (int i = 0; i < filtersArr.Count(); i++)
                {
                    if (filtersList.Contains(i))
                    {
                        filters += filtersArr[i] + "+'|'+";
                    }
                    else
                    {
                        // Every literal token is quoted and followed by '|', so the final string
                        // ends with a separator; "A|B" gives 'A|'+'B|'.
                        filters += "'" + filtersArr[i] + "|'+";
                    }
                }
                // Removes the '+' left after the last piece.
                filters = filters.TrimEnd(new char[] { '+' });
            }
            return filters;
        }

        //根据客户端id返回控件
        private Control GetCtrlById(string ctrlId)
        {
            string Ctrl = null;
            // "UserControl.txtA" is looked up as "txtA". Only the segment after the first dot is
            // kept, so "UserControl.a.b" becomes "a". FindControl searches within this control's
            // naming container.
            if (ctrlId.StartsWith("UserControl.", StringComparison.CurrentCultureIgnoreCase))
            {
                Ctrl = ctrlId.Split(new char[] { '.' })[1];
            }
            else
            {
                Ctrl = ctrlId;
            }
            return this.FindControl(Ctrl);
        }

        //按照控件类型返回对应的js
        private string GetJsByControl(Control ctrl)
        {
            string ctrlClientID = ctrl.ClientID;
            // Each branch returns a jQuery expression that reads the control's current value in
            // the browser, keyed by its ClientID.
            if (ctrl is Label)
            {
                return "$('#" + ctrlClientID + "').text()";
            }
            else if (ctrl is RadioButtonList)
            {
                // Yields '' instead of undefined when no radio item is checked, so string
                // concatenation in the filter never produces "undefined".
                return "($('#" + ctrlClientID + "').find('input:checked').val()==undefined?'':$('#" + ctrlClientID + "').find('input:checked').val())";
            }
            else if (ctrl is CheckBox)
            {
                // Produces 'True' or 'False', the same text as a .NET Boolean's ToString.
                // RadioButton derives from CheckBox, so a single RadioButton also takes this
                // branch.
                return "($('#" + ctrlClientID + "').attr('checked') == 'checked' ? 'True' : 'False')";
            }
            else if (ctrl is CheckBoxList)
            {
                // Joins the label HTML of the checked items with commas, so the filter receives
                // item text rather than item values.
                return @"$('#" + ctrlClientID + @"').find('input:checked').map(function () {
                    return $(this).next('label').html();
                }).get().join(',')";
            }
            else
            {
                return "$('#" + ctrlClientID + "').val()";
            }


        }
       
        //获得属性值
        private string GetPropertyValue(string prpertyName)
        {
            Control controlObj = null;
            string prpertyNameSub = null;
            // The "UserControl." prefix reads the property from the nearest UserControl ancestor;
            // otherwise the property is read from the Page. Only the segment after the first dot
            // names the property.
            if (prpertyName.StartsWith("UserControl.", StringComparison.CurrentCultureIgnoreCase))
            {
                Control parent = this.Parent;
                while (!(parent is UserControl))
                {
                    parent = parent.Parent;
                }
                controlObj = parent;
                prpertyNameSub = prpertyName.Split(new char[] { '.' })[1];
            }
            else
            {
                controlObj = this.Page;
                prpertyNameSub = prpertyName;
            }

            Type type = controlObj.GetType();
            // GetProperty without binding flags finds public properties only, including inherited
            // ones; any other name gives null.
            PropertyInfo property = type.GetProperty(prpertyNameSub);

            if (property != null)
            {
                object value = property.GetValue(controlObj, null);
                // Convert.ToString maps a null property value to "", so a property that exists
                // always counts as resolved, even when its value is empty.
                return Convert.ToString(value);
            }
            else
            {
                return null;
            }
        }

        //得到自动完成的脚本
        private string GetAutocompleteScript()
        {
            //传入当前页面的控件ID, 方便在弹出页面匹配返回值
            string script = string.Format("setLightObjectSelectorAutocomplete('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}',{12},'{13}','{14}','{15}',{16},{17});",
                this.ClientID, this.HiddenClientID, this.HiddenXmlClientID, this.HandlerFlag, this.DoCancel.ToString(), this.ShowAttrs, this.GetResultForControls(), this.ResultAttr,
                (this.Click != null).ToString(), this.UniqueID, this.SourceMode == SourceMode.SelectorPage ? this.ResolveUrl(this.PageUrl) + "?f=" : HandlerUrl, this.ShowJsonRowColName.ToString(), this.SourceMode == SourceMode.SelectorPage ? this.GetFilterFuncName : "null",
                this.SourceMode.ToString(), this.DictCode, this.PageCode, this.BeforeSelectFuncName, this.AflterSelectFuncName);

            return script;
        }

        //得到新版模态对话框打开的脚本
        private string GetShowDialogScript()
        {
            // Arguments 3, 4 and 6 are function names and 8 and 9 are bare numbers, so they are
            // unquoted. Height comes before width, so the defaults pass 600 and then 700.
            string script = string.Format("return openLightObjectSelectorDialog('{0}','{1}','{2}',{3},{4},'{5}',{6},'{7}',{8},{9},'{10}','{11}','{12}','{13}','{14}','{15}');",
                this.ClientID, this.HiddenClientID, this.HiddenXmlClientID, BeforeSelectFuncName, AflterSelectFuncName, this.IsMutiple?"m":"s", GetFilterFuncName, this.ResolveUrl(this.PageUrl),
                this.PageHeight.Value, this.PageWidth.Value, this.GetResultForControls(), this.ResultAttr, (this.Click != null).ToString(), (this.Enabled && this.Writeable).ToString(), this.DictCode, this.PageCode);

            return script;
        }

        //得到新版iframe打开的脚本
        private string GetShowIframeScript()
        {
            // For PageUrl "~/Sel.aspx" in an application at "/app", this gives
            // "/app/Sel.aspx?dialog_mode=" plus the mode name and "&f=", with the f value left for
            // the client to append.
            string url = string.Format("{0}?dialog_mode={1}&f=",this.ResolveUrl(this.PageUrl), this.SelectPageMode.ToString());
            string script = string.Format("return openLightObjectSelectorIframe('{0}','{1}','{2}',{3},{4},'{5}',{6},'{7}',{8},{9},'{10}','{11}','{12}','{13}','{14}','{15}','{16}');",
                this.ClientID, this.HiddenClientID, this.HiddenXmlClientID, BeforeSelectFuncName, AflterSelectFuncName, this.IsMutiple?"m":"s",GetFilterFuncName, url, this.PageHeight.Value, 
                this.PageWidth.Value, this.GetResultForControls(), this.ResultAttr, (this.Click != null).ToString(), this.UniqueID, (this.Enabled && this.Writeable).ToString(), this.DictCode, this.PageCode);

            return script;
        }

        public T GetAttr<T>(string attrName)
        {
            // An empty ResultXml means no selection has been posted, and any T yields its default.
            if (string.IsNullOrEmpty(this.ResultXml))
            {
                return default(T);
            }
            CommonObjectCollection commonObjs = CommonObjectCollection.GetObject(this.ResultXml);
            Type type = typeof(T);
            // For string, only the first object's attribute is returned; an empty collection falls
            // through to default.
            if (type == typeof(string))
            {
                if (commonObjs.Count > 0)
                    return (T)commonObjs[0].ExAttr[attrName];
            }
            else if (type == typeof(List<string>))
            {
                List<string> list = new List<string>();
                foreach(var item in commonObjs)
                {
                    list.Add((string)item.ExAttr[attrName]);
                }

                // The double cast is needed because a List<string> cannot be converted directly to
                // the type parameter T. Any T other than string or List<string> yields its
                // default.
                return (T)(object)list;
            }
            return default(T);
        }

        #region 事件设置
        /// <summary>
        /// 单击客户端控件时触发此事件
        /// </summary>
        [Category("Action")]
        public event EventHandler Click;
        
        /// <summary>
        /// 触发单击客户端控件时的事件
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnClick(EventArgs e)
        {
            // Whether Click has a handler is also passed as "True" or "False" to the client
            // scripts built above.
            if (Click != null)
            {
                this.Click(this, e);
            }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            // Reached from the button's href postback; the event argument is always empty and is
            // ignored.
            OnClick(EventArgs.Empty);
        }
        #endregion


    }
}
