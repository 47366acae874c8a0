/*
 * Resolves the signed-in user of a request once and keeps the result in that request's Items for
 * later calls.
 */
using System;
using System.Web;
using Belbeto.Organization.Standard;

namespace Belbeto.Portal
{
    /// <summary>
    /// 门户身份认证：按表单认证（Forms Authentication）的登录名取当前用户
    /// </summary>
    public static class PortalAuthentication
    {
        /// <summary>
        /// 当前请求中缓存用户对象的键
        /// </summary>
        private const string USER_ITEM_KEY = "Belbeto.Portal.PortalAuthentication.User";

        /// <summary>
        /// 取当前登录用户。表单认证票据的名称为登录名（LOGINID），用户由 UserFactory 按登录名创建；
        /// 同一请求内只查询一次。未登录或用户不存在时返回 null。
        /// </summary>
        /// <param name="context">当前请求上下文</param>
        /// <returns>登录用户</returns>
        public static User GetUserObject(HttpContext context)
        {
            // Anonymous requests or a blank identity name return null before any lookup.
            if (context == null || context.User == null || context.User.Identity == null
                || !context.User.Identity.IsAuthenticated || String.IsNullOrEmpty(context.User.Identity.Name))
            {
                return null;
            }

            User user = context.Items[USER_ITEM_KEY] as User;
            if (user == null)
            {
                user = new UserFactory().CreateUserById<string>(context.User.Identity.Name);
                // Only a found user is cached, so a login name with no user is looked up again on
                // every call in the same request.
                if (user != null)
                {
                    context.Items[USER_ITEM_KEY] = user;
                }
            }
            return user;
        }
    }
}
