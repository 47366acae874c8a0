/*
 * Grid view that, when UseAjaxMode is on, replaces the server pager with client links into the
 * embedded dynamicgrid.js. In Paging mode these are first/previous/next/last buttons plus a record
 * and page count; in Append mode it is a single 'more' link. OnPreRender writes a global
 * JavaScript variable holding the paging state as JSON, and the pager links pass that variable to
 * the client functions. ShowMoreResult renders the whole grid to HTML behind a small div carrying
 * the record and page counts, and ParseFilter turns a comma-separated filter back into a list.
 * With UseAjaxMode off, the base pager is used unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.Script.Serialization;
using System.IO;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 扩展的DataGridView
    /// 支持ajax加载数据 ,默认状态为分页显示.
    /// 参见JS文件：dynamicgrid.js 
    /// </summary>
    [ToolboxData("<{0}:DynamicGridView runat=server></{0}:DynamicGridView>")]
    public class DynamicGridView : LightPowerGridView
    {
        #region 数据类需求参数 不能修改

        /// <summary>
        /// JavaScriptSerializer uses these field names as JSON keys, so renaming a field changes
        /// the object the script reads. FilterCtrls stays null when no filter controls are set, and
        /// IsLoading always starts as false.
        /// </summary>
        private struct PagingMetaData
        {
            public int PageCount;
            public int PageIndex;
            public int PageSize;
            public string PagePath;
            public string BindDataMethod;
            public string ClientId;
            public string[] FilterCtrls;
            public bool IsLoading;
        }
        #endregion

        #region 样式、数据访问属性

        [Description("更多按钮显示名称")]
        [Category("Appearance")]
        public string MoreButtonText
        {
            // The text is held in a field, not ViewState, so a value set in code must be set again
            // on each request.
            get { return this.moreButtonText; }
            set { this.moreButtonText = value; }
        }

        [Description("数据显示模式，分页显示或附加显示")]
        [Category("Appearance")]
        public DataViewMode ViewMode
        {
            get
            {
                // Returns the stored enum value, or Paging when unset.
                object mode = this.ViewState["ViewMode"];
                if (mode == null)
                    return DataViewMode.Paging;
                else
                    return (DataViewMode)Convert.ToInt16(this.ViewState["ViewMode"]);
            }
            set
            {
                this.ViewState["ViewMode"] = value;
            }
        }

        /// <summary>
        /// Not persisted; these must be set on every request before PreRender so their client IDs
        /// go into the metadata.
        /// </summary>
        [Description("过滤控件集合 相对应于FilterColumnName")]
        public Control[] FilterControls { get; set; }

        public string PagingMetaDataVar
        {
            // For ClientID grid1 this gives $grid1_PagingData, the variable name that every pager
            // link passes to the script.
            get { return "$" + this.ClientID + "_PagingData"; }
        }

        [Description("控件的处理页面,如果没有指定默认当前页面")]
        public string ActionPage
        {
            get
            {
                // On first read this defaults to the current request path and caches it in the
                // field.
                if (string.IsNullOrEmpty(this.actionPage))
                {
                    this.actionPage = this.Page.Request.Path;
                }
                return this.actionPage;
            }
            set { this.actionPage = value; }
        }

        //是否启用ajax模式
        public bool UseAjaxMode { get; set; }
        #endregion

        /// <summary>
        /// 创建分页按钮
        /// </summary>
        /// <param name="pagerCell"></param>
        protected override void CreatePagerRow(TableCell pagerCell)
        {
            #region 当使用ajax方式时
            if (UseAjaxMode)
            {
                //创建更多显示ajax脚本
                if (this.ViewMode == DataViewMode.Paging)
                {
                    // When there are fewer records than one page, no pager controls are created at
                    // all.
                    if (this.RecordsCount < this.PageSize)
                    {
                        return;
                    }
                    // Each button's click calls pageDynamicGV with the metadata variable and a
                    // command name, then returns false so the image button does not post back.
                    string uri = "javascript:pageDynamicGV({0},'{1}');return false;";

                    //首页
                    ImageButton topPage = new ImageButton();
                    topPage.ImageUrl = "~/Themes/Images/btn_First.gif";
                    topPage.CssClass = BtnCss;
                    topPage.EnableTheming = false;
                    topPage.BorderWidth = Unit.Pixel(1);
                    topPage.ToolTip = "转到首页";
                    topPage.Attributes["Cmd"] = "First";
                    topPage.Attributes["onclick"] = string.Format(uri, this.PagingMetaDataVar, "First");
                    pagerCell.Controls.Add(topPage);
                    //前一页
                    ImageButton prePage = new ImageButton();
                    prePage.ImageUrl = "~/Themes/Images/btn_Pre.gif";
                    prePage.CssClass = BtnCss;
                    prePage.EnableTheming = false;
                    prePage.BorderWidth = Unit.Pixel(1);
                    prePage.ToolTip = "转到上一页";
                    prePage.Attributes["Cmd"] = "Pre";
                    prePage.Attributes["onclick"] = string.Format(uri, this.PagingMetaDataVar, "Pre");
                    pagerCell.Controls.Add(prePage);

                    //之间间隔
                    HtmlGenericControl span = new HtmlGenericControl();
                    span.InnerHtml = "&nbsp;&nbsp;";
                    pagerCell.Controls.Add(span);

                    //下一页
                    ImageButton nextPage = new ImageButton();
                    nextPage.ImageUrl = "~/Themes/Images/btn_Next.gif";
                    nextPage.CssClass = BtnCss;
                    nextPage.EnableTheming = false;
                    nextPage.BorderWidth = Unit.Pixel(1);
                    nextPage.ToolTip = "转到下一页";
                    nextPage.Attributes["Cmd"] = "Next";
                    nextPage.Attributes["onclick"] = string.Format(uri, this.PagingMetaDataVar, "Next");
                    pagerCell.Controls.Add(nextPage);
                    //尾页
                    ImageButton lastPage = new ImageButton();
                    lastPage.ImageUrl = "~/Themes/Images/btn_Last.gif";
                    lastPage.CssClass = BtnCss;
                    lastPage.EnableTheming = false;
                    lastPage.BorderWidth = Unit.Pixel(1);
                    lastPage.ToolTip = "转到最后一页";
                    lastPage.Attributes["Cmd"] = "Last";
                    lastPage.Attributes["onclick"] = string.Format(uri, this.PagingMetaDataVar, "Last");
                    pagerCell.Controls.Add(lastPage);

                    // On page index 0 the first and previous buttons are disabled; otherwise, on
                    // the last index, next and last are.
                    if (this.PowerPageIndex == 0)
                    {
                        topPage.Enabled = false;
                        prePage.Enabled = false;
                    }
                    else if (this.PowerPageIndex == this.PowerPageCount - 1)
                    {
                        nextPage.Enabled = false;
                        lastPage.Enabled = false;
                    }
                    //生成显示页数信息
                    LiteralControl info = new LiteralControl();
                    StringBuilder infoTxt = new StringBuilder();
                    // For 95 records at page index 2 of 5, this reads 共 95 条 第3/5页, with the
                    // numbers in spans whose IDs are recCount and pageFlag.
                    infoTxt.Append("&nbsp;共&nbsp;<span id='recCount'>" + this.RecordsCount.ToString() + "</span>&nbsp;条&nbsp;");
                    infoTxt.Append("第<span id='pageFlag'>" + (this.PowerPageIndex + 1).ToString() + "/" + this.PowerPageCount.ToString() + "</span>页");
                    info.Text = infoTxt.ToString();
                    pagerCell.Controls.Add(info);
                }
                else if (this.ViewMode == DataViewMode.Append)
                {
                    //更多显示
                    pagerCell.HorizontalAlign = HorizontalAlign.Center;
                    LinkButton more = new LinkButton();
                    more.Style.Add(HtmlTextWriterStyle.TextDecoration, "underline");
                    more.Text = this.MoreButtonText;
                    // Append mode shows only a link that calls showDynamicGVMore with the metadata
                    // variable.
                    string uri = "javascript:showDynamicGVMore({0});return false;";
                    more.OnClientClick = string.Format(uri, this.PagingMetaDataVar);
                    pagerCell.Controls.Add(more);
                 }
            }
            #endregion 
            else
            {
                // Without ajax mode, the inherited pager is used.
                base.CreatePagerRow(pagerCell);
            }
        }

        #region overrides


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script and metadata are emitted only in ajax mode and after base.OnPreRender, so
            // they reflect the paging values known by then.
            if (this.UseAjaxMode)
            {
                //注册脚本 
                this.Page.ClientScript.RegisterClientScriptResource(typeof(DynamicGridView), "Belbeto.Portal.UI.Controls.Resources.Script.dynamicgrid.js");
                this.BuildMetaData();
            }
        }

        /// <summary>
        /// 分页访问修正
        /// 从总记录中重新计算分页索引
        /// </summary>
        public override void PagingData()
        {
            base.PagingData();
        }
        #endregion

        /// <summary>
        /// 用于ajax动态的结果集
        /// </summary>
        public string ShowMoreResult
        {
            get
            {
                StringWriter result = new StringWriter();
                HtmlTextWriter writer = new HtmlTextWriter(result);
                // Renders the complete control, not just new rows.
                this.RenderControl(writer);                
                //创建模型
                string model = "<div RecCount='{0}' PageCount='{1}'></div>";
                // For 95 records over 5 pages, the result starts with <div RecCount='95'
                // PageCount='5'></div>.
                model = string.Format(model, this.RecordsCount.ToString(), this.PowerPageCount.ToString());
                return model + result.ToString();

            }
        }

        #region private method

        /// <summary>
        /// 创建客户端用于变化的数据
        /// </summary>
        private void BuildMetaData()
        {
            PagingMetaData data = new PagingMetaData();
            data.PageCount = this.PowerPageCount;
            data.PageIndex = this.PowerPageIndex;
            data.PageSize = this.PageSize;
            data.PagePath = this.ActionPage;
            // BindGridViewMethod is copied from the base class as the bind method name.
            data.BindDataMethod = BindGridViewMethod;
            data.ClientId = this.ClientID;
            data.IsLoading = false;
            if (this.FilterControls != null && this.FilterControls.Length>0)
            {
                List<string> fs = new List<string>(this.FilterControls.Length);
                foreach (Control item in FilterControls)
                {
                    // Client IDs are used, not server IDs, so the values match the rendered
                    // element IDs.
                    fs.Add(item.ClientID);
                }
                data.FilterCtrls = fs.ToArray();
            }            

            JavaScriptSerializer js = new JavaScriptSerializer();            
            string script = string.Format("var {0}={1};",this.PagingMetaDataVar,js.Serialize(data));
            // The block is registered under typeof(Page) with the ClientID as key, so each grid
            // defines its variable once per page.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), this.ClientID, script, true);
        }

        /// <summary>
        /// 解析过滤字符串获取控件ID字符集合
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<string> ParseFilter(object filter)
        {
            string tmp = Convert.ToString(filter);
            // For "x,a%20b,c", the parts decode to x, a b and c; the first is dropped, giving [a
            // b, c].
            string[] fl = tmp.Split(new char[] { ',' });
            List<string> list = new List<string>(fl);
            for (int i = 0; i < list.Count; i++)
            {
               list[i] = HttpUtility.UrlDecode(list[i]);
            }
            // A null or empty filter still splits into one empty part, so the result is an empty
            // list rather than an exception.
            list.RemoveAt(0);
            return list;
        }
#endregion

        #region  private field

        /// <summary>
        /// Default label for the Append-mode link until MoreButtonText is set.
        /// </summary>
        private string moreButtonText = "更多内容>>";
        #endregion

        #region public enum
        public enum DataViewMode
        {
            Paging,
            Append
        }
        #endregion

        /// <summary>
        /// Backing field for ActionPage; when empty, the request path is used.
        /// </summary>
        private string actionPage;

    }
}
