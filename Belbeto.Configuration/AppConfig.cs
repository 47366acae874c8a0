/*
 * Holds the portal's application-wide settings as one lazily loaded singleton, and gives static
 * access to the portal, workflow and logging databases and their SQL dialects. Instance builds the
 * object once. It reads the XML stored in PORTALCONFIG under the fixed Id through
 * BaseConfig.BuildInstance, and falls back to a freshly constructed object with default field
 * values when nothing is stored. The instance properties are plain settings that carry
 * ComponentModel attributes to label, group or hide them. A few derived properties parse the
 * stored strings into enums. Reset drops the singleton so the next Instance read reloads from the
 * database.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.ComponentModel;
using Belbeto.Framework;
using System.Data;

using System.IO;
using System.Data.SqlClient;
using Belbeto.XPDL.Common;
using Belbeto.SqlDialect;
using System.Xml.Serialization;
using Belbeto.Configuration;

[Serializable()]
public class AppConfig : BaseConfig
{
    /// <summary>
    /// Name of the connection-string entry for the workflow database; both WorkflowDataBase and
    /// WfDBDialect resolve through it, so the two always point at the same connection.
    /// </summary>
    public const string WorkFlowDBConnection = "WorkflowTrackingData";
    /// <summary>
    /// Lock object for the double-checked creation in Instance.
    /// </summary>
    private static readonly object SyncRoot = new object();
    private static AppConfig instance;

    /// <summary>
    /// Database names parsed lazily from the connection strings; null marks "not yet computed", so
    /// an empty catalog is cached as an empty string and not parsed again.
    /// </summary>
    private static string workflowDBInitialCatalog = null;
    private static string portalDBInitialCatalog = null;

    /// <summary>
    /// Private, so outside code obtains the settings through Instance rather than building unloaded
    /// copies.
    /// </summary>
    private AppConfig()
    {
        
    }

    /// <summary>
    /// 门户数据库操作
    /// </summary>
    public static Database PortalDataBase
    {
        get
        {
            // Calls the factory with no name on every access, so it uses the default database
            // configured for Enterprise Library; nothing is cached here.
            return DatabaseFactory.CreateDatabase();
        }
    }

    /// <summary>
    /// 工作流数据库操作
    /// </summary>
    public static Database WorkflowDataBase
    {
        get
        {
           // Resolves the named workflow connection again on each access.
           return DatabaseFactory.CreateDatabase(WorkFlowDBConnection);
        }
    }

    /// <summary>
    /// 门户数据库方言
    /// </summary>
    public static SqlDialectBase PortalDBDialect
    {
        get
        {
            return SqlDialectFactory.DBDialectInstance;
        }
    }

    /// <summary>
    /// 工作流数据库方言
    /// </summary>
    public static SqlDialectBase WfDBDialect
    {
        get
        {
            // Created per call from the same connection name as WorkflowDataBase, whereas the
            // portal dialect comes from the factory's shared DBDialectInstance.
            return SqlDialectFactory.CreateDatabase(WorkFlowDBConnection);
        }
    }

    /// <summary>
    /// 日志操作
    /// </summary>
    public static Database LoggingDataBase
    {
        get
        {
            // Logging goes to the separately configured KPMSLog connection.
            return DatabaseFactory.CreateDatabase("KPMSLog");
        }
    }

    /// <summary>
    /// 工作流库的数据库名称
    /// </summary>
    public static string WorkflowDBInitialCatalog
    {
        get
        {
            // The first access parses the workflow connection string with
            // SqlConnectionStringBuilder and keeps only its Initial Catalog; for example, "Data
            // Source=s;Initial Catalog=WfDb" yields WfDb. A string with keywords SqlClient does
            // not accept makes the builder throw. No lock is taken, so concurrent first reads may
            // each parse and store the same value.
            if (workflowDBInitialCatalog == null)
            {
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder(WorkflowDataBase.ConnectionString);
                workflowDBInitialCatalog = cs.InitialCatalog;
            }
            return workflowDBInitialCatalog;
        }
    }

    /// <summary>
    /// 门户主库的数据库名称
    /// </summary>
    public static string PortalDBInitialCatalog
    {
        get
        {
            // Same lazy parse as WorkflowDBInitialCatalog, applied to the default portal
            // connection.
            if (portalDBInitialCatalog == null)
            {
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder(PortalDataBase.ConnectionString);
                portalDBInitialCatalog = cs.InitialCatalog;
            }
            return portalDBInitialCatalog;
        }
    }

    public override Guid Id
    {
        // Fixed key under which this configuration's XML is stored in PORTALCONFIG; if it changes,
        // Instance no longer finds the existing row and falls back to defaults.
        get { return new Guid("A6E28266-082B-40E8-9A8F-01FAE1060F6A"); }
    }

    [Category("基本信息")]
    public override string Name
    {
        get { return "AppConfig"; }
    }

    private string portalTitle;
    [DisplayName("应用程序名称")]
    [Category("基本信息")]
    public string PortalTitle
    {
        get { return portalTitle; }
        set { portalTitle = value; }
    }

    private string appCopyright;
    [DisplayName("应用程序版权")]
    [Category("基本信息")]
    public string AppCopyright
    {
        get { return appCopyright; }
        set { appCopyright = value; }
    }

    private string baseOrgUnitName;
    [Category("基本信息")]
    [DisplayName("企业组织机构名称")]
    public string BaseOrgUnitName
    {
        get { return baseOrgUnitName; }
        set { baseOrgUnitName = value; }
    }

    private string defaultPageUrl;
    [DisplayName("默认显示页面")]
    [Category("基本信息")]
    public string DefaultPageUrl
    {
        get { return defaultPageUrl; }
        set { defaultPageUrl = value; }
    }

    private List<string> superAdminId;
    [Source(SourceUrl = "~/Sys/OrgUsers/UserSelector.aspx", ResultAttr = "att2")]
    [Category("安全")]
    [DisplayName("管理员用户")]
    public List<string> SuperAdminId
    {
        get { return superAdminId; }
        set { superAdminId = value; }
    }

    private int pwdExpireDays;
    [Category("安全")]
    [DisplayName("密码过期天数")]
    [TextBox(DataType = RegexType.Number, MaxLength = 3)]
    public int PwdExpireDays
    {
        get { return pwdExpireDays; }
        set { pwdExpireDays = value; }
    }

    private string randomDesKey = "YOUR_DES_KEY";
    [Browsable(false)]
    public string RandomDesKey
    {
        get { return randomDesKey; }
        set { randomDesKey = value; }
    }

    private bool checkPageTokenOn;
    [DisplayName("检查页面URL特征码")]
    public bool CheckPageTokenOn
    {
        get 
        {
            return checkPageTokenOn;
        }
        set
        {
            checkPageTokenOn = value;
        }
    }

    /// <summary>
    /// There is no setter, so the value is whatever this initializer computes at construction: the
    /// Plugins folder under the application domain's base directory. For example, a base of
    /// C:\site\ gives C:\site\Plugins.
    /// </summary>
    private string basePluginPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
    [DisplayName("插件路径")]
    [Category("扩展开发")]
    public string BasePluginPath
    {
        get { return basePluginPath; }
    }

    private string msgPluginAssembly;
    [DisplayName("消息插件程序集")]
    [Category("扩展开发")]
    public string MsgPluginAssembly
    {
        get { return msgPluginAssembly; }
        set { msgPluginAssembly = value; }
    }

    private string msgPluginClassName;
    [Category("扩展开发")]
    [DisplayName("消息插件类全名")]
    public string MsgPluginClassName
    {
        get { return msgPluginClassName; }
        set { msgPluginClassName = value; }
    }

    private string xpdlStorage;
    [Category("工作流")]
    [DisplayName("XPDL路径")]
    public string XPDLStorage
    {
        get { return xpdlStorage; }
        set { xpdlStorage = value; }
    }

    private bool wfFormEncryptOn;
    [Category("工作流")]
    [DisplayName("流程表单参数加密")]
    public bool WfFormEncryptOn
    {
        get { return wfFormEncryptOn; }
        set { wfFormEncryptOn = value; }
    }

    /// <summary>
    /// Raw text of the reminder switch. WfFormNotifySwitch parses it, and WfFormNotifyMsgTypes
    /// reads message types only while it is non-empty.
    /// </summary>
    private string notifySwitch;
    [DisplayName("流程提醒开关")]
    [Category("工作流")]
    public string NotifySwitch
    {
        get { return notifySwitch; }
        set { notifySwitch = value; }
    }

    [Browsable(false)]
    public WfFormNotifySwitch WfFormNotifySwitch
    {
        get
        {
            WfFormNotifySwitch result = WfFormNotifySwitch.NotifyNone;
            // On a null or unrecognised string, TryParse fails and overwrites result with the
            // enum's zero value, which is then returned. Parsing is case-sensitive and also
            // accepts numeric text.
            Enum.TryParse<WfFormNotifySwitch>(this.NotifySwitch, out result);
            return result;
        }
    }

    [Browsable(false)]
    public MessageType[] WfFormNotifyMsgTypes
    {
        get
        {
            // Returns null, not an empty array, when either the switch or the type list is empty,
            // so callers must check for null.
            if (!string.IsNullOrEmpty(NotifySwitch) && !string.IsNullOrEmpty(WfFormNotifyMsgType))
            {
                // The list is pipe-separated. Each token that Enum.TryParse accepts is kept in
                // order and the rest are skipped; for example, "X||Y" splits into three tokens,
                // the empty middle one is dropped, and at most two types come back.
                string[] types = this.WfFormNotifyMsgType.Split(new char[] { '|' });
                List<MessageType> result = new List<MessageType>();
                foreach (string typeStr in types)
                {
                    MessageType msgType = MessageType.NA;
                    if (Enum.TryParse<MessageType>(typeStr, out msgType))
                    {
                        result.Add(msgType);
                    }
                }
                return result.ToArray();
            }
            return null;
        }
    }

    private string wfFormNotifyMsgType;
    [DisplayName("流程提醒消息类型")]
    [Category("工作流")]
    public string WfFormNotifyMsgType
    {
        get { return wfFormNotifyMsgType; }
        set { wfFormNotifyMsgType = value; }
    }

    private string baseFileStorage;
    [DisplayName("文件存储路径")]
    public string BaseFileStorage
    {
        get { return baseFileStorage; }
        set { baseFileStorage = value; }
    }        

    private string dateStringFormat;

    [DisplayName("日期格式")]
    public string DateStringFormat
    {
        get { return dateStringFormat; }
        set { dateStringFormat = value; }
    }

    private string dateTimeStringFormat;

    [DisplayName("日期时间格式")]
    public string DateTimeStringFormat
    {
        get { return dateTimeStringFormat; }
        set { dateTimeStringFormat = value; }
    }

    private string newPortalUrl;
    [DisplayName("新版个人门户首页")]
    public string NewPortalUrl
    {
        get { return newPortalUrl; }
        set { newPortalUrl = value; }
    }

    private string resourceCNFilePath;
    [DisplayName("中文资源文件路径")]
    public string ResourceCNFilePath
    {
        get { return resourceCNFilePath; }
        set { resourceCNFilePath = value; }
    }

    private string resourceENFilePath;
    [DisplayName("英文资源文件路径")]
    public string ResourceENFilePath
    {
        get { return resourceENFilePath; }
        set { resourceENFilePath = value; }
    }

    [Browsable(false)]
    public DataTable AllConfigData
    {
        get 
        {
            // Runs a new query against the default database on every access and returns the first
            // table, holding every stored configuration row, not just this one.
            return DatabaseFactory.CreateDatabase().ExecuteDataSet(CommandType.Text, "SELECT * FROM PORTALCONFIG").Tables[0];
        }
    }

    public override void Reset()
    {
        // Clears only the static singleton, so the next Instance read reloads from PORTALCONFIG.
        // It does not call the base Reset, and the cached catalog names stay as they are.
        instance = null;
    }

    public static AppConfig Instance
    {
        get
        {
            // The outer check skips the lock once the singleton exists; the inner check stops a
            // thread that waited on the lock from loading it a second time.
            if (instance == null)
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // The defaults object supplies Id for the lookup and serves as the
                        // fallback when BuildInstance returns null for a missing or empty row. If
                        // the read throws, the exception leaves the lock with instance still null,
                        // so the next access tries again.
                        AppConfig loaded = new AppConfig();
                        AppConfig cfgInstance = BuildInstance<AppConfig>(loaded.Id);
                        if (cfgInstance != null)
                        {
                            // Published only once the stored row has been read, so no reader
                            // sees the defaults object while the read is still pending.
                            loaded = cfgInstance;
                        }
                        instance = loaded;
                    }
                }
            }

            return instance;
        }
    }
}
