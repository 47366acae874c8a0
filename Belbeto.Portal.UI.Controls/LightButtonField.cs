/*
 * Grid button column that always renders as a link showing an icon and, for each row, wires client
 * behavior from the command name and the row's data. InitializeCell adds a spacer label after the
 * button and, unless BindingOut is set or in design mode, hooks cell_DataBinding. At binding time
 * the command name picks a delete, edit, view or generic style and records the matching
 * AccessLevel. The handler then sets the image, the tooltip and the click script: a confirm prompt
 * for delete, otherwise a call to EditItemClick with row values or EditPageUrl opened in a window,
 * a div dialog or a modal. Settings live in ViewState, which GetAttribute and SetAttribute also
 * read and write by key.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using Belbeto.Framework;
using System.ComponentModel;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 轻量按纽域
    /// </summary>
    [ToolboxData("<{0}:LightButtonField runat=server></{0}:LightButtonField>")]
    public class LightButtonField : ButtonField, IAttributeAccessor, IDisplayStatus
    {        
        /// <summary>
        /// Default icons used when ImageUrl is empty, for delete, edit and view commands; the
        /// generic branch has no default.
        /// </summary>
        private const string ImageDeleteURL = "~/Themes/Images/btn_dg_delete.gif";
        private const string ImageEditURL = "~/Themes/Images/btn_dg_edit.gif";
        private const string ImageViewURL = "~/Themes/Images/btn_dg_detail.gif";

        /// <summary>
        /// Confirmation text. {0} receives the bracketed, JavaScript-encoded value of
        /// DeleteTipField, or nothing when that field is unset or its value is empty.
        /// </summary>
        private string deleteText = "删除后数据将无法恢复，您确定删除数据{0}吗？";

        public LightButtonField()
        {
            // Narrow, centered column sized for a single icon.
            HeaderStyle.Width = new Unit(35);
            HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
            ItemStyle.HorizontalAlign = HorizontalAlign.Center;
        }

        /// <summary>
        /// 展示码
        /// </summary>
        public string DispCode
        {
            get
            {
                return this.ViewState["DispCode"] as string;
            }
            set
            {
                this.ViewState["DispCode"] = value;
            }
        }

        /// <summary>
        /// 指定数据绑定参数表对应字段名称,如DataParamFields='ID,PROJ_ID,TASK_ID'
        /// </summary>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DataParamFields
        {
            set
            {
                this.ViewState["ParamFields"] = value;
            }
            get{
                return this.ViewState["ParamFields"] as string[];
            }
        }

        /// <summary>
        /// 编辑页参数字段
        /// </summary>
        public string EditIdField { get { return Convert.ToString(this.ViewState["EditIdField"]); } set { this.ViewState["EditIdField"] = value; } }
        
        /// <summary>
        /// 编辑客户端Click，提供自定义页面编辑功能
        /// </summary>
        public string EditItemClick { get { return Convert.ToString(this.ViewState["EditClick"]); } set { this.ViewState["EditClick"] = value; } }
        
        /// <summary>
        /// 删除提示字段
        /// </summary>
        public string DeleteTipField { get { return Convert.ToString(this.ViewState["DelTField"]); } set { this.ViewState["DelTField"] = value; } }
        
        /// <summary>
        /// 在此设置删除按钮提示内容
        /// </summary>
        public string DeleteText { get { return deleteText; } set { deleteText = value; } }

        #region 覆盖BUTTON属性

        public override ButtonType ButtonType
        {
            get
            {
                // Only the getter is overridden, so the column renders as a link whatever is
                // assigned. cell_DataBinding relies on Controls[0] being a LinkButton.
                return ButtonType.Link;
            }
        }

        public override string ImageUrl
        {
            get
            {
                // Empty when unset, which makes the delete, edit and view branches fall back to
                // their default icons.
                return Convert.ToString(this.ViewState["ImageUrl"]);
            }
            set
            {
                this.ViewState["ImageUrl"] = value;
            }
        }

        #endregion

        #region 打开明细

        /// <summary>
        /// 编辑链接到页面
        /// </summary>
        public string EditPageUrl { get { return Convert.ToString(this.ViewState["EditPUrl"]); } set { this.ViewState["EditPUrl"] = value; } }
        
        /// <summary>
        /// 编辑链接页面宽度(打开页面方式为DIV时设置，默认为0，有滚动条)
        /// </summary>
        public Unit EditPageWidth { get { return this.ViewState["EditPWidth"] == null ? Unit.Empty : (Unit)this.ViewState["EditPWidth"]; } set { this.ViewState["EditPWidth"] = value; } }
        
        /// <summary>
        /// 编辑链接页面高度(打开页面方式为DIV时设置，默认为0，有滚动条)
        /// </summary>
        public Unit EditPageHeight { get { return this.ViewState["EditPHeight"] == null ? Unit.Empty : (Unit)this.ViewState["EditPHeight"]; } set { this.ViewState["EditPHeight"] = value; } }
        
        /// <summary>
        /// Tip提示
        /// </summary>
        public string ToolTip { get { return (string)this.ViewState["ToolTip"]; } set { this.ViewState["ToolTip"] = value; } } 

        #endregion

        /// <summary>
        /// 页级别:1为只读,2为增加,3为编辑,4为删除
        /// </summary>
        public int AccessLevel
        {
            get
            {
                // Defaults to 1. cell_DataBinding overwrites it for delete (4), edit (3) and view
                // (1) commands. The stored value persists into later rows and into the actionType
                // of the edit URL.
                if (this.ViewState["AccessLevel"] == null)
                {
                    return 1;
                }
                return (int)this.ViewState["AccessLevel"];
            }
            set
            {
                this.ViewState["AccessLevel"] = value;
            }
        }

        /// <summary>
        /// 外部绑定，数据绑定事件不在此
        /// </summary>
        public bool BindingOut
        {
            get
            {
                // When true, InitializeCell does not attach cell_DataBinding, so the icon, tooltip
                // and click script are left to other code.
                return this.ViewState["BindingOut"] == null ? false :(bool)this.ViewState["BindingOut"];
            }
            set
            {
                this.ViewState["BindingOut"] = value;
            }
        }

        /// <summary>
        /// 对话框打开方式
        /// </summary>
        public DialogMode DialogMode
        {
            get
            {
                // Defaults to ModalDialog, which cell_DataBinding handles in its final showModal
                // branch.
                return this.ViewState["DialogMode"] == null
                    ? DialogMode.ModalDialog : (DialogMode)this.ViewState["DialogMode"];
            }
            set
            {
                this.ViewState["DialogMode"] = value;
            }
        }

        /// <summary>
        /// 当DialogMode==DivDialog时此属性生效，其内容为页面中定义的js方法名，表示当前操作更新数据后，外部调用此js以刷新列表
        /// </summary>
        public string BindGridJsFunc
        {
            get
            {
                // Returns the literal text null when unset, so the generated showDivDialog call
                // still has a valid JavaScript argument. A set value is inserted unquoted, as a
                // function name.
                return this.ViewState["BindGridJsFunc"] == null
                    ? "null" : ViewState["BindGridJsFunc"].ToString();
            }
            set
            {
                this.ViewState["BindGridJsFunc"] = value;
            }
        }

        #region 自定义绑定
        public override void InitializeCell(DataControlFieldCell cell, System.Web.UI.WebControls.DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            if (cellType == DataControlCellType.DataCell)
            {
                Label lblSplit = new Label();
                // The empty label goes right after the button at index 1, so the button stays
                // Controls[0] for cell_DataBinding.
                cell.Controls.AddAt(1, lblSplit);
            }
            // Per-row wiring runs only on data cells at runtime, and not when BindingOut hands
            // binding to outside code.
            if (cellType == DataControlCellType.DataCell && !this.DesignMode && !BindingOut)
            {
                cell.DataBinding += new EventHandler(cell_DataBinding);
            }
        }

        //自定义原按钮绑定方法
        private void cell_DataBinding(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            Control gridRow = control.NamingContainer;
            object component = null;
            // Data item of the row (the naming container). All field lookups below read from it by
            // property name, ignoring case.
            component = DataBinder.GetDataItem(gridRow); 
            TableCell tableCell = (TableCell)sender;
            LinkButton linkButton = tableCell.Controls[0] as LinkButton;
            #region 删除，注意设定onclientclick才会弹出删除提示
            // Substring match, ignoring case, and checked first: any command name containing
            // Delete takes this branch, even if it also contains Edit or View. This branch wires
            // no EditItemClick or page link.
            if (CommandName.IndexOf("Delete", StringComparison.CurrentCultureIgnoreCase) > -1)
            {
                AccessLevel = 4;
                string delValue = string.Empty;
                if (!string.IsNullOrEmpty(DeleteTipField))
                {
                    PropertyDescriptor pi = TypeDescriptor.GetProperties(component).Find(DeleteTipField, true);
                    delValue = Convert.ToString(pi.GetValue(component));
                }
                if (delValue != string.Empty)
                {
                    delValue = "【" + delValue + "】";
                }
                delValue = HttpUtility.JavaScriptStringEncode(delValue);
                // AccessLevel is written as a numeric attribute, 4 for delete.
                linkButton.Attributes.Add("AccessLevel", ((short)AccessLevel).ToString());
                // The link text is raw HTML for the icon; ResolveUrl turns the ~ path into an
                // application-relative URL.
                linkButton.Text = string.Format("<img src='{0}'/>", control.ResolveUrl(string.IsNullOrEmpty(ImageUrl) ? ImageDeleteURL : ImageUrl));
                linkButton.ToolTip = string.IsNullOrEmpty(ToolTip) ? "删除" : ToolTip;
                // DeleteText is concatenated into the format string, so its {0} is where delValue
                // lands. Example: DeleteTipField NAME valued Plan A makes the prompt end in
                // 数据【Plan A】吗？. A false from confirm cancels the postback.
                linkButton.OnClientClick = string.Format("if(!window.confirm('" + DeleteText + "')) return false", delValue);
            }
            #endregion
            else
            {
                #region 编辑
                if (CommandName.IndexOf("Edit", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    AccessLevel = 3;
                    linkButton.Attributes.Add("AccessLevel", ((short)AccessLevel).ToString());
                    linkButton.Text = string.Format("<img src='{0}'/>", control.ResolveUrl(string.IsNullOrEmpty(ImageUrl) ? ImageEditURL : ImageUrl));
                    linkButton.ToolTip = string.IsNullOrEmpty(ToolTip) ? "编辑" : ToolTip;
                }
                #endregion
                #region 明细
                else if (CommandName.IndexOf("View", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    AccessLevel = 1;
                    linkButton.Attributes.Add("AccessLevel", ((short)AccessLevel).ToString());
                    linkButton.Text = string.Format("<img src='{0}'/>", control.ResolveUrl(string.IsNullOrEmpty(ImageUrl) ? ImageViewURL : ImageUrl));
                    linkButton.ToolTip = string.IsNullOrEmpty(ToolTip) ? "查看" : ToolTip;
                }
                #endregion
                #region 编辑或查看
                else
                {
                    // Generic command: AccessLevel keeps its current value, and ImageUrl and
                    // ToolTip are used as given, with no default icon.
                    linkButton.Attributes.Add("AccessLevel", ((short)AccessLevel).ToString());
                    linkButton.Text = string.Format("<img src='{0}'/>", control.ResolveUrl(ImageUrl));
                    linkButton.ToolTip = ToolTip;
                }
                #endregion
                #region 弹出页面
                // EditItemClick takes precedence over EditPageUrl. DataParamFields must be set
                // here because its Length is read directly.
                if (!string.IsNullOrEmpty(EditItemClick))
                {
                    List<object> dataValues = new List<object>(DataParamFields.Length);
                    foreach (string dc in DataParamFields)
                    {
                        PropertyDescriptor pi = TypeDescriptor.GetProperties(component).Find(dc, true);
                        dataValues.Add(pi.GetValue(component));
                    }
                    string dataValuesStr= string.Empty;
                    foreach (object dc in dataValues)
                    {
                        dataValuesStr += "'"+HttpUtility.JavaScriptStringEncode(Convert.ToString(dc))+"',";
                    }
                    dataValuesStr = dataValuesStr.TrimEnd(',');
                    // Example: EditItemClick openEdit with DataParamFields ID valued 7 gives
                    // if(!openEdit('7')) return false; the postback only continues when the
                    // function returns a truthy value.
                    linkButton.OnClientClick = string.Format("if(!{0}({1})) return false;", EditItemClick, dataValuesStr);
                }
                else if (!string.IsNullOrEmpty(EditPageUrl))
                {
                    object editId = null;
                    // Without EditIdField, editId stays null and bizid is sent empty.
                    if (!string.IsNullOrEmpty(EditIdField))
                    {
                        PropertyDescriptor pi = TypeDescriptor.GetProperties(component).Find(EditIdField, true);
                        editId = pi.GetValue(component);
                    }
                    // Example: EditPageUrl ~/Edit.aspx with AccessLevel 3 and editId 42 gives the
                    // resolved path followed by ?actionType=3&bizid=42. A URL that already
                    // contains ? gets & instead.
                    string url = linkButton.ResolveUrl(EditPageUrl) + "{4}{0}={1}&{2}={3}";
                    string separator = EditPageUrl.IndexOf("?") > -1 ? "&" : "?";
                    url = string.Format(url, "actionType", AccessLevel, "bizid", HttpUtility.UrlEncode(Convert.ToString(editId)), separator);
                    // JavaScript-encoded because the URL is placed inside single quotes in the
                    // click script.
                    url = HttpUtility.JavaScriptStringEncode(url);
                    if (DialogMode == Framework.DialogMode.NewWindow)
                    {
                        // Opens a new window and always cancels the postback.
                        linkButton.OnClientClick = string.Format("window.open('{0}');return false;", url);
                    }
                    else if (DialogMode == Framework.DialogMode.DivDialog)
                    {
                        // EditPageWidth and EditPageHeight default to Unit.Empty, whose Value is
                        // 0. BindGridJsFunc is passed unquoted.
                        linkButton.OnClientClick = string.Format("showDivDialog('{0}', null, {1}, {2}, {3});return false;",
                            url, EditPageWidth.Value, EditPageHeight.Value, BindGridJsFunc);
                    }
                    else
                    {
                        // The postback continues only when showModal returns something other than
                        // undefined.
                        linkButton.OnClientClick =
                            string.Format("if(showModal('{0}',null,{1},{2})==undefined)return false;",
                                url, EditPageWidth.Value, EditPageHeight.Value);
                    }
                }
                #endregion
            }
        }
         #endregion

        #region IAttributeAccessor 成员

        public string GetAttribute(string key)
        {
            // Reads the same ViewState bag the properties use, so a key such as EditPUrl here is
            // the same entry as the EditPageUrl property.
            return this.ViewState[key].ToString();
        }

        public void SetAttribute(string key, string value)
        {
            this.ViewState[key] = value;
        }

        #endregion

        #region IDisplayStatus 成员

        /// <summary>
        /// 显示状态
        /// </summary>
        public string DisplayStatus
        {
            get
            {
                return this.ViewState["DisplayStatus"] as string;
            }
            set
            {
                this.ViewState["DisplayStatus"] = value;
            }
        }

        #endregion
    }

}
