/*
 * Grid checkbox column with a select-all checkbox in the header and one checkbox per data row. All
 * the checkboxes are tagged with the grid's ID as a group, so the embedded client script can
 * coordinate them. Initialize registers that script and adds a hidden input, refilled from the
 * posted form, to carry selection state. InitializeCell creates the checkboxes and attaches
 * DataBinding handlers that set the group, flag and onclick attributes. The handlers pass
 * OnClientClick and PostBackClick as script expressions and, for data rows, the row index.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Belbeto.Framework;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 表格勾选列
    /// </summary>
    [ToolboxData("<{0}:LightCheckField runat=server></{0}:LightCheckField>")]    
    public class LightCheckField : TemplateField, IDisplayStatus
    {
        /// <summary>
        /// Attribute names and ID parts written onto the rendered checkboxes and hidden input.
        /// </summary>
        public const string CheckGroupFlag = "CheckGroupFlag";
        public const string HiArrayFlag = "_hiArray";
        public const string PagingFlag = "PagingFlag";
        public const string CheckBoxIdFlag = "GV_CHB_ID";
        /// <summary>
        /// Set in Initialize to the grid's ID and written onto every checkbox. index holds the row
        /// index from the latest InitializeCell call.
        /// </summary>
        private string groupFlag = null;
        private int index = 0;

        public LightCheckField()
        {
            HeaderStyle.Width = 40;
            ItemStyle.HorizontalAlign = HorizontalAlign.Center;
        }

        /// <summary>
        /// 是否显示分页数据,为True时,在编辑列表项点确定按纽时会调用保存所有相关项在隐藏域中,如为False且翻页时不保留之前选择项到最终提交时数据源
        /// </summary>
        public bool RecordPaging
        {
            get
            {
                if (ViewState["RecordPaging"] == null)
                    return false;
                // Stored as a bool but read back through its string form; unset means false.
                return Convert.ToBoolean(Convert.ToString(ViewState["RecordPaging"]));
            }
            set
            {
                ViewState["RecordPaging"] = value;
            }
        }

        /// <summary>
        /// 绑定单行客户端Click事件
        /// </summary>
        public string OnClientClick
        {
            get
            {
                return Convert.ToString(this.ViewState["OnClientClick"]);
            }
            set
            {
                this.ViewState["OnClientClick"] = value;
            }
        }

        public string PostBackClick
        {
            get
            {
                return Convert.ToString(this.ViewState["PostBackClick"]);
            }
            set
            {
                this.ViewState["PostBackClick"] = value;
            }
        }

        public override bool Initialize(bool sortingEnabled, Control control)
        {
            // Loads lightcheckfield.js from this assembly's embedded resources under the given
            // name.
            control.Page.ClientScript.RegisterClientScriptResource(this.GetType(),
                "Belbeto.Portal.UI.Controls.Resources.Script.lightcheckfield.js");
            // The grid's ID names the group and the hidden input; e.g. a grid with ID gvTasks gets
            // a hidden input gvTasks_hiArray.
            groupFlag = control.ID;
            HtmlInputHidden hi = new HtmlInputHidden();
            hi.ID = groupFlag + HiArrayFlag;
            hi.Attributes.Add(CheckGroupFlag, groupFlag);
            hi.Attributes.Add(PagingFlag, RecordPaging.ToString());
            hi.Attributes.Add("flag", HiArrayFlag);
            control.Controls.Add(hi);

            //从请求读取隐藏域的值,读取后隐藏域hiArray.Value就能取到值
            string value = control.Page.Request[hi.UniqueID];
            // Only a posted value overwrites hi.Value; without one the input starts empty.
            if (value != null)
            {
                hi.Value = value;
            }

            return base.Initialize(sortingEnabled, control);
        }

        public override void InitializeCell(DataControlFieldCell cell, System.Web.UI.WebControls.DataControlCellType cellType, System.Web.UI.WebControls.DataControlRowState rowState, int rowIndex)
        {
            // Recorded before the base call so the row's DataBinding handler can pass it to the
            // script.
            index = rowIndex;
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            if (cellType == DataControlCellType.Header)
            {
                // The header checkbox shows HeaderText as its label.
                CheckBox chkAll = new CheckBox()
                {
                    Text = HeaderText
                };
                cell.Controls.Add(chkAll);
                cell.DataBinding += new EventHandler(header_DataBinding);
            }
            else if (cellType == DataControlCellType.DataCell)
            {
                // Every row checkbox gets the same ID GV_CHB_ID; each row's naming container keeps
                // the rendered IDs distinct.
                CheckBox chkAll = new CheckBox()
                {
                    ID = CheckBoxIdFlag
                };
                cell.Controls.Add(chkAll);
                cell.DataBinding += new EventHandler(dataCell_DataBinding);
            }
        }

        //header全选框事件
        private void header_DataBinding(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            CheckBox chk = (CheckBox)control.Controls[0];
            chk.Attributes.Add(CheckGroupFlag, groupFlag);
            chk.Attributes.Add("flag", "all");
            // An empty OnClientClick or PostBackClick becomes the literal '' so the call always
            // has all its arguments. Non-empty values are inserted unquoted, as script
            // expressions.
            string call = string.Format("checkAllLightCheckField(this,{0},{1});",
                (OnClientClick == string.Empty ? "''" : OnClientClick),
                (PostBackClick == string.Empty ? "''" : PostBackClick));
            chk.Attributes.Add("onclick", call);
        }

        //datacell勾选框事件
        private void dataCell_DataBinding(object sender, EventArgs e)
        {
            //注意在原有绑定方法基础上增加的绑定事件勿与原绑定方法名冲突，如cell_DataBinding,主要用于自动生成方法
            Control control = (Control)sender;
            CheckBox chk = (CheckBox)control.Controls[0];
            chk.Attributes.Add(CheckGroupFlag, groupFlag);
            chk.Attributes.Add("flag", "check");
            // Example: OnClientClick onRowCheck, an empty PostBackClick and row index 2 give
            // checkLightCheckField(this,onRowCheck,'',2);.
            string call = string.Format("checkLightCheckField(this,{0},{1},{2});",
                (OnClientClick == string.Empty ? "''" : OnClientClick),
                (PostBackClick == string.Empty ? "''" : PostBackClick),
                index);
            chk.Attributes.Add("onclick", call);
            control.Controls.Add(chk);
        }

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
