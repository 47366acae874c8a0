/*
 * Bound date column that rewrites each data cell's text into a relative form. Values within
 * MinuteSpan minutes show as just now, and today's or yesterday's values show with their time.
 * Other values use DateTimeFormat. InitializeCell attaches cell_DataBinding at runtime, which
 * reparses the text the cell already holds and leaves it untouched when it is not a date.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Belbeto.Framework;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 转换接收日期的日期显示形式
    /// </summary>
    [ToolboxData("<{0}:LightDateField runat=server></{0}:LightDateField>")]
    public class LightDateField : BoundField, IAttributeAccessor, IDisplayStatus
    {
        /// <summary>
        /// 分钟跨度，超过此分钟数值后会依时间间隔转换为具体日期
        /// </summary>
        public int MinuteSpan
        {
            get
            {
                // Defaults to 10 minutes when unset.
                if (this.ViewState["MinuteSpan"] == null)
                    return 10;
                return (int)this.ViewState["MinuteSpan"];
            }
            set
            {
                this.ViewState["MinuteSpan"] = value;
            }
        }
        /// <summary>
        /// 日期显示格式，默认为yy-MM-dd HH:mm
        /// </summary>
        public string DateTimeFormat
        {
            get
            {
                // Default format used when none is stored, e.g. 24-hour time with a two-digit
                // year.
                if (this.ViewState["DateTimeFormat"] == null)
                    return "yy-MM-dd HH:mm";
                return Convert.ToString(this.ViewState["DateTimeFormat"]);
            }
            set
            {
                this.ViewState["DateTimeFormat"] = value;
            }
        }

        public override void InitializeCell(DataControlFieldCell cell, System.Web.UI.WebControls.DataControlCellType cellType, System.Web.UI.WebControls.DataControlRowState rowState, int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex);

            if (cellType == DataControlCellType.DataCell && !this.DesignMode)
            {
                // Attached after the base call, so it runs after any DataBinding handler the base
                // set up and sees the text that handler wrote.
                cell.DataBinding += new EventHandler(cell_DataBinding);
            }
        }

        private void cell_DataBinding(object sender, EventArgs e)
        {
            TableCell tableCell = (TableCell)sender;
            string date = tableCell.Text;
            DateTime time;
            // Text that does not parse as a date, including an empty cell, is left as is.
            if (DateTime.TryParse(date, out time))
            {
                tableCell.Text = GetReceiveDate(time);
            }
        }

        protected string GetReceiveDate(DateTime date)
        {
            //相隔天数
            DateTime recDate = DateTime.Now;
            recDate = recDate.Date;
            TimeSpan day = recDate.Subtract(date.Date);
            // dc counts calendar days between today and the value's date, so a value from late
            // yesterday gives 1 even when it is under 24 hours old.
            int dc = (int)day.TotalDays;
            if (dc == 0)
            {
                recDate = DateTime.Now;
                TimeSpan ts = recDate.Subtract(date);
                int c = (int)ts.TotalMinutes;
                // Same day, with the default MinuteSpan of 10: a value 5 minutes old shows the red
                // 刚刚, and one 30 minutes old shows 今天 with HH:mm. Later times on the same day give
                // negative minutes and also show 刚刚.
                if (c > MinuteSpan)
                    return "今天&nbsp;" + date.ToString("HH:mm");
                return "<span style='color:Red'>刚刚</span>";
            }
            else if (dc == 1)
            {
                return "昨天&nbsp;" + date.ToString("HH:mm");
            }
            // Older dates, and dates on later days (negative dc), use DateTimeFormat.
            return date.ToString(DateTimeFormat);
        }

        #region IAttributeAccessor 成员

        public string GetAttribute(string key)
        {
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
