/*
 * Renders an outer div holding a header div and a scrolling content div, then hands data loading
 * to the embedded contentgrid.js, which fetches rows by ajax from a handler URL. OnInit builds the
 * child divs from the size and class properties. OnPreRender registers the script and a startup
 * call to the jQuery toContentGrid plugin, passing page size, page count, URL, bind method, extra
 * parameters, loading-box settings and an optional callback. Most settings live in ViewState with
 * fallback defaults, while Params is a plain property that must be set on every request.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using System.Web;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 内容型表格，支持无限加载数据
    /// </summary>
    [ToolboxData("<{0}:ContentGrid runat=server></{0}:ContentGrid>")]
    public class ContentGrid:WebControl
    {
        //每页记录数
        public int PageSize 
        {
            get
            {
                // The defaults are 20 rows per page, 5 pages per read, a 40px header, a 400px
                // content area and a 50px loading box, each applying until a value is stored.
                if (ViewState["PageSize"] == null)
                    return 20;
                else
                    return Convert.ToInt32(ViewState["PageSize"]);
            }
            set
            {
                ViewState["PageSize"] = value;
            }
        }

        //一次读取页数
        public int PageCount
        {
            get
            {
                // This value is sent to the script as the PageCount option, described as the
                // number of pages fetched in one read.
                if (ViewState["PageCount"] == null)
                    return 5;
                else
                    return Convert.ToInt32(ViewState["PageCount"]);
            }
            set
            {
                ViewState["PageCount"] = value;
            }
        }

        /// <summary>
        /// 表头高度
        /// </summary>
        public int HeaderHeight
        {
            get
            {
                if (ViewState["HeaderHeight"] == null)
                    return 40;
                else
                    return Convert.ToInt32(ViewState["HeaderHeight"]);
            }
            set
            {
                ViewState["HeaderHeight"] = value;
            }
        }

        /// <summary>
        /// 内容高度
        /// </summary>
        public int ContentHeight
        {
            get
            {
                // ContentHeight fixes the scroll area's height, so rows beyond it scroll instead
                // of growing the control.
                if (ViewState["ContentHeight"] == null)
                    return 400;
                else
                    return Convert.ToInt32(ViewState["ContentHeight"]);
            }
            set
            {
                ViewState["ContentHeight"] = value;
            }
        }

        /// <summary>
        /// 加载提示图标高度
        /// </summary>
        public int LoadingHeight
        {
            get
            {
                if (ViewState["LoadingHeight"] == null)
                    return 50;
                else
                    return Convert.ToInt32(ViewState["LoadingHeight"]);
            }
            set
            {
                ViewState["LoadingHeight"] = value;
            }
        }

        /// <summary>
        /// 附加参数
        /// {param1:"",param2:""}
        /// </summary>
        public Dictionary<string, object> Params
        {
            // Params is not kept in ViewState, so it is empty on a postback unless set again
            // before PreRender. Only a non-empty dictionary is serialized into the script options.
            get;
            set;
        }

        /// <summary>
        /// 绑定数据方法
        /// 方法签名为：
        /// {int count;List&lt;T&gt; datas  };
        /// </summary>
        public string BindMethod
        {
            get
            {
                // This is passed to the script as the Method option; when unset, the option
                // becomes an empty quoted string.
                if (ViewState["BindMethod"] == null)
                    return null;
                else
                    return Convert.ToString(ViewState["BindMethod"]);
            }
            set
            {
                ViewState["BindMethod"] = value;
            }
        }

        /// <summary>
        /// 回调方法,执行完ajax之后方法
        /// 当前页，总页数，总行数，新加附近结果集
        /// </summary>
        public string CallBack
        {
            get
            {
                // The callback is inserted into the options unquoted, so it must be a JavaScript
                // function name or expression, not a string literal.
                if (ViewState["CallBack"] == null)
                    return null;
                else
                    return Convert.ToString(ViewState["CallBack"]);
            }
            set
            {
                ViewState["CallBack"] = value;
            }
        }

        /// <summary>
        /// 是否显示表头
        /// </summary>
        public bool ShowHeader
        {
            get
            {
                // Defaults to false, which keeps the header div in the page but hidden.
                if (ViewState["ShowHeader"] == null)
                    return false;
                else
                    return Convert.ToBoolean(ViewState["ShowHeader"]);
            }
            set
            {
                ViewState["ShowHeader"] = value;
            }
        }

        /// <summary>
        /// ajax数据处理URL
        /// </summary>
        public string HandlerUrl
        {
            get
            {
                // Resolves to the application's ContentGridHandler.ashx unless a URL has been
                // stored.
                if (ViewState["HandlerUrl"] == null)
                    return this.ResolveUrl("~/Sys/Handler/ContentGridHandler.ashx");
                else
                    return Convert.ToString(ViewState["HandlerUrl"]);
            }
            set
            {
                ViewState["HandlerUrl"] = value;
            }
        }

        /// <summary>
        /// 表头样式
        /// </summary>
        public string HeaderClass
        {
            get
            {
                // Returns an empty string when unset, which gives an empty class attribute.
                return Convert.ToString(ViewState["HeaderClass"]);
            }
            set
            {
                ViewState["HeaderClass"] = value;
            }
        }

        /// <summary>
        /// 内容样式
        /// </summary>
        public string ContentClass
        {
            get
            {
                return Convert.ToString(ViewState["ContentClass"]);
            }
            set
            {
                ViewState["ContentClass"] = value;
            }
        }

        /// <summary>
        /// 加载提示框样式
        /// </summary>
        public string LoadingClass
        {
            get
            {
                return Convert.ToString(ViewState["LoadingClass"]);
            }
            set
            {
                ViewState["LoadingClass"] = value;
            }
        }

        /// <summary>
        /// Header strip whose ID is derived from the control's own ID in OnInit.
        /// </summary>
        private HtmlGenericControl divHeader = new HtmlGenericControl() { TagName = "div" };

        /// <summary>
        /// Scrolling viewport whose height is taken from ContentHeight.
        /// </summary>
        private HtmlGenericControl divContent = new HtmlGenericControl() { TagName = "div" };

        /// <summary>
        /// Inner div nested in the viewport, giving the script a container inside the scroll area.
        /// </summary>
        private HtmlGenericControl divIn = new HtmlGenericControl() { TagName = "div" };

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // The control itself renders as a div that wraps the child divs.
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Property values are read here, before ViewState is loaded on postback, so only
            // settings present at Init, such as markup attributes, shape the divs.
            base.OnInit(e);

            //初始化表头
            divHeader.ID = this.ID + "_divHeader";
            divHeader.Attributes.Add("class", this.HeaderClass);
            divHeader.Style.Add(HtmlTextWriterStyle.Height, this.HeaderHeight + "px");
            this.Controls.Add(divHeader);
            //是否显示表头
            if (!this.ShowHeader)
            {
                // When ShowHeader is false, the header is hidden with display:none rather than
                // removed.
                divHeader.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            
            //初始化数据容器
            divContent.ID = this.ID + "_divContent";
            divContent.Attributes.Add("class", this.ContentClass);
            // Horizontal overflow is clipped and vertical overflow scrolls.
            divContent.Style.Add(HtmlTextWriterStyle.OverflowX, "hidden");
            divContent.Style.Add(HtmlTextWriterStyle.OverflowY, "auto");
            divContent.Style.Add(HtmlTextWriterStyle.Height, this.ContentHeight + "px");
            
            //容器子层
            divIn.ID = this.ID + "_divIn";
            divContent.Controls.Add(divIn);

            // The header div is added before the content div, which fixes their render order.
            this.Controls.Add(divContent);
        }

        protected override void OnPreRender(EventArgs e)
        {
            //注册脚本
            this.Page.ClientScript.RegisterClientScriptResource(typeof(ContentGrid), "Belbeto.Portal.UI.Controls.Resources.Script.contentgrid.js");

            string url = string.Empty;
            // HandlerUrl has a default, so the current page's absolute URL is used only when
            // HandlerUrl was explicitly set to an empty string.
            if (!string.IsNullOrEmpty(this.HandlerUrl))
            {
                url = this.ResolveUrl(this.HandlerUrl);
            }
            else
            {
                url = this.Page.Request.Url.AbsoluteUri;
            }

            string otherParam = string.Empty;
            if (this.Params != null && this.Params.Count > 0)
            {
                // Params becomes a JSON string such as {"a":1}, which is placed inside single
                // quotes as OtherParam, so the script receives it as a string.
                otherParam = new JavaScriptSerializer().Serialize(this.Params);
            }

            // With the defaults and no extras, this gives {
            // PageSize:20,PageCount:5,Url:'…/Sys/Handler/ContentGridHandler.ashx',Method:'',OtherParam:'',LoadingHeight:50,LoadingClass:''}.
            string opts = string.Format("{{ PageSize:{0},PageCount:{1},Url:'{2}',Method:'{3}',OtherParam:'{4}',LoadingHeight:{5},LoadingClass:'{6}'}}", this.PageSize, this.PageCount,
                url, this.BindMethod, otherParam, this.LoadingHeight, this.LoadingClass);
            //如果有回调方法
            if (!string.IsNullOrEmpty(this.CallBack))
            {
                // These are the same options plus CallBack, used only when a callback is set.
                opts = string.Format("{{ PageSize:{0},PageCount:{1},Url:'{2}',Method:'{3}',OtherParam:'{4}',LoadingHeight:{5},LoadingClass:'{6}',CallBack:{7}}}", this.PageSize, this.PageCount,
                url, this.BindMethod, otherParam, this.LoadingHeight, this.LoadingClass,this.CallBack);
            }
            string script = string.Format("$('#{0}').toContentGrid({1});", this.ClientID, opts);
            // The script is registered through ScriptManager with a key per ClientID, so each grid
            // on a page gets its own startup call and repeated registration for one grid emits it
            // once.
            ScriptManager.RegisterStartupScript(this, this.GetType(), this.ClientID + "_contentgrid", script, true);

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            
        }
    }
}
