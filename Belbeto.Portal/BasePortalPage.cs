/*
 * Portal page base that adds the shared stylesheets to the page header and passes the current
 * user's font and system style settings to client script. It also holds extension helpers that
 * look up localized resource values. RegisterScript reads the user's configuration by id. When a
 * record exists, it writes two global JavaScript variables and then includes changeStyles.js.
 * RegisterPageStyle adds four link elements in a fixed order. GetRes uses the request's first
 * preferred language and falls back to the CN resources when the browser sends none.
 */
using Belbeto.Configuration;
using Belbeto.Organization.Standard;
using Belbeto.Portal.ACL;
using Belbeto.Portal.UI.Controls;
using System.Web.UI.HtmlControls;

namespace Belbeto.Portal
{
    public class BasePortalPage : BasePage
    {
        protected override void RegisterStyle()
        {
            this.RegisterPageStyle();
        }

        protected override void RegisterScript()
        {
            base.RegisterScript();
            // KPMSUser.UserId must be GUID text; otherwise the Guid constructor throws
            // FormatException.
            UserConfig uc = UserConfig.ReadById(new System.Guid(KPMSUser.UserId));

            if (uc != null)
            {
                // Example: FontSize "14px" and SysStyle "blue" give <script>var
                // $fontStyle='14px';var $sysStyle='blue';</script>; the last argument below is
                // false because the string already carries its own script tags.
                string clientScriptStr = "<script>var $fontStyle='" + uc.FontSize + "';var $sysStyle='" + uc.SysStyle + "';</script>";
                this.ClientScript.RegisterClientScriptBlock(typeof (System.Web.UI.Page), "perStyle", clientScriptStr, false);
            }

            // The include is registered even when no user configuration exists, in which case this
            // page defines neither variable.
            this.ClientScript.RegisterClientScriptInclude("changeStyle", this.ResolveUrl("~/UI/Script/changeStyles.js"));
        }
    }
    public static class BasePageExtension
    {
        /// <summary>
        /// 注册页面的样式
        /// </summary>
        /// <param name="page"></param>
        public static void RegisterPageStyle(this BasePage page)
        {
            // Needs a server-side head element, since page.Header is used directly; HtmlLink
            // resolves the app-relative ~ href when it renders.
            HtmlLink cssLink = new HtmlLink();
            cssLink.Attributes.Add("type", "text/css");
            cssLink.Attributes.Add("rel", "stylesheet");
            cssLink.Attributes.Add("href", "~/Themes/custom/styles/global.css");
            page.Header.Controls.Add(cssLink);


            #region 跨浏览器样式
            HtmlLink jqueryUiCssLink = new HtmlLink();
            jqueryUiCssLink.Attributes.Add("type", "text/css");
            jqueryUiCssLink.Attributes.Add("rel", "stylesheet");
            jqueryUiCssLink.Attributes.Add("href", "~/Themes/custom/styles/jquery-ui-1.10.4.custom.css");
            page.Header.Controls.Add(jqueryUiCssLink);


            #endregion

            #region 用户个性化-字体样式
            HtmlLink fontStyle = new HtmlLink();
            fontStyle.Attributes.Add("type", "text/css");
            fontStyle.Attributes.Add("rel", "stylesheet");
            // The class values font and sys set apart the two user-adjustable stylesheets from the
            // two fixed ones added above.
            fontStyle.Attributes.Add("class", "font");
            fontStyle.Attributes.Add("href", "~/Themes/custom/styles/font.css");

            page.Header.Controls.Add(fontStyle);
            #endregion

            #region 用户个性化-系统样式
            HtmlLink sysStyle = new HtmlLink();
            sysStyle.Attributes.Add("type", "text/css");
            sysStyle.Attributes.Add("rel", "stylesheet");
            sysStyle.Attributes.Add("class", "sys");
            sysStyle.Attributes.Add("href", "~/Themes/custom/styles/sys.css");

            page.Header.Controls.Add(sysStyle);

            #endregion
        }
        #region 获取资源文件中的资源
        /// <summary>
        /// Only the first Accept-Language entry is used, and the raw tag (for example en-US) goes
        /// straight to ResourceHelper.GetResValueByLangKey.
        /// </summary>
        public static object GetRes(this BasePage page, object key)
        {
            string[] userLanguages = page.Request.UserLanguages;
            // UserLanguages is null when the request has no Accept-Language header; in that case
            // the CN resources are used.
            if (userLanguages == null || userLanguages.Length == 0)
            {
                return page.GetCnRes(key);
            }
            return ResourceHelper.GetResValueByLangKey(
                userLanguages[0], key);
        }
        public static object GetEnRes(this BasePage page, object key)
        {
            // The page is only the extension target; the EN resources are read whatever the
            // request says.
            return ResourceHelper.GetResValueByLangKey(
                ResType.EN, key);
        }
        public static object GetCnRes(this BasePage page, object key)
        {
            // Same as GetEnRes but always reads the CN resources; GetRes also falls back to it.
            return ResourceHelper.GetResValueByLangKey(
                ResType.CN, key);

        }
        #endregion
    }
}
