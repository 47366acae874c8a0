/*
 * Keeps per-browser settings in cookies named after CustomerFlag members, each set to expire two
 * years after it is written.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace Belbeto.Portal
{
    public class UserProfiles
    {
        /// <summary>
        /// Member names are the cookie names, so renaming a member means cookies already stored
        /// under the old name are no longer read.
        /// </summary>
        public enum CustomerFlag
        {
            PageSize,
            ZSPortal_LoginId,
        }

        #region Page

        public static void SetPageSize(HttpContext context, int size)
        {
            var cookie = new HttpCookie(CustomerFlag.PageSize.ToString(), size.ToString());
            cookie.Expires = System.DateTime.Now.AddYears(2);
            context.Response.Cookies.Add(cookie);
        }

        public static int GetPageSize(HttpContext context)
        {
            // 10 is used only when the cookie is absent; a present but non-numeric value makes
            // TryParse set pageSize to 0.
            var pageSize = 10;
            var cookie = context.Request.Cookies.Get(CustomerFlag.PageSize.ToString());

            if (cookie != null)
            {
                int.TryParse(cookie.Value, out  pageSize);
            }
            return pageSize;
        }

        #endregion

        /// <summary>
        /// 设置
        /// </summary>
        public static void SetCustomerInfo(HttpContext context, CustomerFlag flag, object data)
        {
            // The cookie value is data.ToString(), so a null data throws NullReferenceException.
            var cookie = new HttpCookie(flag.ToString(), data.ToString());
            cookie.Expires = System.DateTime.Now.AddYears(2);
            context.Response.Cookies.Add(cookie);
        }

        public static object GetCustomerInfo(HttpContext context, CustomerFlag flag)
        {
            object data = null;
            var cookie = context.Request.Cookies.Get(flag.ToString());
            if (cookie != null)
            {
                // Returns the raw cookie string, or null when the browser sent no such cookie.
                data = cookie.Value;
            }
            return data;
        }
    }
}
