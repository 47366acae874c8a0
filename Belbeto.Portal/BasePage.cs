/*
 * Serves as the common base for portal pages, running permission checks, ajax dispatch and
 * client-script setup around the normal page lifecycle. During Init it resolves the current user's
 * access level for the page named by the "secid" request value, ending the response when access is
 * denied. It then answers an "asyfunc" callback by invoking a same-named method marked with
 * WebMethodAttribute, writing the result and ending the response. Otherwise it sets the title and
 * dictionary code from the PortalApp.AllPages entry for the page and defers style and script
 * registration to the header's Load. At PreRender, when permission applies, it walks the form's
 * control tree twice: once to disable or hide controls whose AccessLevel attribute exceeds the
 * user's level, and once to show or hide controls tagged with extended actions. A separate walk,
 * CheckPermission(Control, ...), applies workflow-stage rules written in control attributes and
 * parsed by CheckMatch.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Belbeto.Portal.BDM;
using Belbeto.Portal.UI.Controls;
using Belbeto.Portal.ACL;

using Belbeto.Organization.Standard;

namespace Belbeto.Portal
{
    // 页面基类,用于统一定义页面出现的前缀后缀,以及公共方法的实现。
    public class BasePage : System.Web.UI.Page, IObjectSecurity
    {
        /// <summary>
        /// ViewState key under which DictCode persists across postbacks.
        /// </summary>
        private const string STATE_PAGE_DICT_CODE = "page_dict_code";
        /// <summary>
        /// Request keys read by DIALOG_MODE and PARAM_HI_ID; both values are HTML-encoded before
        /// use.
        /// </summary>
        private const String STATE_DIALOG_MODE = "dialog_mode";
        private const String STATE_PARAM_HI_ID = "param_hi_id";//hi=hidden input

        #region 框架通用参数

        /// <summary>
        /// Backing field for PortalDB, filled on first access and reused for the rest of this page
        /// instance.
        /// </summary>
        private Database portalDB;

        public string DIALOG_MODE { get { return Server.HtmlEncode(Request[STATE_DIALOG_MODE]); } }
        public string PARAM_HI_ID { get { return Server.HtmlEncode(Request[STATE_PARAM_HI_ID]); } }

        /// <summary>
        /// 是否修改过数据
        /// </summary>
        public bool IsDirtyData { get; set; }

        /// <summary>
        /// 返回Portal的虚拟目录名称
        /// </summary>
        public string WebAppPath
        {
            // ApplicationPath is "/" for a site-root application, so it maps to an empty string
            // and WebAppPath + "/x" never yields "//x"; an application at "/portal" returns
            // "/portal".
            get { return this.Page.Request.ApplicationPath == "/" ? string.Empty : this.Page.Request.ApplicationPath; }
        }

        /// <summary>
        /// 门户地址
        /// </summary>
        public virtual string PortalAddress
        {
            get
            {
                if (Request.Url.AbsoluteUri.StartsWith("https"))
                {
                    return "https://" + Request.Url.Authority + WebAppPath;
                }
                else
                {
                    return "http://" + Request.Url.Authority + WebAppPath;
                }
            }
        }
  
        /// <summary>
        /// 获取浏览器接受的语言集合的第一个
        /// </summary>
        protected string CurrentLanguage
        {
            get
            {
                string[] userLanguages = Request.UserLanguages;
                // UserLanguages is null when the request has no Accept-Language header, so this
                // returns null; otherwise the first entry is returned as sent and may carry a
                // quality suffix.
                return (userLanguages == null) ? null : userLanguages[0];
            }
        }

        /// <summary>
        /// 门户数据库描述对象
        /// </summary>
        public Database PortalDB
        {
            get
            {
                if (portalDB == null)
                {
                    portalDB = AppConfig.PortalDataBase;
                }
                return portalDB;
            }
        }
        
        /// <summary>
        /// 获取用户对象
        /// </summary>
        public User KPMSUser
        {
            // Not cached: each read asks PortalAuthentication again, and many members here read it
            // several times per request.
            get { return PortalAuthentication.GetUserObject(Context); }
        }

        #region 关闭页面方法

        public void ShowJQueryMsg(bool isSuccess, string message)
        {
            // Exposes the outcome to client script as the global $actionResult; the "ActionResult"
            // key means only the first call in a request is emitted.
            string json = GetJSONResult(isSuccess, message);

            string content = string.Format("<script>var $actionResult={0};</script>", json);
            // addScriptTags is false because the content already wraps itself in a script element.
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "ActionResult", content, false);

        }

        protected string GetJSONResult(bool flag, string msg)
        {
            // A success flag maps to ActionResult.NO_ERROR and a failure to 1, so
            // GetJSONResult(false, "x") serializes ErrCode 1 with Msg "x".
            ActionResult result = new ActionResult { ErrCode = (flag ? ActionResult.NO_ERROR : 1), Msg = msg };

            return Newtonsoft.Json.JsonConvert.SerializeObject(result);
        }

        public void ShowAlertMessage(string message)
        {
            string content = "alert('{0}');";
            // Single quotes become double quotes so the message cannot end the JavaScript string
            // early, and CRLF pairs are removed because a raw line break inside a string literal
            // is a script syntax error.
            content = string.Format(content, message.Replace('\'', '"').Replace("\r\n", string.Empty));
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "quickAlert", content, true);
        }

        public void OpenerReloadAndClose()
        {
            // Reassigning the opener's href reloads the parent window; the try/catch keeps the
            // client function closeWindow() running even when the opener cannot be reached.
            string content = @"try{if(window.opener!=null){window.opener.location.href=window.opener.location.href; }}catch(e){}closeWindow();";
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "FormDetailClose()", content, true);
        }

        public void CloseWindow()
        {
            // Registered as a startup script so it runs after the form has rendered; it shares the
            // "closeMe" key with ShowMessageAndClose, so only the first of the two registered in a
            // request is emitted.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "closeMe", "closeWindow();", true);
        }

        public void OpenWorkflow(string formId, string procInstId)
        {
            string url = this.ResolveUrl("~/Sys/Workflow/TransferForm.aspx");
            // formId and procInstId are appended to the query string exactly as given.
            url += string.Format("?{0}={1}&{2}={3}", "formid", formId, "prcinstid", procInstId);
            ScriptManager.RegisterStartupScript(this, typeof(Page), "openWorkflow", string.Format("window.open('{0}');", url), true);
        }

        public void ShowMessageAndClose(string message)
        {
            string content = "alert('{0}');closeWindow();";
            // Quotes are replaced as in ShowAlertMessage, but line breaks are kept.
            content = string.Format(content, message.Replace('\'', '"'));
            ScriptManager.RegisterStartupScript(this, typeof(Page), "closeMe", content, true);

        }
        #endregion

        protected void ForceToChangePwd()
        {
            // Sends the user to the forced password-change page and stops further processing of
            // this request.
            Response.Redirect("~/Sys/Anonymouse/ForceToChangePwd.aspx");
            Response.End();
        } 
        #endregion

        #region 当前用户属性

        protected virtual bool NeedChangePwd
        {
            // The session value is stored as a bool and read back through its string form; a
            // missing entry counts as false.
            get { return Session["ChangePwd"] != null && Boolean.Parse(Session["ChangePwd"].ToString()); }
            set { Session["ChangePwd"] = value; }
        }
        #endregion

        #region 页面字典定义属性
        /// <summary>
        /// 当前页绑定的字典编码
        /// </summary>
        public virtual String DictCode
        {
            get
            {
                // Convert.ToString turns a missing entry into an empty string, so callers test for
                // emptiness rather than null.
                return Convert.ToString(ViewState[STATE_PAGE_DICT_CODE]);
            }
            // Only OnInit writes DictCode, using the page's registration in PortalApp.AllPages.
            private set
            {
                ViewState[STATE_PAGE_DICT_CODE] = value;
            }
        }

        /// <summary>
        /// Cached dictionary for DictCode, built on first use by Dict.
        /// </summary>
        private BDDict dict;
        /// <summary>
        /// 按照页面绑定的字典编码创建的字典对象
        /// <remarks>由具体页面指定字典类型</remarks>
        /// </summary>
        public BDDict Dict
        {
            get
            {
                // No dictionary is built while DictCode is empty, so Dict returns null then; if
                // the factory returns null, the lookup is repeated on the next read.
                if (dict == null && !String.IsNullOrEmpty(DictCode))
                {
                    dict = BDDictFactory.GetBDDictByCode(DictCode);
                }
                return dict;
            }
        }
        #endregion

         /// <summary>
        /// 当前页面允许的字段操作级别
        /// </summary>
        public virtual int CurrentFieldLevel { get; set; }

        /// <summary>
        /// Set only by CheckPermission(); when RequirePermission is false it keeps the enum's
        /// default and ControlView is not called.
        /// </summary>
        private AccessLevel currentAccess;
        public AccessLevel CurrentAccess
        {
            get { return currentAccess; }
            private set { currentAccess = value; }
        }

        #region Override Method
        protected override void OnInit(EventArgs e)
        {
            // Runs first so a denied user's response is ended before an ajax callback can be
            // dispatched.
            CheckPermission();

            // A callback request ends inside this call, so the title and header setup below runs
            // only for normal page requests.
            DoServerMethod();//处理ajax调用的后台处理方法
            // Returning false from the submit handler cancels the postback whenever the client
            // function validateForm() reports a failure.
            ClientScript.RegisterOnSubmitStatement(GetType(), "KPMSValidate", "if (!validateForm()) return false;");

            if (Header != null)
            {
                // An empty Title means the markup set none; the page's registered name is used,
                // looked up by ObjectId without regard to case, and the portal title is the
                // fallback.
                if (Title == String.Empty)
                {
                    List<PortalPage> pages = PortalApp.AllPages.FindAll(s => string.Compare(s.PageId, this.ObjectId.ToString(), true) == 0);
                    if (pages != null && pages.Count > 0)
                    {
                        Title = Convert.ToString(pages[0].PageName);
                    }
                    else
                    {
                        Title = AppConfig.Instance.PortalTitle;
                    }
                }
                // Deferred to the header's Load so the links and scripts are added once the header
                // control is ready.
                Header.Load += Header_Load;
            }

            // A negative expiry marks the response as already expired, so browsers refetch the
            // page instead of reusing a cached copy.
            Response.Expires = -1;
            base.OnInit(e);
            // ViewState is not yet restored during Init, so this lookup also runs again on every
            // postback.
            if (this.ObjectId != Guid.Empty && String.IsNullOrEmpty(DictCode))
            {
                var page = PortalApp.AllPages.FirstOrDefault(p => string.Compare(p.PageId, ObjectId.ToString(), true) == 0);
                if (page != null) DictCode = page.DictCode;
            }

        }

        /// <summary>
        /// 页面提交Token用于验证
        /// </summary>
        protected String RequestToken
        {
            get
            {
                // Kept in ViewState so the token travels with the page and returns on each
                // postback; reads as empty until InitPageToken runs.
                return Convert.ToString(ViewState["P_Token"]);
            }
            set
            {
                ViewState["P_Token"] = value;
            }
        }


        /// <summary>
        /// 初始化页面Token
        /// </summary>
        protected void InitPageToken()
        {
            // The "N" format gives 32 hex digits without hyphens. Calling this only on the first
            // load keeps the same token on every postback of that page, which PreventRePostBack
            // needs in order to notice a repeat.
            RequestToken = Guid.NewGuid().ToString("N");
        }


        /// <summary>
        /// 阻止重复提交
        /// <remarks>不需要释放关闭,缓存维护时间通过配置文件设定</remarks>
        /// </summary>
        protected void PreventRePostBack()
        {
            // The first postback with a token caches it; any later postback carrying the same
            // token before the entry expires throws.
            String state = RequestToken;
            if (Page.Cache.Get(state) != null)
            {
                throw new PageTokenInvalidException("处理错误，数据不能重复提交。");
            }

            //开始缓冲。
            int expires = 0;
            // PageTokenExpire is in minutes; a missing, unparsable or zero value falls back to 20,
            // while "5" gives an absolute expiry five minutes from now.
            Int32.TryParse(ConfigurationManager.AppSettings["PageTokenExpire"], out expires);
            expires = (expires == 0) ? 20 : expires;
            Page.Cache.Add(state, state, null, DateTime.Now.AddMinutes(expires), System.Web.Caching.Cache.NoSlidingExpiration,
                System.Web.Caching.CacheItemPriority.Normal, null);
        }
        protected override void OnPreRender(EventArgs e)
        {
            // Runs after base.OnPreRender so controls created or bound during load and event
            // handling, such as grid rows, are included in the walk.
            base.OnPreRender(e);

            if (RequirePermission)
            {
                //控制控件的权限
                this.ControlView(this.Form, CurrentAccess);

                //检查操作按钮权限
                if (this.ObjectId != Guid.Empty)
                {
                    // Extended actions are checked only when the page maps to a module; allActions
                    // lists every action defined for the module, and ruleActions those granted to
                    // the current user.
                    string module = PortalApp.GetModuleId(this.ObjectId);
                    if (!string.IsNullOrEmpty(module))
                    {
                        AccessController controller = new AccessController();

                        List<string> allActions = controller.GetAllAction(new Guid(module));
                        List<string> ruleActions = controller.GetRuleAction(new Guid(module), new Guid(KPMSUser.Id));
                        this.CheckExAction(this.Form, allActions, ruleActions);
                    }
                }
            }
        }

        /// <summary>
        /// Hooked to Header.Load in OnInit; subclasses change what is added by overriding
        /// RegisterStyle and RegisterScript.
        /// </summary>
        void Header_Load(object sender, EventArgs e)
        {
            RegisterStyle();
            RegisterScript();
        }

        /// <summary>
        /// Left empty so calling RenderControl on a server control outside the server form does not
        /// raise the base class's exception.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }

        #endregion
        #region 权限检查

        #region 属性
        private bool filedPermission = false;
        public virtual bool RequireFiledPermission
        {
            get { return this.filedPermission; }
            set { this.filedPermission = value; }
        }

        //是否是开放的权限模式
        private Boolean? persmission;
        public virtual Boolean RequirePermission
        {
            get
            {
                // The backing field is returned whenever it holds a value; otherwise the result is
                // derived below on every read.
                if (persmission.HasValue) return persmission.Value;

                // Pages without a secid and administrator users skip all access checks.
                if (ObjectId == Guid.Empty || KPMSUser.IsAdmin) return false;

                Boolean purview = false;
                List<PortalPage> pages = PortalApp.AllPages.FindAll(s => string.Compare(s.PageId, ObjectId.ToString(), true) == 0);
                if (pages != null && pages.Count > 0)
                {
                    // A registered page is exempt only when both its page and its actions are
                    // public; a page with IsPublic true and ActionIsPublic false still requires
                    // permission.
                    purview = pages[0].IsPublic && pages[0].ActionIsPublic;
                }
                else
                {
                    // A page missing from PortalApp.AllPages also skips the checks.
                    return false;
                }

                return !purview;
            }
        }

        /// <summary>
        /// Attribute names read from control markup: AccessLevel holds the minimum level as a
        /// number, AccessGrant selects disabling or hiding, and ExAction names an extended action.
        /// </summary>
        public const string AccessLevelFlag = "AccessLevel";
        public const string AccessGrantTypeFlag = "AccessGrant";
        public const string ExActionFlag = "ExAction";

        /// <summary>
        /// 数据环境标识ID
        /// </summary>
        public const string SecurityObjectIdRequestFlag = "secid";
        public virtual Guid ObjectId
        {
            get
            {
                if (String.IsNullOrEmpty(Request[SecurityObjectIdRequestFlag])) return Guid.Empty;
                // A secid value that is not a valid GUID makes the Guid constructor throw a
                // FormatException.
                return new Guid(Request[SecurityObjectIdRequestFlag]);
            }
        }

        protected virtual void CheckPermission()
        {

            if (RequirePermission)
            {
                SecurityRule sRule = new SecurityRule();
                // This starting level is replaced by the value CheckPermission(IRule) returns.
                sRule.Access = AccessLevel.CreatorEdit;
                IOperator op = new SecurityOperator();
                op.OperatorName = KPMSUser.Name;
                // The user's Id string must parse as a GUID.
                op.OperatorId = new Guid(KPMSUser.Id);
                sRule.Operator = op;
                CurrentAccess = (AccessLevel)CheckPermission(sRule);
                // A denied user receives only the message text, and the request ends before the
                // rest of the lifecycle runs.
                if (CurrentAccess == AccessLevel.Denied)
                {
                    Response.Write("您没有权限访问此页面。");
                    Response.End();
                }
            }
        }

        /// <summary>
        /// 权限检查中需要调用的内部方法
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public virtual Object CheckPermission(IRule rule)
        {
            AccessController controller = new AccessController();
            // Only the page's ObjectId and the operator's id are used here; the rule's Access
            // value does not enter the lookup.
            return controller.GetActionAccessLevel(ObjectId, rule.Operator.OperatorId);
        }

        public virtual ObjectSecurityType SecurityType
        {
            get { return ObjectSecurityType.表单权限; }
        }

        /// <summary>
        /// 返回当前权限相关的所有扩展操作标识
        /// </summary>
        public virtual string[] ExtendedAccessFlag
        {
            get { return null; }
        }

        /// <summary>
        /// 构造当前用户的数据行过滤条件
        /// </summary>
        protected virtual string BuildRowFilter()
        {
            // The filter is built from the user's UserId property, while the permission checks use
            // Id.
            return FilterController.BuildRowFilter(new Guid(KPMSUser.UserId), ObjectId);
        }

        /// <summary>
        /// 控制控件权限
        /// </summary>
        /// <param name="container">需要检查的控件的容器</param>
        /// <param name="access">当前用户的权限</param>
        public virtual void ControlView(Control container, AccessLevel access)
        {
            // 循环子控件集
            foreach (Control ctr in container.Controls)
            {
                // The walk recurses into children and changes only controls that carry an
                // AccessLevel attribute.
                Type tp = ctr.GetType();

                if (tp == typeof(UpdatePanel))
                {
                    UpdatePanel panel = ctr as UpdatePanel;
                    // An UpdatePanel's controls sit in its ContentTemplateContainer, so the walk
                    // continues there instead of in the panel's own collection.
                    this.ControlView(panel.ContentTemplateContainer, access);
                    continue;
                }

                // The branch follows the namespace of the direct base type, so a class deriving
                // directly from TextBox falls under System.Web.UI.WebControls whatever namespace
                // it is declared in.
                string ns = tp.BaseType.Namespace;

                // Defaults used when a control gives only an AccessLevel attribute: the grant type
                // stays ReadOnly, so the control is disabled rather than hidden.
                int level = (int)AccessLevel.CreatorEdit;
                AccessGrantType type = AccessGrantType.ReadOnly;
                WebControl controlWeb = ctr as WebControl;
                HtmlControl controlHtml = ctr as HtmlControl;

                switch (ns)
                {
                    case "System.Web.UI.HtmlControls":
                        if (ctr.GetType().Name == "HtmlTable" || ctr.GetType().Name == "XHtmlTable")
                        {
                            // Tables, rows, cells and div elements are descended into before their
                            // own attributes are checked, so nested controls are handled even when
                            // the container has no attribute.
                            foreach (HtmlTableRow row in ((HtmlTable)ctr).Rows)
                            {
                                this.ControlView(row, access);
                            }
                        }
                        else if (ctr.GetType().Name == "HtmlTableCell")
                        {
                            HtmlTableCell cell = ctr as HtmlTableCell;
                            this.ControlView(cell, access);
                        }
                        if (ctr.GetType().Name == "HtmlTableRow")
                        {
                            foreach (HtmlTableCell cell in ((HtmlTableRow)ctr).Cells)
                            {
                                this.ControlView(cell, access);
                            }
                        }

                        if (String.Compare(controlHtml.TagName, "div", true) == 0)
                        {
                            this.ControlView(ctr, access);
                        }

                        // Without an AccessLevel attribute the control itself is left unchanged;
                        // its children were already visited above.
                        if (controlHtml.Attributes[AccessLevelFlag] == null) continue;
                        level = Convert.ToInt16(controlHtml.Attributes[AccessLevelFlag]);
                        if (controlHtml.Attributes[AccessGrantTypeFlag] != null)
                        {
                            type = (AccessGrantType)Convert.ToInt16(controlHtml.Attributes[AccessGrantTypeFlag]);
                        }
                        break;
                    case "System.Web.UI.WebControls":
                    case "Belbeto.Portal.UI.Controls":
                        {
                            if (controlWeb is GridView)
                            {
                                GridView gv = controlWeb as GridView;

                                #region 处理展示栏位授权

                                //授权。
                                FilterController.BuildFieldAcl(new Guid(KPMSUser.Id), ObjectId, gv);

                                foreach (GridViewRow row in gv.Rows)
                                {
                                    foreach (Control rowCell in row.Controls)
                                    {
                                        this.ControlView(rowCell, access);
                                    }
                                }
                                #endregion
                            }
                            else if (controlWeb is DataList)
                            {
                                foreach (DataListItem item in (controlWeb as DataList).Items)
                                {
                                    this.ControlView(item, access);
                                }
                            }

                            // A control whose base type lives in one of these namespaces but which
                            // is not a WebControl is treated as a plain container.
                            if (controlWeb == null)
                            {
                                this.ControlView(ctr, access);
                                continue;
                            }

                            if (controlWeb.Attributes[AccessLevelFlag] == null) continue;

                            level = Convert.ToInt16(controlWeb.Attributes[AccessLevelFlag]);
                            if (controlWeb.Attributes[AccessGrantTypeFlag] != null)
                            {
                                type = (AccessGrantType)Convert.ToInt16(controlWeb.Attributes[AccessGrantTypeFlag]);
                            }
                            break;
                        }
                    case "System.Web.UI":
                        {
                            // Controls whose base type sits directly in System.Web.UI are only
                            // descended into and never restricted themselves.
                            this.ControlView(ctr, access);

                            break;
                        }
                    default:
                        break;
                }

                // Values are compared as numbers: with the user's access at (AccessLevel)1 and
                // AccessLevel="2", 1 < 2 restricts the control; an AccessGrant of ReadOnly
                // disables it, and any other grant type hides it.
                if (access < (AccessLevel)level && (controlWeb != null || controlHtml != null))
                {
                    if (type == AccessGrantType.ReadOnly)
                    {
                        if (controlHtml != null)
                        {
                            controlHtml.Disabled = true;
                        }
                        else
                        {
                            controlWeb.Enabled = false;
                        }
                    }
                    else
                    {
                        ctr.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 控制控件权限
        /// </summary>
        /// <param name="container">需要检查的控件的容器</param>
        public virtual void CheckExAction(Control container, List<string> allActions, List<string> ruleActions)
        {
            // A module with no defined actions leaves every control unchanged.
            if (allActions.Count == 0) return;

            // 循环子控件集
            foreach (Control ctr in container.Controls)
            {
                Type tp = ctr.GetType();

                if (tp == typeof(UpdatePanel))
                {
                    UpdatePanel panel = ctr as UpdatePanel;
                    this.CheckExAction(panel.ContentTemplateContainer, allActions, ruleActions);
                    continue;
                }

                // Walks the same way as ControlView but reads the ExAction attribute instead of
                // AccessLevel.
                string ns = tp.BaseType.Namespace;

                WebControl controlWeb = ctr as WebControl;
                HtmlControl controlHtml = ctr as HtmlControl;
                string action = string.Empty;
                switch (ns)
                {
                    case "System.Web.UI.HtmlControls":
                        if (ctr.GetType().Name == "HtmlTable" || ctr.GetType().Name == "XHtmlTable")
                        {
                            foreach (HtmlTableRow row in ((HtmlTable)ctr).Rows)
                            {
                                this.CheckExAction(row, allActions, ruleActions);
                            }
                        }
                        else if (ctr.GetType().Name == "HtmlTableCell")
                        {
                            HtmlTableCell cell = ctr as HtmlTableCell;
                            this.CheckExAction(cell, allActions, ruleActions);
                        }
                        if (ctr.GetType().Name == "HtmlTableRow")
                        {
                            foreach (HtmlTableCell cell in ((HtmlTableRow)ctr).Cells)
                            {
                                this.CheckExAction(cell, allActions, ruleActions);
                            }
                        }

                        if (String.Compare(controlHtml.TagName, "div", true) == 0)
                        {
                            this.CheckExAction(ctr, allActions, ruleActions);
                        }

                        if (controlHtml.Attributes[ExActionFlag] == null) continue;
                        action = Convert.ToString(controlHtml.Attributes[ExActionFlag]);
                        break;
                    case "System.Web.UI.WebControls":
                    case "Belbeto.Portal.UI.Controls":
                        {
                            if (controlWeb is GridView)
                            {
                                foreach (GridViewRow row in (controlWeb as GridView).Rows)
                                {
                                    foreach (Control rowCell in row.Controls)
                                    {
                                        this.CheckExAction(rowCell, allActions, ruleActions);
                                    }
                                }
                            }
                            else if (controlWeb is DataList)
                            {
                                foreach (DataListItem item in (controlWeb as DataList).Items)
                                {
                                    this.CheckExAction(item, allActions, ruleActions);
                                }
                            }

                            if (controlWeb != null)
                            {
                                if (controlWeb.Attributes[ExActionFlag] == null) continue;
                                action = Convert.ToString(controlWeb.Attributes[ExActionFlag]);
                                break;
                            }
                            else
                            {
                                this.CheckExAction(ctr, allActions, ruleActions);
                                continue;
                            }
                        }
                    case "System.Web.UI":
                        {
                            this.CheckExAction(ctr, allActions, ruleActions);
                            break;
                        }
                    default:
                        break;
                }

                // Only actions defined for the module are enforced. Because this pass runs after
                // ControlView, setting Visible to true here overrides a hide applied there to the
                // same control.
                if (!string.IsNullOrEmpty(action) && allActions.Contains(action))
                {
                    if (ruleActions.Contains(action))
                    {
                        ctr.Visible = true;
                    }
                    else
                    {
                        ctr.Visible = false;
                    }
                }
            }
        }

        #endregion

        #endregion
        #region 页面可用性检查

        /// <summary>
        /// 检查页面控件的可显示以及可编辑属性
        /// </summary>
        /// <param name="control">页面控件</param>
        /// <param name="activityName">当前节点名称</param>
        /// <param name="accessLevel">动作类型</param>
        public virtual void CheckPermission(Control control, string activityName, int accessLevel, string activityId = null)
        {
            // These four values are declared outside the loop and reset only for HTML or Web
            // controls.
            string enableAttrValue = null;
            string disableAttrValue = null;
            string enableDisplayValue = null;
            string disableDisplayValue = null;
            WebControl webControl;
            HtmlControl htmlContorl;
            foreach (Control ctrl in control.Controls)
            {
                webControl = null;
                htmlContorl = null;

                //offCheck表示不检察的情况
                bool offEnable = true;
                // offEnable starts true (enabled) and offNoEnableDisplay starts false (not
                // hidden), so a control with no rule attributes keeps its state.
                bool offNoEnableDisplay = false;

                Type tp = ctrl.GetType();

                if (tp == typeof(UpdatePanel))
                {
                    UpdatePanel panel = ctrl as UpdatePanel;
                    // Carries the same stage arguments into the panel's template container.
                    this.CheckPermission(panel.ContentTemplateContainer, activityName, accessLevel, activityId);

                    continue;
                }

                string ns = tp.BaseType.Namespace;

                string controlName = tp.Name;
                // Hidden fields are never disabled or hidden, so their values still post back.
                if (controlName == "HtmlInputHidden" || controlName == "HiddenField")
                {
                    continue;
                }

                //判断htmlControl与webcontrool的区别
                if (ctrl is HtmlControl)
                {
                    //找它的子控件
                    if (ctrl.GetType().Name == "HtmlTable" || ctrl.GetType().Name == "XHtmlTable" || ctrl.GetType().Name == "HtmlTableCell" || ctrl.GetType().Name == "HtmlTableRow" || ctrl.GetType().Name == "HtmlGenericControl")
                    {
                        // Container-type HTML controls are descended into first, then their own
                        // attributes are evaluated below.
                        this.CheckPermission(ctrl, activityName, accessLevel, activityId);
                    }

                    htmlContorl = ctrl as HtmlControl;
                    //获取activeStatus  NoActiveStatus  DisplayStatus  NoDisplayStatus的值
                    enableAttrValue = htmlContorl.Attributes["ActiveStatus"];
                    disableAttrValue = htmlContorl.Attributes["NoActiveStatus"];
                    enableDisplayValue = htmlContorl.Attributes["DisplayStatus"];
                    disableDisplayValue = htmlContorl.Attributes["NoDisplayStatus"];

                }
                else if (ctrl is WebControl)
                {
                    webControl = ctrl as WebControl;

                    //获取activeStatus  NoActiveStatus  DisplayStatus  NoDisplayStatus的值
                    enableAttrValue = webControl.Attributes["ActiveStatus"];
                    disableAttrValue = webControl.Attributes["NoActiveStatus"];
                    enableDisplayValue = webControl.Attributes["DisplayStatus"];
                    disableDisplayValue = webControl.Attributes["NoDisplayStatus"];


                    if (webControl is GridView)
                    {
                        GridView grid = webControl as GridView;
                        string permissionObj = grid.Attributes["PermissionStatus"];

                        // Grids take part only when PermissionStatus is "true", compared without
                        // regard to case.
                        if (permissionObj != null && string.Compare(permissionObj, bool.TrueString, true) == 0)
                        {
                            LightPowerGridView powerGrid = grid as LightPowerGridView;
                            if (powerGrid != null)
                            {
                                // The stage arguments are saved on the grid so the static handler
                                // can apply the same rules when the grid raises CheckPermission.
                                powerGrid.Attributes.Add("ActivityName", activityName);
                                powerGrid.Attributes.Add("ActivityId", activityId);
                                powerGrid.Attributes.Add(BasePage.AccessLevelFlag, accessLevel.ToString());
                                powerGrid.CheckPermission += new EventHandler(powerGrid_CheckPermission);
                            }

                            //另外检查栏目显示权限
                            foreach (DataControlField column in grid.Columns)
                            {
                                if (column is IDisplayStatus)
                                {
                                    string status = (column as IDisplayStatus).DisplayStatus;
                                    if (!string.IsNullOrEmpty(status))
                                    {
                                        // Columns exposing IDisplayStatus are shown only when
                                        // their expression matches the current stage and action
                                        // type.
                                        column.Visible = CheckMatch(status, activityName, accessLevel, activityId);
                                    }
                                }
                            }
                            //子控件

                            foreach (GridViewRow rowObj in grid.Rows)
                            {
                                foreach (Control rowCell in rowObj.Controls)
                                {
                                    this.CheckPermission(rowCell, activityName, accessLevel, activityId);
                                }
                            }
                        }

                    }
                }
                else if (ctrl is UserControl)
                {
                    this.CheckPermission(ctrl, activityName, accessLevel, activityId);
                }

                //检查启用属性
                if (enableAttrValue != null)
                {
                    // ActiveStatus enables the control when it matches; NoActiveStatus is
                    // evaluated afterward and wins when both are present.
                    offEnable = CheckMatch(enableAttrValue, activityName, accessLevel, activityId);
                }
                if (disableAttrValue != null)
                {
                    offEnable = !CheckMatch(disableAttrValue, activityName, accessLevel, activityId);
                }

                if (webControl != null)
                {
                    //处理大于等于0的情况
                    if (enableAttrValue != null || disableAttrValue != null) webControl.Enabled = offEnable;

                    //处理输入类控件的样式
                    if (controlName == "TextBox" || controlName == "DropDownList" || controlName == "ListBox" || controlName == "LightTextBox" || controlName == "LightDropDownList")
                    {
                        // Input-type controls also get a white background while disabled, which is
                        // removed again when they are enabled.
                        if (offEnable)
                        {
                            SetControlStyle(webControl.Style, true);
                        } else
                        {
                            SetControlStyle(webControl.Style, false);
                        }
                    }
                }
                else if (htmlContorl != null)
                {
                    //处理大于等于0的情况
                    if (enableAttrValue != null || disableAttrValue != null) htmlContorl.Disabled = !offEnable;

                    //处理输入类控件的样式
                    if (controlName == "HtmlInputText" || controlName == "HtmlTextArea" || controlName == "XHtmlInputText"
                        || controlName == "XHtmlSelect")
                    {
                        if (offEnable)
                        {
                            SetControlStyle(htmlContorl.Style, true);
                        } else
                        {
                            SetControlStyle(htmlContorl.Style, false);
                        }
                    }
                }

                //检查可见属性
                if (disableDisplayValue != null)
                {
                    // NoDisplayStatus hides the control when it matches; DisplayStatus is
                    // evaluated afterward, wins when both are present, and hides the control when
                    // it does not match.
                    offNoEnableDisplay = CheckMatch(disableDisplayValue, activityName, accessLevel, activityId);
                }
                if (enableDisplayValue != null)
                {
                    offNoEnableDisplay = !CheckMatch(enableDisplayValue, activityName, accessLevel, activityId);
                }

                if (webControl != null)
                {
                    //处理等于0、1的情况,不能编辑的情况下也不能看到
                    if (offNoEnableDisplay) webControl.Visible = false;
                }
                if (htmlContorl != null)
                {
                    //处理等于0、1的情况,不能编辑的情况下也不能看到
                    if (offNoEnableDisplay) htmlContorl.Visible = false;
                }
            }
        }

        private static void powerGrid_CheckPermission(object sender, EventArgs e)
        {
            LightPowerGridView powerGrid = sender as LightPowerGridView;
            string activityName = powerGrid.Attributes["ActivityName"];
            string activityId = powerGrid.Attributes["ActivityId"];
            // Reads back the values CheckPermission stored on the grid, so the handler needs no
            // reference to the page state that existed when it was attached.
            int actionType = Convert.ToInt32(powerGrid.Attributes[BasePage.AccessLevelFlag]);

            //另外检查栏目显示权限
            foreach (DataControlField column in powerGrid.Columns)
            {
                if (column is IDisplayStatus)
                {
                    string status = (column as IDisplayStatus).DisplayStatus;
                    if (!string.IsNullOrEmpty(status))
                    {
                        column.Visible = CheckMatch(status, activityName, actionType, activityId);
                    }
                }
            }
            //调用后处理
            BasePage page = powerGrid.Page as BasePage;
            //子控件
            foreach (GridViewRow rowObj in powerGrid.Rows)
            {
                foreach (Control rowCell in rowObj.Controls)
                {
                    // The page is taken from the grid itself, so the handler must run while the
                    // grid sits on a BasePage.
                    page.CheckPermission(rowCell, activityName, actionType, activityId);
                }
            }
        }

        public static bool CheckMatch(string express, string activityName, int actionType, string activityId = null)
        {
            // A null or empty expression never matches, so the callers then disable or hide
            // according to which attribute it came from.
            if (string.IsNullOrEmpty(express)) return false;

            // The expression is a series of groups like "(1,2.Approve)": digits 0-4, commas or
            // "*", then any single character, then the activity name up to the closing
            // parenthesis.
            Regex regex = new Regex(@"\((?<digit>[0-4,\*]+).(?<activity>[^)]+)\)");
            foreach (Match m in regex.Matches(express))
            {
                // Activities are compared case-sensitively against the stage name, the stage id or
                // a literal "*". With "(1,2.Approve)(*.Draft)", activity "Approve" and action type
                // 2, the first group matches because "1,2" contains "2".
                if (m.Groups["activity"].Value.Equals(activityName) || m.Groups["activity"].Value.Equals(activityId) || m.Groups["activity"].Value.Equals("*"))
                {
                    // The digit test is a substring search, so any occurrence of the action type's
                    // digits inside the group counts, and a group of exactly "*" accepts every
                    // action type.
                    if (m.Groups["digit"].Value.IndexOf(actionType.ToString()) >= 0 || m.Groups["digit"].Value.Equals("*"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected void SetControlStyle(CssStyleCollection style, bool enable)
        {
            if (!enable)
            {
                // Only the inline background is touched, so other inline styles on the control
                // stay as they are.
                style.Add("background", "#ffffff");
            }
            else
            {
                style.Remove("background");
            }
        }

        #endregion

        #region 页面JS CSS脚本处理
        /// <summary>
        /// 子类重写加入动态样式获取状态集合
        /// </summary>
        protected virtual void RegisterStyle()
        { 
            
            // HtmlLink resolves the "~" in href against the application root when rendering;
            // overrides should call the base to keep the global styles.
            HtmlLink css = new HtmlLink();
            css.Attributes.Add("type", "text/css");
            css.Attributes.Add("rel", "stylesheet");
            css.Attributes.Add("href", "~/Themes/Styles/global.css");
            Header.Controls.Add(css);

            HtmlLink jquirecss = new HtmlLink();
            jquirecss.Attributes.Add("type", "text/css");
            jquirecss.Attributes.Add("rel", "stylesheet");
            jquirecss.Attributes.Add("href", "~/Themes/Styles/jquery-ui-1.10.4.custom.css");
            Header.Controls.Add(jquirecss);
        }

        /// <summary>
        /// 页面脚本注入
        /// </summary>
        protected virtual void RegisterScript()
        {
            // Publishes the portal URL, application path, current user and browser language to
            // client script as the global $appCtx; user fields become empty strings when no user
            // object exists.
            string JSONContext = Newtonsoft.Json.JsonConvert.SerializeObject(new JSONAppContext()
            {
                portalUrl = PortalAddress,
                appPath = WebAppPath,
                userId = KPMSUser == null ? string.Empty : KPMSUser.Id,
                userName = KPMSUser == null ? string.Empty : KPMSUser.Name,
                currentLan = this.CurrentLanguage,
            });
            ClientScript.RegisterClientScriptBlock(typeof(Page), "JSONAppCtx", "<script>var $appCtx=" + JSONContext + ";</script>");

            // Includes are emitted in registration order, so jQuery precedes the scripts that
            // depend on it.
            ClientScript.RegisterClientScriptInclude("jquery", this.ResolveUrl(@"~/UI/Script/jquery-1.7.2.min.js"));
            ClientScript.RegisterClientScriptInclude("resource", this.ResolveUrl(@"~/UI/Script/portal.resource.js"));
            ClientScript.RegisterClientScriptInclude("json", this.ResolveUrl(@"~/UI/Script/json.js"));
            ClientScript.RegisterClientScriptInclude("jquerycus", this.ResolveUrl(@"~/UI/Script/jquery-ui-1.10.4.custom.min.js"));
            ClientScript.RegisterClientScriptInclude("WdatePicker", this.ResolveUrl(@"~/Themes/My97DatePicker/WdatePicker.js"));
            ClientScript.RegisterClientScriptInclude("global", this.ResolveUrl(@"~/UI/Script/global.js"));
            ClientScript.RegisterClientScriptInclude("selector", this.ResolveUrl(@"~/UI/Script/portal.objselector.js"));
            ClientScript.RegisterClientScriptInclude("validator", this.ResolveUrl(@"~/UI/Script/form.validator.js"));
        }
        #endregion

        #region 客户端--服务器调用
        protected const string CallbackMehtodFlag = "asyfunc";

        /// <summary>
        /// 服务器调用的方法
        /// </summary>
        protected string CallbackMethodName
        {
            // Read from any part of the request, not only the query string; a non-empty value
            // turns the request into a server-method call.
            get { return Request[CallbackMehtodFlag]; }
        }

        /// <summary>
        /// 执行客户端调用请求
        /// </summary>
        /// <remarks>调用结束后结束请求</remarks>
        protected virtual void DoServerMethod()
        {
            if (string.IsNullOrEmpty(CallbackMethodName)) return;

            object[] cparams = null;
            if (Request.Form.Count > 0)
            {
                // The first form field is skipped and the rest become positional arguments: fields
                // a=1, b=2, c=3 pass ("2", "3"). With no form fields, the arguments stay null and
                // a parameterless method is invoked.
                cparams = new object[Request.Form.Count - 1];
                for (int i = 1; i < Request.Form.Count; i++)
                {
                    cparams[i - 1] = Request.Form[i];
                }
            }

            object result = InvokeMethod(cparams);
            // The return value is written as plain text, null as an empty string, and the request
            // ends before the page renders.
            Response.Write(Convert.ToString(result));
            Response.End();
        }

        protected virtual object InvokeMethod(object[] ajaxParams)
        {
            // 只调用标记为 WebMethod 的方法
            MemberInfo[] methods = this.GetType().GetMember(CallbackMethodName, MemberTypes.Method,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Every overload with this name must carry WebMethodAttribute; if none exists or any
            // overload lacks it, the response becomes 403 and ends before invocation. The name
            // match is case-sensitive.
            if (methods.Length == 0 || !methods.All(m => m.IsDefined(typeof(System.Web.Services.WebMethodAttribute), true)))
            {
                Response.StatusCode = 403;
                Response.End();
            }
            // Arguments are all strings from the form, so the target's parameters must accept them
            // as given; a count that fits no overload throws MissingMethodException.
            return this.GetType().InvokeMember(CallbackMethodName,
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                this,
                ajaxParams);
        }
        #endregion
        #region 页面常用方法
        /// <summary>
        /// Empty hooks that derived pages override for loading, resetting and deleting their data.
        /// </summary>
        public virtual void LoadData() { }
        public virtual void ResetData() { }
        public virtual void DeleteData() { }
        #endregion
        #region 字段权限相关

        /// <summary>
        /// 返回需要进行权限检查的字段集
        /// </summary>
        public virtual List<LightBoundField> AclFields
        {
            // Defaults to null; derived pages return the fields and header texts that need
            // field-level permission checks.
            get { return null; }
        }
        /// <summary>
        /// 返回操作汇总后的表头
        /// </summary>
        public virtual List<String> AclHeaderTexts
        {
            get { return null; }
        }

        #endregion

        #region 隐藏操作按钮
        /// <summary>
        /// 定制打开页面时需要隐藏的操作按钮
        /// </summary>
        public virtual string[] HideButtons { get; set; }


        #endregion
    }

    /// <summary>
    /// Raised by PreventRePostBack when a page token is submitted a second time before its cache
    /// entry expires.
    /// </summary>
    public class PageTokenInvalidException : Exception
    {
        public PageTokenInvalidException(string message, Exception innerException) : base(message, innerException) { }
        public PageTokenInvalidException(string message) : base(message) { }
    }

}
