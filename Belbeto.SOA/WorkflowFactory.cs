/*
 * Keeps a process-wide static list of form definitions loaded from WorkflowFormDefinition, and
 * answers lookups by dictionary and module from that list. It also builds form-detail URLs, reads
 * form-to-scope relations, and pulls PID and FID attributes out of extended-attribute XML. Alert
 * settings are written to and read from the ActivityExCfg table, with per-process-and-form lists
 * held in MemoryCache.Default; ResetAlertCfg drops the cached list so the next GetAllAlertCfg
 * reloads it. SaveFormInfo inserts or updates a form definition, then brings its scope relation
 * rows in line with a comma-separated list. InitWorkflows must run before the cached lookups
 * return any forms.
 */
using System;
using System.Runtime.Caching;
using System.Data; 
using System.Data.Common;
using System.Linq;
using Belbeto.Configuration;
using Belbeto.Framework;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using Belbeto.Organization;
using Belbeto.Portal;
using System.Collections.Generic;
using Belbeto.SOA.Workflow;
using System.IO; 
using Belbeto.SqlDialect;

namespace Belbeto.SOA
{
    public class WorkflowFactory
    { 
        /// <summary>
        /// Shared by every caller in the process. InitWorkflows clears and refills this same
        /// instance rather than replacing it.
        /// </summary>
        private static List<WorkflowForm> allWorkflows = new List<WorkflowForm>();

        public static List<WorkflowForm> AllWorkflows
        {
            get { return allWorkflows; }
            // Private setter: outside code can change the list's contents but cannot replace the
            // list itself.
            private set { allWorkflows = value; }
        }

        /// <summary>
        /// Lock object; within this class only InitWorkflows takes it.
        /// </summary>
        private static object InstanceObject = new object(); 

        /// <summary>
        /// Selects every column so the WorkflowForm constructor finds all the columns it requires.
        /// </summary>
        private const string sqlGetWorkflow = "SELECT * FROM WorkflowFormDefinition";

        /// <summary>
        /// 初始化业务系统集合。
        /// </summary>
        public static void InitWorkflows()
        {
            // Two concurrent InitWorkflows calls run one after the other, so their Clear and Add
            // steps cannot interleave.
            lock (InstanceObject)
            {
                // Cleared first, so a reload leaves no duplicates and drops forms that were
                // removed from the table.
                AllWorkflows.Clear();
                using (DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text,sqlGetWorkflow))
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        WorkflowForm app = new WorkflowForm(row);
                        AllWorkflows.Add(app);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same query as InitWorkflows but returns a new list and leaves the cached list
        /// untouched.
        /// </summary>
        public static List<WorkflowForm> GetNoCacheWorkflows()
        {
            List<WorkflowForm> list = new List<WorkflowForm>();
            using (DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlGetWorkflow))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    WorkflowForm app = new WorkflowForm(row);
                    list.Add(app);
                }
            }

            return list;
        }
         
        /// <summary>
        /// 根据数据表创建业务系统集合。
        /// </summary>
        public static List<WorkflowForm> BuildWorkflows(DataTable dt)
        {
            // Every row must carry the columns the WorkflowForm constructor reads unconditionally,
            // as with the cached load.
            List<WorkflowForm> list = new List<WorkflowForm>();
            foreach (DataRow row in dt.Rows)
            {
                WorkflowForm app = new WorkflowForm(row);
                list.Add(app);
            }

            return list;
        }

        /// <summary>
        /// 取得字典对应的表单列表
        /// </summary>
        /// <param name="dictId"></param>
        /// <returns></returns>
        public static List<WorkflowForm> GetWorkflowByDict(Guid dictId)
        {
            // Searches only the cached list. Before InitWorkflows has run, or when nothing
            // matches, the result is an empty list.
            return AllWorkflows.Where(w => w.DictId == dictId).ToList();
        }

        /// <summary>
        /// Returns a relative link that starts with the bare page name. For example, acl "edit",
        /// formId "5", actInstId "a", wfInstId "w" and isRead "0" give
        /// FormDetail.aspx?actionType=edit&amp;formId=5&amp;actInstId=a&amp;wfInstId=w&amp;isRead=0.
        /// The values are inserted exactly as passed.
        /// </summary>
        public static string BuildActivityUrl(string appPath, string acl, string formId, string actInstId, string wfInstId, string isRead)
        {
            var path = Path.Combine(appPath, "FormDetail.aspx");
            return string.Format("{0}?actionType={1}&formId={2}&actInstId={3}&wfInstId={4}&isRead={5}", "FormDetail.aspx", acl, formId, actInstId, wfInstId, isRead);
        }

        /// <summary>
        /// Unlike BuildActivityUrl, the link here begins with appPath joined to the page name by
        /// Path.Combine, and it carries the package, process and form ids.
        /// </summary>
        public static string BuildNewProcessUrl(WorkflowForm wf, string appPath, string acl)
        {

            var path = Path.Combine(appPath, "FormDetail.aspx");

            //获取版本号，用于打开表单时加载该版本的XPDL数据
            var verid = wf.PrimaryVersion + "|" + wf.MinorVersion;
            // The ver value is PrimaryVersion and MinorVersion joined by "|": "1" and "2" give
            // 1|2.
            return string.Format("{0}?actionType={1}&packageName={2}&xpdlId={3}&formId={4}&ver={5}", path, acl, wf.PackageName, wf.XPDLID, wf.FormID, verid);
        }

        #region 表单权限

        /// <summary>
        /// 获取所有范围-资源关系
        /// </summary>
        /// <returns></returns>
        public static DataTable GetScopeRelations()
        {
            // Returns the whole relation table, so callers can load it once and pass it to
            // CheckInScope many times without another query per check.
            var sql = "SELECT * FROM WORKFLOWSCOPERELATION";
            Dictionary<string, List<string>> d = new Dictionary<string, List<string>>();
            var ds = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql);
            return ds.Tables[0];
        }

        /// <summary>
        /// 检测某资源是否存在某业务范围中。
        /// </summary>
        /// <returns>存在返回true，不存在返回false。</returns>
        public static bool CheckInScope(string formObjId, string scopeId, DataTable scopeRelations)
        {
            // Uses a DataTable.Select filter expression on the in-memory table, with both values
            // placed inside single quotes. String matching follows the table's CaseSensitive
            // setting, which is false by default.
            return scopeRelations.Select(string.Format("FormObjectId='{0}' AND ScopeId='{1}'", formObjId, scopeId)).Length > 0;
        }

        /// <summary>
        /// 返回全部模块的菜单集合。
        /// </summary>
        /// <returns></returns>
        public static DataTable GetModuleScopes()
        {
            // DISTINCT removes the duplicates that the joins create. The added ModuleId column is
            // what GetScopes later filters on, so the table passed to GetScopes should come from
            // this method.
            var sql = @"SELECT DISTINCT S.*,W.ModuleId FROM WorkflowFormDefinition W INNER JOIN WorkflowScopeRelation F 
                        ON W.ObjectId=F.FormObjectId INNER JOIN WorkFlowFormScope S 
                        ON S.ScopeId=F.ScopeId ";
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 从DataTable中取出满足条件的子项，并创建菜单集合。
        /// </summary>
        /// <returns>List&lt;WorkflowFormScope&gt;</returns>
        public static List<Workflow.FormScope> GetScopes(string moduleId, string label, DataTable moduleScopes)
        {
            // An in-memory filter on the table from GetModuleScopes. When nothing matches, the
            // result is an empty list.
            var rows = moduleScopes.Select(string.Format("ModuleId='{0}' AND Label='{1}'", moduleId, label));
            List<Workflow.FormScope> list = new List<Workflow.FormScope>();
            foreach (DataRow row in rows)
            {
                list.Add(BuildFormScope(row));
            }
            return list;
        }

        /// <summary>
        /// ScopeId, ScopeName, Sort, Label and ParentId must be columns of the row. Sort must also
        /// be non-null, because Convert.ToInt16 throws on DBNull.
        /// </summary>
        private static Workflow.FormScope BuildFormScope(DataRow dr)
        {
            var fs = new Workflow.FormScope
            {
                ScopeId = Convert.ToString(dr["ScopeId"]),
                ScopeName = Convert.ToString(dr["ScopeName"]),
                Sort = Convert.ToInt16(dr["Sort"]),
                Label = Convert.ToString(dr["Label"]),
                ParentId = Convert.ToString(dr["ParentId"]),
            };

            // ScopeIcon is optional, so tables without that column still map and ScopeIcon is left
            // unset.
            if (dr.Table.Columns.Contains("ScopeIcon"))
            {
                fs.ScopeIcon = Convert.ToString(dr["ScopeIcon"]);
            }
            
            return fs;
        }

        #endregion

        #region 表单定义

        public static List<string> GetFormModules()
        {
            // Reads the cached list only. A form whose ModuleId column was null contributes "",
            // because the constructor uses Convert.ToString.
            return AllWorkflows.Select(w => w.ModuleId).Distinct().ToList();
        }

        #endregion

        #region 工作流流程实例扩展属性处理
        /// <summary>
        /// 获取流程实例标识号
        /// </summary>
        /// <param name="exAtts"></param>
        /// <returns></returns>
        public static string GetPrcInstId(string exAtts)
        {
            // Reads the PID attribute of the root element; see ResolveExAtts for how empty and
            // missing cases come out.
            string attName = "PID";
            return ResolveExAtts(exAtts, attName);
        }

        /// <summary>
        /// 获取表单ID
        /// </summary>
        /// <param name="exAtts"></param>
        /// <returns></returns>
        public static string GetFormId(string exAtts)
        {
            // Reads the FID attribute of the root element in the same way.
            string attName = "FID";
            return ResolveExAtts(exAtts, attName);
        }

        /// <summary>
        /// Parses the string as XML and reads one attribute from its root element. For &lt;x
        /// PID="123" FID="9"/&gt;, asking for PID gives "123". A null or empty input, or a missing
        /// attribute, gives "". Text that is not well-formed XML makes LoadXml throw XmlException.
        /// </summary>
        private static string ResolveExAtts(string exAtts, string attName)
        {
            var value = string.Empty;
            if (!string.IsNullOrEmpty(exAtts))
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml(exAtts);

                if (doc.DocumentElement.Attributes[attName] != null)
                {
                    value = doc.DocumentElement.Attributes[attName].Value;
                }
            }
            return value;
        }
        #endregion

        #region 流程预警与超时配置

        /// <summary>
        /// 流程预警与超时配置
        /// </summary>
        public static void SetAlertCfg(ActivityExCfg cfg)
        {
            //不存在则为数据库添加记录，存在则更新
            var sql = @"Delete From ActivityExCfg Where ProcessId={5} And FormId={6} And ActivityId={7};
                           Insert Into ActivityExCfg (ProcessId,ActivityId,FormId,WorkTime,PreAlert,Flag) Values ({0},{1},{2},{3},{4},{8})";
            // Delete-then-insert sent as one batch, so an existing row for the same process, form
            // and activity is replaced rather than duplicated. FormatSql gets the parameter names
            // in placeholder order: {5}, {6} and {7} are ProcessId, FormId and ActivityId, and {8}
            // is Flag. The values come from cfg, whose property names match. The cached list is
            // not touched here; call ResetAlertCfg afterwards.
            sql = AppConfig.WfDBDialect.FormatSql(sql, "ProcessId", "ActivityId", "FormId", "WorkTime", "PreAlert", "ProcessId", "FormId", "ActivityId", "Flag");
            SqlDialectDapper.Execute(AppConfig.WfDBDialect, sql, cfg);
        }

        public static void SetInstAlertCfg(ActivityExCfg cfg, string actInstId)
        {
            var sql = "Update ProcessActivityInstance Set WorkTime={0},PreAlert={1} Where ActivityInstanceId={2}";
            // The third name is actInstId so it matches the member of the anonymous parameter
            // object built below.
            sql = AppConfig.WfDBDialect.FormatSql(sql, "WorkTime", "PreAlert", "actInstId");
            SqlDialectDapper.Execute(AppConfig.WfDBDialect, sql, new { cfg.WorkTime, cfg.PreAlert, actInstId }); 
        }

        /// <summary>
        /// Removes the ProcessId+FormId entry from MemoryCache.Default, so the next GetAllAlertCfg
        /// for that process and form reads the table again. Removing a key that is not there does
        /// nothing.
        /// </summary>
        public static void ResetAlertCfg(ActivityExCfg cfg)
        {
            ObjectCache cache = MemoryCache.Default;
            cache.Remove(cfg.CacheKey);
        }

        public static ActivityExCfg GetAlertCfg(ActivityExCfg cfg)
        {
            var sql = "Select * From ActivityExCfg Where ProcessId={0} And FormId={1} And ActivityId={2}";
            sql = AppConfig.WfDBDialect.FormatSql(sql, "ProcessId", "FormId", "ActivityId");

            // Goes straight to the database without the cache. The result is null when no row
            // matches all three ids.
            var aec = SqlDialectDapper.Query<ActivityExCfg>(AppConfig.WfDBDialect, sql, cfg).FirstOrDefault();

            return aec;
        }

        /// <summary>
        /// 统一缓存超时以及工作时间，5.2
        /// </summary>
        /// <param name="cfg">FormId 表单更新Flag字段，从而删除缓存</param>
        /// <returns></returns>
        public static List<ActivityExCfg> GetAllAlertCfg(ActivityExCfg cfg)
        {
            // Shares the entry that ResetAlertCfg removes, so both must build the same CacheKey
            // from ProcessId and FormId.
            ObjectCache cache = MemoryCache.Default;
            var list = cache.Get(cfg.CacheKey) as List<ActivityExCfg>;
            // Only a cache miss gives null here. An empty list found in the cache is returned as
            // it is, so a process with no configured rows is not queried again until the entry
            // expires or is reset.
            if (list== null)
            {
                var sql = "Select * From ActivityExCfg Where ProcessId={0} And FormId={1}";
                sql = AppConfig.WfDBDialect.FormatSql(sql, "ProcessId", "FormId");

                list = SqlDialectDapper.Query<ActivityExCfg>(AppConfig.WfDBDialect, sql, cfg).ToList();

                //设置缓存中的超时或者工作时间
                var p = new CacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(3 * 60) }; 
                // The sliding window is 3 × 60 = 180 minutes, measured from the last access. If
                // another caller has already added the key, Add leaves the existing entry in
                // place, and this call still returns its own freshly loaded list.
                cache.Add(cfg.CacheKey, list, p);
            }
            return list;
        }
         

        #endregion

        #region 表单定义保存

        /// <summary>
        /// 保存表单定义及其业务范围关系。
        /// </summary>
        public static void SaveFormInfo(string FormName, string FormCode, string PackageName, string XPDLID, string FormType, string FormURI, string SortIndex, string IsPublic, string objectId, string IsXForm, string ModuleId, string scopeIds, string appAcl, string startMode)
        {
            // new Guid throws FormatException on a malformed objectId before any database work is
            // done.
            var objectGuid = new Guid(objectId);
            var sqlForm = string.Format("SELECT * FROM WorkflowFormDefinition WHERE objectId = '{0}'", objectId);
            using (DataSet ds = AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sqlForm))
            {
                // When a definition already exists, it is updated and its stored FormID is kept.
                // The int.Parse calls throw on non-numeric text for the sort, flag and mode
                // arguments.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    UpdateForm(FormName, FormCode, PackageName, XPDLID, FormType, ModuleId, FormURI, int.Parse(SortIndex), int.Parse(IsPublic), Convert.ToString(row["FormID"]), objectGuid, int.Parse(IsXForm), int.Parse(appAcl), int.Parse(startMode));
                }
                else
                {
                    var count = Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, "SELECT COUNT(*) FROM WorkflowFormDefinition"));
                    // Creating a form is refused once 300 or more definitions exist. Updates of
                    // existing forms skip this check.
                    if (count >= 300)
                    {
                        throw new Exception("表单数量超出授权");
                    }

                    string sqlNewId;
                    // The next FormID is the largest numeric FormID plus one, written with the
                    // null-handling function of the current dialect. Existing 3, 7 and 12 give 13,
                    // and an empty table gives 0 + 1 = 1.
                    if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
                    {
                        sqlNewId = "SELECT NVL(MAX(CAST(FormID AS INT)),0)+1 AS FORMID FROM WorkflowFormDefinition";
                    }
                    else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                    {
                        sqlNewId = "SELECT IFNULL(MAX(CAST(FormID AS SIGNED)),0)+1 AS FORMID FROM WorkflowFormDefinition";
                    }
                    else
                    {
                        sqlNewId = " SELECT ISNULL(MAX(CAST(FormID AS INT)),0)+1 AS FORMID FROM WorkflowFormDefinition";
                    }
                    var formId = Convert.ToString(AppConfig.PortalDataBase.ExecuteScopeScalar(CommandType.Text, sqlNewId));
                    // New definitions start with no primary or minor version. CreateForm also sets
                    // VersionId to the new FormID.
                    CreateForm(objectGuid, formId, FormName, FormCode, PackageName, XPDLID, FormType, ModuleId, FormURI, int.Parse(SortIndex), null, null, int.Parse(IsPublic), int.Parse(IsXForm), int.Parse(appAcl), int.Parse(startMode));
                }
            }

            var sqlScope = string.Format("SELECT * FROM WORKFLOWSCOPERELATION WHERE FORMOBJECTID='{0}'", objectId);
            using (DataSet ds = AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sqlScope))
            {
                // Brings the stored relations in line with the comma-separated list. Rows whose
                // ScopeId is not listed are deleted, with case-insensitive matching, and missing
                // ids are added. Empty items, as in "a,,b" or a trailing comma, are skipped, and
                // every non-empty item must parse as a GUID.
                var scopes = scopeIds.Split(',');
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!scopes.Contains(row["ScopeId"].ToString(), StringComparer.OrdinalIgnoreCase))
                    {
                        row.Delete();
                    }
                }

                foreach (var scopeId in scopes)
                {
                    // DataTable.Select looks at current rows only, so rows deleted in the loop
                    // above are not counted as present.
                    if (ds.Tables[0].Select(string.Format("ScopeId='{0}'", scopeId)).Length == 0 && !string.IsNullOrEmpty(scopeId))
                    {
                        DataRow newRow = ds.Tables[0].NewRow();
                        newRow["FormObjectId"] = objectId;
                        newRow["ScopeId"] = SqlDialectFactory.ConvertGuidToId(new Guid(scopeId));
                        ds.Tables[0].Rows.Add(newRow);
                    }
                }

                // Writes the deletions and insertions marked on the DataSet back to
                // WORKFLOWSCOPERELATION.
                AppConfig.PortalDataBase.UpdateScopeDataSet(ds, "WORKFLOWSCOPERELATION", ds.Tables[0].TableName);
            }
        }

        /// <summary>
        /// Placeholders {0}..{17} pair by position with the names given to FormatSql. The
        /// parameters are then added by name, so the order of the AddInParameter calls does not
        /// matter. moduleId is upper-cased and must not be null. Returns true when at least one row
        /// was inserted.
        /// </summary>
        private static bool CreateForm(Guid objectId, string formId, string formName, string formCode, string packName, string xpdlId, string formType, string moduleId, string formUri, int index, string pVer, string mVer, int ispublic, int isxform, int appAcl, int startMode)
        {
            var sql = "INSERT INTO WORKFLOWFORMDEFINITION (FORMID,FORMNAME,FORMCODE,PACKAGENAME,XPDLID,FORMTYPE,FORMURI,SORT,ISPUBLIC,PRIMARYVERSION,MINORVERSION,OBJECTID,MODULEID,ISXFORM,APPACL,STARTMODE,VersionState,VersionId) VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17})";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "p_formid", "p_formname", "p_formcode", "p_packname", "p_xpdl", "p_formtype", "p_formuri", "p_index", "p_ispublic", "p_pver", "p_mver", "p_objectid", "p_moduleid", "p_isxform", "p_appacl", "p_startmode", "p_versionstate", "p_versionid");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formid", DbType.String, formId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formname", DbType.String, formName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formcode", DbType.String, formCode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_packname", DbType.String, packName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_xpdl", DbType.String, xpdlId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formtype", DbType.String, formType);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_moduleid", DbType.String, moduleId.ToUpper());
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formuri", DbType.String, formUri);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_index", DbType.Int32, index);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_ispublic", DbType.Int32, ispublic);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_pver", DbType.String, pVer);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_mver", DbType.String, mVer);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_isxform", DbType.Int32, isxform);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_appacl", DbType.Int32, appAcl);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_startmode", DbType.Int32, startMode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_objectid", DbType.String, SqlDialectFactory.ConvertGuidToId(objectId));
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_versionstate", DbType.Int32, PortalDataFlag.Normal.GetHashCode());
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_versionid", DbType.String, formId);

            return AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd) > 0;
        }

        /// <summary>
        /// Placeholders are out of order in the SQL: {7} is FORMID, {8} is the OBJECTID key and {9}
        /// is FORMCODE. The names given to FormatSql are listed in index order to match. The row is
        /// found by ObjectId, and FormID is written back with the value SaveFormInfo read.
        /// </summary>
        private static bool UpdateForm(string formName, string formCode, string packName, string xpdlId, string formType, string moduleId, string formUri, int index, int isPublic, string formId, Guid objectId, int isxform, int appAcl, int startMode)
        {
            var sql = "UPDATE WORKFLOWFORMDEFINITION SET FORMNAME={0},PACKAGENAME={1},XPDLID={2},FORMTYPE={3},FORMURI={4},SORT={5},ISPUBLIC={6},FORMID={7},FORMCODE={9},ModuleId={10},ISXFORM={11},APPACL={12},STARTMODE={13} WHERE OBJECTID={8}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "p_formname", "p_packname", "p_xpdl", "p_formtype", "p_formuri", "p_index", "p_ispublic", "p_formid", "p_objectid", "p_formcode", "p_moduleid", "p_isxform", "p_appacl", "p_startmode");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formname", DbType.String, formName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formcode", DbType.String, formCode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_packname", DbType.String, packName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_xpdl", DbType.String, xpdlId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formtype", DbType.String, formType);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_moduleid", DbType.String, moduleId.ToUpper());
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formuri", DbType.String, formUri);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_index", DbType.Int32, index);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_ispublic", DbType.Int32, isPublic);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_formid", DbType.String, formId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_isxform", DbType.Int32, isxform);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_appacl", DbType.Int32, appAcl);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_startmode", DbType.Int32, startMode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_objectid", DbType.String, SqlDialectFactory.ConvertGuidToId(objectId));

            return AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd) > 0;
        }

        #endregion

    }
}
