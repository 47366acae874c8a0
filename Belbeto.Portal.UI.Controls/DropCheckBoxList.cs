/*
 * Drop-down style multi-select made of a title span above a list area. The list area holds an
 * optional check-all box, an optional filter text box and a CheckBoxList. OnInit builds the child
 * tree, and OnPreRender adds the shared stylesheet and embedded dropdownchklist.js and decides
 * which parts are visible. Render then emits a jQuery startup script that wires up filtering,
 * check-all syncing and an optional postback through another control. Items are filled through one
 * of the BindList overloads and read back through SelectValues, while Reset and SelectAll change
 * selection on the server side.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Belbeto.Framework;
using System.Data.Common;
using System.Web.UI.HtmlControls;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:DropCheckBoxList runat=server></{0}:DropCheckBoxList>")]
    public class DropCheckBoxList:WebControl
    {
        #region prop

        /// <summary>
        /// Items, RepeatDirection and RepeatColumns pass straight through to this inner list, so
        /// the items live in its state.
        /// </summary>
        private CheckBoxList checkList = new CheckBoxList();
        /// <summary>
        /// Check-all box whose client-side state is kept in step with the list by the script built
        /// in Render.
        /// </summary>
        private CheckBox checkAll = new CheckBox();
        /// <summary>
        /// Filter box read by TextValue and by the client search function.
        /// </summary>
        private HtmlInputText textSeek = new HtmlInputText();

        private HtmlGenericControl spantitle = new HtmlGenericControl("span");
        private HtmlGenericControl divtext = new HtmlGenericControl("div");
        private HtmlGenericControl divlist = new HtmlGenericControl("div");
        private HtmlGenericControl spanbtn = new HtmlGenericControl("span");

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// 获取已选列表
        /// </summary>
        public List<string> SelectValues
        {
            get
            {
                List<string> values = new List<string>();
                // Walks every item in order, so the result keeps list order and is empty when
                // nothing is checked.
                foreach (ListItem li in this.Items)
                {
                    if(li.Selected)
                        values.Add(li.Value);
                }
                return values;
            }
        }

        /// <summary>
        /// 列表项
        /// </summary>
        public ListItemCollection Items
        {
            get
            {
                return this.checkList.Items;
            }
        }

        /// <summary>
        /// 显示布局，同CheckBoxList
        /// </summary>
        public RepeatDirection RepeatDirection
        {
            get
            {
                return this.checkList.RepeatDirection;
            }
            set
            {
                this.checkList.RepeatDirection = value;
            }
        }

        /// <summary>
        /// 显示列数
        /// </summary>
        public int RepeatColumns
        {
            get
            {
                return checkList.RepeatColumns;
            }
            set
            {
                this.checkList.RepeatColumns = value;
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string TitleName
        {
            get
            {
                return Convert.ToString(ViewState["TitleName"]);
            }
            set
            {
                ViewState["TitleName"] = value;
            }
        }

        /// <summary>
        /// 列表区域宽度
        /// </summary>
        public Unit ListWidth
        {
            get
            {
                // The Unit is stored as-is; the string conversion only tests whether anything was
                // stored. The defaults are 450px wide here and 200px high below.
                string str = Convert.ToString(ViewState["ListWidth"]);
                if (string.IsNullOrEmpty(str))
                    return Unit.Pixel(450);
                else
                    return (Unit)ViewState["ListWidth"];
            }
            set
            {
                ViewState["ListWidth"] = value;
            }
        }

        /// <summary>
        /// 列表区域高度
        /// </summary>
        public Unit ListHeight
        {
            get
            {
                string str = Convert.ToString(ViewState["ListHeight"]);
                if (string.IsNullOrEmpty(str))
                    return Unit.Pixel(200);
                else
                    return (Unit)ViewState["ListHeight"];
            }
            set
            {
                ViewState["ListHeight"] = value;
            }
        }

        /// <summary>
        /// 搜索区域显示模式
        /// 显示，隐藏，当项数超过过滤阈值时显示，
        /// 阈值根据ShowTextNum设置
        /// </summary>
        public SearchTextShowMode TextShowMode
        {
            get
            {
                // The stored enum is compared by name, ignoring case. An unset value falls through
                // to Hide, not Auto, even though Auto is 0.
                string str = Convert.ToString(ViewState["SearchTextShowMode"]);
                if (string.Compare(str, SearchTextShowMode.Show.ToString(),true) == 0)
                {
                    return SearchTextShowMode.Show;
                }
                else if (string.Compare(str, SearchTextShowMode.Auto.ToString(),true) == 0)
                {
                    return SearchTextShowMode.Auto;
                }
                else
                {
                    return SearchTextShowMode.Hide;
                }
            }
            set
            {
                ViewState["SearchTextShowMode"] = value;
            }
        }

        /// <summary>
        /// 是否显示‘全部’选项
        /// </summary>
        public bool ShowCheckAll
        {
            get
            {
                // Defaults to true, so the check-all box shows unless turned off.
                if (ViewState["ShowCheckAll"] != null)
                {
                    return (bool)ViewState["ShowCheckAll"];
                }
                else
                    return true;
            }
            set
            {
                ViewState["ShowCheckAll"] = value;
            }
        }

        /// <summary>
        /// 当记录数到达多少时，自动显示过滤搜索框
        /// 默认为15
        /// </summary>
        public int ShowTextNum
        {
            get
            {
                // Defaults to 15; a stored value must be a boxed int for the cast below.
                string str = Convert.ToString(ViewState["ShowTextNum"]);
                if (string.IsNullOrEmpty(str))
                    return 15;
                else
                    return (int)ViewState["ShowTextNum"];
            }
            set
            {
                ViewState["ShowTextNum"] = value;
            }
        }

        /// <summary>
        /// 获取过滤框值
        /// </summary>
        public string TextValue
        {
            get
            {
                // Returns the trimmed value of the filter box as posted back.
                return textSeek.Value.Trim();
            }
        }

        /// <summary>
        /// 触发按钮id
        /// </summary>
        public string SearchBtnId
        {
            get
            {
                // This is either a control ID findable from this control or, on a master page,
                // 'placeholderId$controlId' as split in Render.
                return Convert.ToString(ViewState["SearchBtnId"]);
            }
            set
            {
                ViewState["SearchBtnId"] = value;
            }
        }

        #endregion

        protected override void OnInit(EventArgs e)
        {
            // Fixed CSS class names are given to the wrapper and to each part.
            this.Attributes.Add("class", "ddl");
            this.spantitle.Attributes.Add("class", "ddltitle");
            divlist.Attributes.Add("class", "ddlist");
            divtext.Attributes.Add("class", "ddltextbox");
            textSeek.Attributes.Add("class", "ddlsearchtextbox");
            checkAll.Attributes.Add("class", "ddlcheckall");

            this.Controls.Add(spantitle);

            this.Controls.Add(divlist);

            //文本框区域
            divlist.Controls.Add(divtext);
             // Unnamed wrapper div that holds the CheckBoxList inside the list area, below the
             // check-all and filter row.
             HtmlGenericControl divcl = new HtmlGenericControl("div");

            //全选
            this.checkAll.ID = this.ID + "_checkAll";
             this.checkAll.Text = "全部";            
            divtext.Controls.Add(checkAll);

            //文本框
            this.textSeek.ID = this.ID + "_textSeek";
            divtext.Controls.Add(textSeek);

            //列表
            this.checkList.ID = this.ID + "_checkList";
            divcl.Controls.Add(checkList);
            divlist.Controls.Add(divcl);

            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            //引入css
            string cssUrl = this.ResolveUrl("~/Themes/Styles/dropdownchklist.css");
            HtmlLink link = new HtmlLink();
            link.Href = cssUrl;
            link.ID = "dropdownchklist_css";
            link.Attributes.Add("rel", "stylesheet");
            link.Attributes.Add("type", "text/css");
            //先判断是否存在
            bool isExist = false;
            // The stylesheet link carries a fixed ID, so with several instances on one page only
            // the first one adds it. The page needs a server-side head for Page.Header to be
            // available.
            foreach (Control item in this.Page.Header.Controls)
            {
                if (item.ID == link.ID)
                {
                    isExist = true;
                }
            }
            if (!isExist)
                this.Page.Header.Controls.Add(link);

            //注册js
            this.Page.ClientScript.RegisterClientScriptResource(typeof(DropCheckBoxList), "Belbeto.Portal.UI.Controls.Resources.Script.dropdownchklist.js");
            base.OnPreRender(e);

            //显示文本搜索区域
            if (this.TextShowMode == SearchTextShowMode.Hide)
            {
                textSeek.Visible = false;
            }
            else if (this.TextShowMode == SearchTextShowMode.Show)
            {
                textSeek.Visible = true;
            }
            else
            {
                // In Auto mode with the default threshold of 15, a list of 15 items shows the
                // filter box and a list of 14 hides it.
                if (this.Items.Count >= this.ShowTextNum)
                {
                    textSeek.Visible = true;
                }
                else
                {
                    textSeek.Visible = false;
                }
            }

            //是否显示‘全部’
            checkAll.Visible = ShowCheckAll;
            //标题
            spantitle.InnerHtml = this.TitleName;
            //搜索区域大小
            divlist.Style.Add(HtmlTextWriterStyle.Width, this.ListWidth.ToString());
            // The list area's width and height come from ListWidth and ListHeight via
            // Unit.ToString, for example 450px and 200px by default.
            divlist.Style.Add(HtmlTextWriterStyle.Height, this.ListHeight.ToString());
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The script is built after the base control renders, using the visibility decided in
            // OnPreRender.
            base.Render(writer);

            //搜索框搜索脚本
            string script = string.Empty;

            if (this.textSeek.Visible)
            {
                // A RepeatColumns of 0 means no fixed column count and is passed to the search
                // function as 10000.
                string seekScript = string.Format("dropCheckBoxListSearch('{0}','{1}','{2}','{3}');",
                    this.checkList.ClientID, this.textSeek.ClientID, this.RepeatDirection.ToString(), this.RepeatColumns == 0 ? "10000" : this.RepeatColumns.ToString());
                // The search runs once when the page starts, then again on every keyup in the
                // filter box.
                script += string.Format(" {1}  $('#{0}').keyup(function(){{{1}}});", this.textSeek.ClientID, seekScript);
            }

            //触发按钮id
            string postbackScript = string.Empty;            
            //onchange的额外脚本
            if (!string.IsNullOrEmpty(this.SearchBtnId))
            {
                Control ctl = null;
                //在母版页中
                if (this.Page.Master != null)
                {
                    // On a master page the ID is expected as 'holder$button'. For example,
                    // 'MainContent$btnSearch' looks up placeholder MainContent in the master and
                    // btnSearch inside it; any other form is searched from this control.
                    string[] ids = this.SearchBtnId.Split(new char[] { '$' });
                    if (ids.Length == 2)
                    {
                        ContentPlaceHolder holder = (ContentPlaceHolder)this.Page.Master.FindControl(ids[0]);
                        ctl = holder.FindControl(ids[1]);
                    }
                    else
                    {
                        ctl = this.FindControl(this.SearchBtnId);
                    }    
                }
                else
                {
                    ctl = this.FindControl(this.SearchBtnId);
                }
                if (ctl != null)
                {
                    // The postback reference is a client call that posts back as if that control
                    // had fired. It stays empty when no control was found.
                    postbackScript = this.Page.ClientScript.GetPostBackEventReference(ctl, "") + ";";
                }
            }

                        
            // changeScript collects the body of the list's change handler. When the check-all box
            // is shown, checking it checks every list input and shows all cells, and unchecking
            // clears them, then the postback follows. A list change sets the check-all box only
            // when every input is checked.
            string changeScript = string.Empty;
            //脚本
            if (this.checkAll.Visible)
            {
                //全选按钮点击脚本                
                script += string.Format(@" $('#{0}').change(function() {{
                var checked = $(this).eq(0).attr('checked');
                var $table = $('table#{1}');
                var inputs = $table.find('input');
                if (checked == 'checked') {{
                    inputs.attr('checked', 'checked');
                    $table.find('td').show();
               }}
                else {{
                    inputs.removeAttr('checked');
               }}
               {2}
               }});", checkAll.ClientID, checkList.ClientID,postbackScript);

                //list变化脚本
                changeScript += string.Format(@" var inputs = $(this).find('input');
                var checked = true;
                for (var i = 0; i < inputs.length; i++) {{
                    if (inputs.eq(i).attr('checked') != 'checked') {{
                        checked = false;
                        break;
                  }}
                }}
                if (checked)
                   {{ $('#{0}').attr('checked', 'checked');}}
                else
                   {{ $('#{0}').removeAttr('checked');}}",checkAll.ClientID,checkList.ClientID);

            }
            // Without a visible check-all box, the list's change handler holds only the postback
            // call, and no handler is attached when that is empty too.
            changeScript += postbackScript;
            if (!string.IsNullOrEmpty(changeScript))
            {
                script += string.Format("$('#{0}').change(function(){{{1}}});", this.checkList.ClientID, changeScript);
            }

            //最后执行脚本
            if (!string.IsNullOrEmpty(script))
            {
                // The script is registered with a per-ClientID key, and only when some script was
                // built.
                ScriptManager.RegisterStartupScript(this, this.GetType(), this.ClientID + "_script", script, true);
            }
        }

        /// <summary>
        /// 绑定到列表
        /// </summary>
        /// <param name="data"></param>
        /// <param name="valueField"></param>
        /// <param name="textField"></param>
        public void BindList(object data,string valueField,string textField)
        {
            // Existing items are cleared before binding, so repeated calls replace the list rather
            // than add to it.
            this.checkList.Items.Clear();
            this.checkList.DataTextField = textField;
            this.checkList.DataValueField = valueField;
            this.checkList.DataSource = data;
            this.checkList.DataBind();            
        }

        /// <summary>
        /// 通过数据库绑定列表
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="valueField"></param>
        /// <param name="textField"></param>
        [Obsolete("不建议直接与数据库进行交互，应通过对象模型获取。 by liming")]
        public void BindList(string sql, string valueField, string textField)
        {
            // Runs the SQL text against the Enterprise Library default database and binds the
            // first result table.
            Microsoft.Practices.EnterpriseLibrary.Data.Database db = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase();
            System.Data.DataTable dt = db.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];
            this.BindList(dt, valueField, textField);
        }

        /// <summary>
        /// 根据枚举列表绑定
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="isWithValue">是否显示枚举的整数作为值，否则显示枚举字符串</param>
        public void BindList(Type type,bool isWithValue)
        {
            // ObjectEnum.GetEnumList supplies the entries; each item shows DisplayName and uses
            // either Index or Code as its value.
            this.Items.Clear();
            List<ObjectEnum> enums = ObjectEnum.GetEnumList(type);
            if (isWithValue)
            {
                foreach (ObjectEnum item in enums)
                {
                    this.Items.Add(new ListItem(item.DisplayName, item.Index.ToString()));
                }
            }
            else
            {
                foreach (ObjectEnum item in enums)
                {
                    this.Items.Add(new ListItem(item.DisplayName, item.Code));
                }
            }
            
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Clears the filter text, the check-all box and every item's selection; the client
            // sees this on the next render.
            textSeek.Value = string.Empty;
            this.checkAll.Checked = false;
            foreach (ListItem item in this.Items)
            {
                item.Selected = false;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public void SelectAll()
        {
            // Marks every item and the check-all box as selected on the server.
            this.checkAll.Checked = true;
            foreach (ListItem item in this.Items)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// The mode is stored by name in ViewState and read back in TextShowMode.
        /// </summary>
        public enum SearchTextShowMode
        {
            Auto = 0,
            Show = 1,
            Hide = 2
        }
    }
}
