/*
 * Base user control that draws database access, the application path, the current user and message
 * display from its hosting page, which must derive from BasePage. Each member simply forwards to
 * that page, except KPMSUser, which a setter can override per control. It also answers the object
 * security contract with defaults: no permission required, object-level security and no extended
 * flags.
 */
using System;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Portal;
using Belbeto.Portal.ACL;
using Belbeto.SOA;
using Belbeto.Organization.Standard;
using Belbeto.Organization;

/********************************************************
 *                                                      *
 *                  控件基类                            *
 *                                                      *
 ********************************************************/
namespace Belbeto.Portal
{
    /// <summary>
    /// 控件类基类
    /// </summary>
    public class BaseControl : System.Web.UI.UserControl, IObjectSecurity
    {
        /// <summary>
        /// Optional per-control user. While it is null, KPMSUser reads the page's user on every
        /// call instead of caching it.
        /// </summary>
        private User kpmsUser;

        #region 页面属性
        /// <summary>
        /// 页面类
        /// </summary>
        protected BasePage BasePage
        {
            get
            {
                // The as-cast gives null on a page not derived from BasePage, so every member
                // below that goes through BasePage needs a BasePage host.
                return this.Page as BasePage;
            }
        }
        /// <summary>
        /// 搜索引擎的数据库连接
        /// </summary>
        protected Database PortalDB
        {
            get
            {
                return this.BasePage.PortalDB;
            }
        }
        protected string WebAppPath
        {
            get
            {
                return this.BasePage.WebAppPath;
            }
        }

        /// <summary>
        /// 协同办公用户
        /// </summary>
        public User KPMSUser
        {
            set
            {
                kpmsUser = value;
            }
            get
            {
                // An assigned user takes precedence. Setting null again restores the fallback to
                // the page's user.
                if (kpmsUser == null)
                    return this.BasePage.KPMSUser;
                else
                    return kpmsUser;
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// 显示一个无阻塞的提示框
        /// </summary>
        /// <param name="message"></param>
        public virtual void ShowJQueryAlert(string message)
        {
            this.BasePage.ShowJQueryMsg(false, message);
        }
        /// <summary>
        ///  显示一个警告框后关闭页面
        /// </summary>
        /// <param name="message"></param>
        public virtual void ShowMessageAndClose(string message)
        {
            this.BasePage.ShowMessageAndClose(message);
        }
        /// <summary>
        /// 显示一个警告框
        /// </summary>
        /// <param name="message"></param>
        public virtual void ShowAlertMessage(string message)
        {
            this.BasePage.ShowAlertMessage(message);
        }
        #endregion

        #region Implement IObjectSecurity

        public virtual bool RequirePermission
        {
            // Defaults to false. A subclass that returns true must also override CheckPermission
            // and ObjectId, because the base versions throw NotImplementedException.
            get { return false; }
        }

        public virtual object CheckPermission(IRule rule)
        {
            throw new NotImplementedException();
        }

        public virtual Guid ObjectId
        {
            get { throw new NotImplementedException(); }
        }

        public virtual ObjectSecurityType SecurityType
        {
            get { return ObjectSecurityType.Object; }
        }

        public virtual string[] ExtendedAccessFlag
        {
            // Null means the control declares no extended access flags.
            get { return null; }
        }

        #endregion
    }
}
