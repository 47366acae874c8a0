/*
 * Renders a link button whose client-side click opens an uploader page through the script function
 * openLFUIframe, passing the page URL and dialog settings. Every setting is kept in ViewState, so
 * values assigned on one request survive postbacks, and getters fall back to fixed defaults when
 * nothing was assigned. OnClientClick rebuilds the whole call from the current settings each time
 * it is read. OnPreRender registers the embedded lightfileuploader.js resource so that
 * openLFUIframe is on the page. The click result is whatever openLFUIframe returns, so that
 * function decides whether the button still posts back.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using Belbeto.Portal.UI.Controls.Design;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 轻量级文件上传控件
    /// </summary>
    public class LightFileUploader : LinkButton
    {
        public LightFileUploader()
        {
            // With theming off, page themes and skins are not applied to this control.
            this.EnableTheming = false;
        }

        /// <summary>
        /// 文件源Id
        /// </summary>
        public string FileSourceId
        {
            get
            {
                // Convert.ToString turns a missing (null) entry into an empty string, so an unset
                // id reads as "" and OnClientClick then leaves the parameter out.
                return Convert.ToString(ViewState["FileSourceId"]);
            }
            set
            {
                ViewState["FileSourceId"] = value;
            }
        }

        /// <summary>
        /// 文件标记
        /// </summary>
        public string FileSourceFlag
        {
            get
            {
                return Convert.ToString(ViewState["FileSourceFlag"]);
            }
            set
            {
                ViewState["FileSourceFlag"] = value;
            }
        }

        /// <summary>
        /// 图片文件类型（Null or slider）
        /// </summary>
        public string ImageFileType
        {
            get
            {
                return Convert.ToString(ViewState["ImageFileType"]);
            }
            set
            {
                ViewState["ImageFileType"] = value;
            }
        }

        /// <summary>
        /// 上传控件URL
        /// </summary>
        public string UploaderUrl
        {
            get
            {
                // With no value set, the URL is relative to the application's root (lightfileuploader.js resolves it).
                if (ViewState["UploaderUrl"] == null)
                {
                    return "sys/filedocument/fileuploader.aspx";
                }
                return Convert.ToString(ViewState["UploaderUrl"]);
            }
            set
            {
                ViewState["UploaderUrl"] = value;
            }
        }

        /// <summary>
        /// 扩展属性
        /// </summary>
        public string ExtendParam
        {
            get
            {
                return Convert.ToString(ViewState["ExtendParam"]);
            }
            set
            {
                ViewState["ExtendParam"] = value;
            }
        }

        /// <summary>
        /// 是否支持多文件上传
        /// </summary>
        public bool Multiselect
        {
            get
            {
                // An unset value counts as true, so multi-file selection is on unless false is
                // assigned explicitly.
                if (ViewState["Multiselect"] == null) return true;
                return Convert.ToBoolean(ViewState["Multiselect"]);
            }
            set
            {
                ViewState["Multiselect"] = value;
            }
        }

        /// <summary>
        /// 自定义页面宽度
        /// </summary>
        public int PageWidth
        {
            get
            {
                if (ViewState["PageWidth"] == null)
                {
                    // The dialog defaults to 500 by 405 when neither size has been assigned.
                    return 500;
                }
                return Convert.ToInt32(ViewState["PageWidth"]);
            }
            set
            {
                ViewState["PageWidth"] = value;
            }
        }

        /// <summary>
        /// 自定义页面高度
        /// </summary>
        public int PageHeight
        {
            get
            {
                if (ViewState["PageHeight"] == null)
                {
                    return 405;
                }
                return Convert.ToInt32(ViewState["PageHeight"]);
            }
            set
            {
                ViewState["PageHeight"] = value;
            }
        }

        /// <summary>
        /// 是否允许移动窗口
        /// </summary>
        public bool Draggable
        {
            get
            {
                // An unset value counts as false, so the dialog is fixed in place unless true is
                // assigned.
                if (ViewState["Draggable"] == null) return false;
                return Convert.ToBoolean(ViewState["Draggable"]);
            }
            set
            {
                ViewState["Draggable"] = value;
            }
        }

        /// <summary>
        /// 单击回调处理
        /// <para>"javascript:" 开头的处理是本地的javascript调用，如 javascript:testParam</para>
        /// </summary>
        [UrlProperty]
        [Editor(typeof(UrlItemListEditor), typeof(UITypeEditor))]
        public override string OnClientClick
        {
            get
            {
                // The getter ignores any assigned script and always rebuilds the call from the
                // current property values.
                string u = this.UploaderUrl;

                // Picks the separator for the first added parameter. For example "a.aspx?x=1"
                // becomes "a.aspx?x=1&hideClose=1", and "a.aspx" becomes "a.aspx?hideClose=1".
                // Every later parameter can then safely start with '&'.
                if (u.IndexOf("?") >= 0)
                {
                    u += "&hideClose=1";
                }
                else
                {
                    u += "?hideClose=1";
                }

                if (!string.IsNullOrEmpty(this.FileSourceId))
                {
                    u += "&fileSourceId=" + this.FileSourceId;
                }

                if (!string.IsNullOrEmpty(this.FileSourceFlag))
                {
                    u += "&fileSourceFlag=" + this.FileSourceFlag;
                }

                // Multiselect is always sent, as 1 or 0, unlike the optional parameters that are
                // left out when empty.
                string ms = this.Multiselect ? "1" : "0";
                u += "&multiselect=" + ms;

                if (!string.IsNullOrEmpty(this.ImageFileType))
                {
                    u += "&imageType=" + this.ImageFileType;
                }

                // ExtendParam goes into the script without quotes, so it must be a valid
                // JavaScript expression. An empty value becomes the literal null.
                string extPara = string.IsNullOrEmpty(this.ExtendParam) ? "null" : (this.ExtendParam);
                // With the defaults and FileSourceId "7", this gives return
                // openLFUIframe('sys/filedocument/fileuploader.aspx?hideClose=1&fileSourceId=7&multiselect=1','500','405',null,'<UniqueID>','False',null).
                // Draggable is printed as 'True' or 'False'. BeforeUpload is unquoted, just like
                // ExtendParam.
                string oc = string.Format("return openLFUIframe('{0}','{1}','{2}',{3},'{4}','{5}',{6});",
                    u, this.PageWidth, this.PageHeight, extPara, this.UniqueID, this.Draggable, string.IsNullOrEmpty(this.BeforeUpload) ? "null" : this.BeforeUpload);

                return oc;
            }
            set
            {
                base.OnClientClick = value;
            }
        }

        /// <summary>
        /// 上传前的客户端处理
        /// </summary>
        public string BeforeUpload { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            // This has to happen before rendering so the script reference reaches the page output.
            // The registration is keyed by type and resource name, so several uploaders on one
            // page add the script only once.
            Page.ClientScript.RegisterClientScriptResource(
                   GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.lightfileuploader.js");
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }
    }
}
