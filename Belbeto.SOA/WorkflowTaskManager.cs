/*
 * Serves workflow task lists and task actions straight from the workflow database: consignment
 * records in ACTIVITYWORKCONSIGN, pending, done, recycled and forwarded items, their counts, and
 * the deliver, rollback, press, response and forward actions. Most queries build their SQL text
 * for the SqlDialectFactory.DBDialectInstance dialect (SQL Server, Oracle or MySQL), bind values
 * through AppConfig.WorkflowDataBase and return the first result table. The static helpers near
 * the end go through AppConfig.WfDBDialect and SqlDialectDapper instead. Rollback and press load
 * the instance into a WorkflowProcessManager, edit its in-memory rows and save. Deliver, rollback
 * and forward then run activity plugins with an ActivityEventContext built from GeneralTransaction
 * and CurrentUser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Configuration;
using Belbeto.Organization.Standard;
using Belbeto.SOA.Workflow;
using Belbeto.SqlDialect;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using ProcessActivityInstanceRow = Belbeto.XPDL.Common.WorkflowData.ProcessActivityInstanceRow;
using ProcessActivityInstanceDataTable = Belbeto.XPDL.Common.WorkflowData.ProcessActivityInstanceDataTable;
using WorkflowProcessInstanceRow = Belbeto.XPDL.Common.WorkflowData.WorkflowProcessInstanceRow;
using ActivityInstanceForwardRow = Belbeto.XPDL.Common.WorkflowData.ActivityInstanceForwardRow;

namespace Belbeto.SOA
{
    // 描述:实体类WorkflowInstance的工作流实现
    public class WorkflowTaskManager
    {
        /// <summary>
        /// 催办事件委托
        /// </summary>
        /// <param name="alertRows">被催办步骤集合</param>
        public delegate void PressUserToDoHandler(ProcessActivityInstanceRow[] alertRows);

        /// <summary>
        /// 催办用户待办事件
        /// </summary>
        public event PressUserToDoHandler OnPressUserToDo;

        /// <summary>
        /// 任务查询来源
        /// </summary>
        public enum TaskViewFrom
        {
            /// <summary>
            /// 已阅界面
            /// </summary>
            Read,

            /// <summary>
            /// 待办界面
            /// </summary>
            ToDo,

            ReadMsg,

            ToDoMsg
        }

        /// <summary>
        /// 委托查询来源
        /// </summary>
        public enum ConsignType
        {
            /// <summary>
            /// 委托查询来源
            /// </summary>
            [System.ComponentModel.Description("委托事项")]
            Consign,

            /// <summary>
            /// 被委托查询来源
            /// </summary>
            [System.ComponentModel.Description("被委托事项")]
            Consigned,

            /// <summary>
            /// 不作委托查询来源
            /// </summary> 
            [System.ComponentModel.Description("无委托事项")]
            None
        }

        /// <summary>
        /// 数据事件上下文
        /// </summary>
        public DbTransaction GeneralTransaction
        {
            // Read only by DeliverTask, RollbackTask and ForwardForm, which hand it to plugins as
            // ActivityEventContext.EventTransaction. None of the SQL in this class runs on it.
            // DeliverTask commits its own separate transaction before the plugins receive this
            // one.
            get;
            set;
        }

        /// <summary>
        /// 当前用户
        /// </summary>
        public User CurrentUser
        {
            // Read only when DeliverTask, RollbackTask and ForwardForm build
            // ActivityEventContext.User. The list and count queries take the user id as an
            // explicit argument instead, so setting this has no effect on what they return.
            get;
            set;
        }

        #region 工作委托方式

        /// <summary>
        /// 更新委托时间
        /// </summary>
        /// <param name="startDate">委托开始时间</param>
        /// <param name="endDate">委托结束时间</param>
        /// <param name="flag">委托标识</param>
        public void UpdateConsign(DateTime startDate, DateTime endDate, Guid flag)
        {
            // FormatSql turns the numbered placeholders into dialect parameter markers for the
            // names given after the text, matched by position ({0}→startdate, {1}→enddate,
            // {2}→flagid). The AddInParameter names below have to stay identical to those names.
            string sql = "UPDATE ACTIVITYWORKCONSIGN SET STARTDATE={0},ENDDATE={1} WHERE FLAGID={2}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "startdate", "enddate", "flagid");
            
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "startdate", DbType.DateTime, startDate);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "enddate", DbType.DateTime, endDate);
            // The key is written with ConvertGuidToId, the same conversion AddWorkConsign uses
            // when it generates FLAGID, so the comparison matches the stored text form.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "flagid", DbType.String, SqlDialectFactory.ConvertGuidToId(flag));

            // The affected-row count is discarded, so an unknown flag changes nothing and raises
            // no error.
            AppConfig.WorkflowDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 取得工作交办给我的活动
        /// </summary>
        /// <param name="userId">被授权用户编码</param>
        /// <returns>委托人ID</returns>
        public DataTable GetConsignToMeList(string userId)
        {
            // Only consignments whose end day is today or later are returned, and each dialect
            // compares whole days. Example on SQL Server: ENDDATE today 08:00 and GETDATE() today
            // 17:00 give DATEDIFF(DAY, ENDDATE, GETDATE()) = 0, so the row stays; an ENDDATE of
            // yesterday gives 1 and the row is dropped. STARTDATE is not checked, so a consignment
            // that starts next week is already listed.
            string strDateConditon = string.Empty;
            if (SqlType.Oracle == SqlDialectFactory.DBDialectInstance.SqlDialectType)
                strDateConditon = "AND trunc(SYSDATE)<=trunc(ENDDATE)";
            else if (SqlType.MySql == SqlDialectFactory.DBDialectInstance.SqlDialectType)
                strDateConditon = "AND DATEDIFF(NOW(),ENDDATE)<=0";
            else
                strDateConditon = "AND DATEDIFF(DAY,ENDDATE,GETDATE())<=0";

            // CONSIGNUSERID holds the person receiving the delegated work. ParameterIdFlag is the
            // dialect's single shared parameter marker and serves both in the text and as the
            // parameter name. Results come newest CREATEDATE first.
            string sql = string.Format("SELECT * FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} {1} ORDER BY CREATEDATE DESC",
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag,strDateConditon);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            // userId must parse as a Guid; otherwise new Guid throws FormatException before any
            // query runs.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(new Guid(userId)));
            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得工作交办出去的活动
        /// </summary>
        /// <param name="userId">被授权用户编码</param>
        /// <returns>委托人ID</returns>
        public DataTable GetConsignList(string userId)
        {
            string strDateConditon = string.Empty;
            if (SqlType.Oracle == SqlDialectFactory.DBDialectInstance.SqlDialectType)
                strDateConditon = "AND trunc(SYSDATE)<=trunc(ENDDATE)";
            else if (SqlType.MySql == SqlDialectFactory.DBDialectInstance.SqlDialectType)
                strDateConditon = "AND DATEDIFF(NOW(),ENDDATE)<=0";
            else
                strDateConditon = "AND DATEDIFF(DAY,ENDDATE,GETDATE())<=0";

            // Uses the same date rule and ordering as GetConsignToMeList but filters on USERID,
            // the person who handed the work out, so the two methods list the two ends of one
            // consignment row.
            string sql = string.Format("SELECT * FROM ACTIVITYWORKCONSIGN WHERE USERID={0} {1} ORDER BY CREATEDATE DESC",
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag, strDateConditon);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(new Guid(userId)));
            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 新增工作委托
        /// </summary>
        /// <param name="formId">表单标识</param>
        /// <param name="formName">表单名称</param>
        /// <param name="userId">当前用户标识</param>
        /// <param name="userName">当前用户名</param>
        /// <param name="consignUserId">被授权用户Id</param>
        /// <param name="consignUserName">被授权用户名</param>
        /// <param name="startDate">授权开始日期</param>
        /// <param name="endDate">授权结束日期</param>
        /// <param name="accessLevel">访问类型</param>
        public void AddWorkConsign(string formId, string formName,
            string userId, string userName,string consignUserId, string consignUserName,
            DateTime startDate, DateTime endDate, int accessLevel)
        {
            // The eleven placeholders are matched by position to the eleven names on the next
            // line. Adding a column means adding a placeholder, a name and a parameter, all in the
            // same order.
            string sql = "INSERT INTO ACTIVITYWORKCONSIGN (FORMID,FORMNAME,USERID,USERNAME,CONSIGNUSERID,CONSIGNUSERNAME,STARTDATE,ENDDATE,CREATEDATE,ACCESSLEVEL,FLAGID) VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10})";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "formid", "formname", "userid", "username", "consignuserid", "consignusername", "startdate", "enddate", "createdate", "accesslevel", "flagid");

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "formid", DbType.String, formId);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "formname", DbType.String, formName);
            // Both user ids are stored upper-cased, the same form HasConsignInfo uses when it
            // compares USERID and CONSIGNUSERID, so a mixed-case id from the caller still matches
            // later.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "userid", DbType.String, userId.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "username", DbType.String, userName);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "consignuserid", DbType.String, consignUserId.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "consignusername", DbType.String, consignUserName);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "startdate", DbType.DateTime, startDate);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "enddate", DbType.DateTime, endDate);
            // CREATEDATE comes from the application clock. It only drives the newest-first order
            // of GetConsignToMeList and GetConsignList.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "createdate", DbType.DateTime, DateTime.Now);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "accesslevel", DbType.Int16, accessLevel);
            // Each call creates a fresh FLAGID, so adding the same form, users and dates twice
            // creates two rows. FLAGID is the key that UpdateConsign and both DeleteWorkConsign
            // overloads work on.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "flagid", DbType.String, SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));

            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.WorkflowDataBase,cmd);
        }

        /// <summary>
        /// 删除工作委托
        /// </summary>
        /// <param name="flagIds">委托记录标识</param>
        public void DeleteWorkConsign(List<string> flagIds)
        {
            // The IN clause gets one named marker and no parentheses of its own; the whole list
            // travels as the Ids property of the anonymous object, so that property name has to
            // match the marker suffix. The ids are sent as given, without ConvertGuidToId, so
            // callers pass the stored text form.
            string sql = string.Format("DELETE FROM ACTIVITYWORKCONSIGN WHERE FLAGID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "Ids");

            DataBaseExtend.Execute(AppConfig.WorkflowDataBase, sql, new { Ids = flagIds });
        }

        /// <summary>
        /// 删除工作委托
        /// </summary>
        /// <param name="flagId">委托记录标识</param>
        public void DeleteWorkConsign(Guid flagId)
        {
            // Removes a single consignment by its FLAGID; if no row matches, nothing is removed.
            string sql = string.Format("DELETE FROM ACTIVITYWORKCONSIGN WHERE FLAGID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(flagId));

            AppConfig.WorkflowDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 删除用户下的工作委托
        /// </summary>
        /// <param name="userId">用户标识</param>
        public void DeleteUserWorkConsign(Guid userId)
        {
            // Clears every consignment the user handed out (USERID), whatever its dates.
            // Consignments the user received (CONSIGNUSERID) are left alone.
            string sql = string.Format("DELETE FROM ACTIVITYWORKCONSIGN WHERE USERID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(userId));

            AppConfig.WorkflowDataBase.ExecuteNonQuery(cmd);
        }

        #endregion

        #region 取得系统工作项

        /// <summary>
        /// 当前用户和代理人是否存在代理权限
        /// </summary>
        /// <param name="userId">原始岗位人员</param>
        /// <param name="consignUserId">代办用户</param>
        /// <param name="formId">代办表单</param>
        /// <returns>查询结果</returns>
        public bool HasConsignInfo(string userId, string consignUserId, string formId)
        {
            // This check writes as well as reads. For the given owner, receiver and form it first
            // deletes rows whose end day has passed, then counts what is left, and returns true
            // when that count is above zero. The count has no STARTDATE test, so a consignment
            // whose window has not begun yet still yields true.
            string sql = string.Empty;
            // 自动删除失效数据
            if (SqlType.Oracle == SqlDialectFactory.DBDialectInstance.SqlDialectType)
            {
                // Oracle runs both steps as one anonymous PL/SQL block and returns the count
                // through the ref cursor :cur_out. The other dialects send the DELETE and SELECT
                // as one batch whose first result set is the count, because the DELETE produces
                // none.
                sql = " BEGIN DELETE FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND CONSIGNUSERID={1}  AND FORMID={2} \r\n                         AND trunc(SYSDATE)>trunc(ENDDATE);\r\n                         OPEN :cur_out FOR SELECT COUNT(*) FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND CONSIGNUSERID={1} AND FORMID={2};\r\n                         END; ";
            }
            else if (SqlType.MySql == SqlDialectFactory.DBDialectInstance.SqlDialectType)
            {
                sql = @"DELETE FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND FORMID={2} AND CONSIGNUSERID={1} 
                        AND DATEDIFF(NOW(),ENDDATE)>0;
                        SELECT COUNT(*) FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND FORMID={2} AND CONSIGNUSERID={1};";
            }
            else
            {
                sql = @"DELETE FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND FORMID={2} AND CONSIGNUSERID={1} 
                        AND DATEDIFF(DAY,ENDDATE,GETDATE())>0;
                        SELECT COUNT(*) FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND FORMID={2} AND CONSIGNUSERID={1};";
            }
            // The placeholders are numbered, so the different order of FORMID and CONSIGNUSERID in
            // the MySQL and SQL Server text does not matter: {0}→p_userId, {1}→p_cuserId,
            // {2}→p_formId.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "p_userId", "p_cuserId", "p_formId");

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_userId", DbType.String, userId.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_cuserId", DbType.String, consignUserId.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_formId", DbType.String, formId);
            if (SqlType.Oracle == SqlDialectFactory.DBDialectInstance.SqlDialectType)
            {
                // The output cursor parameter must keep the name cur_out to bind to :cur_out in
                // the block. On Oracle it is what ExecuteScopeDataSet reads as the first table.
                var outcur=new System.Data.OracleClient.OracleParameter("cur_out", System.Data.OracleClient.OracleType.Cursor);
                outcur.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(outcur);
            }
            DataTable dt = DataBaseExtend.ExecuteScopeDataSet(AppConfig.WorkflowDataBase, cmd).Tables[0];
            // COUNT(*) always yields exactly one row, so Rows[0] exists, and Convert.ToInt32 also
            // accepts a decimal value. Example: two matching rows, one of which ended yesterday →
            // one is deleted, the count is 1 → true.
            return Convert.ToInt32(dt.Rows[0][0]) > 0;
        }

        /// <summary>
        /// 取得系统工作项
        /// </summary>
        /// <param name="topNum">返回的最大条数</param>
        /// <param name="userId">用户标识</param>
        /// <param name="filter">查询条件</param>
        /// <param name="sort">排序字段</param>
        /// <param name="consign">委托区分：0表示委托出去代办，1表示被委托代办，2表示自己待办</param>
        /// <returns>系统工作项</returns>
        public DataTable GetToDoList(int topNum, string userId, string filter, string sort, string consign)
        {
            //待办视图
            string strallCondition = @"WITH TEMPCON AS
                        (
                        SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
                        ),
                        TEMP AS
                        (
                        SELECT W.PROCESSSTATUS,W.PROCESSINSTANCEID,W.PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,W.PROCESSINSTANCENAME,W.PROCESSNAME,W.CREATORORGANIZATIONNAME,W.CREATORNAME,W.CREATORID,
                        P.ALERTTIMES,P.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.RECEIVEDATETIME,P.READDATETIME,P.PARTID,P.PARTNAME,p.ActivityId,P.PartOrganizationId,P.PartOrganizationName,p.WorkTime,p.PreAlert,W.PACKAGENAME,W.PROCESSID,W.BUSINESSID,W.CREATORORGANIZATIONID
                        ,(SELECT P.PartId FROM WorkflowAttentionMapping WHERE processInstanceId=W.processInstanceId AND UserId={0}) Attention,P.ParentInstanceId
                        FROM PROCESSACTIVITYINSTANCE P,WORKFLOWPROCESSINSTANCE W WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
                        AND P.ACTIVITYSTATUS=1 
                        )";
            //取委托
            if (consign == ((int)ConsignType.Consign).ToString())
            {
                // Shared template: TEMPCON holds the (owner, form) pairs delegated to this user
                // whose window {1} covers today, and TEMP holds activity rows with ACTIVITYSTATUS
                // 1 joined to processes with status 1 or 2. Attention is non-null when the user
                // has a WorkflowAttentionMapping row for that process. Placeholders: {0} user
                // marker, {1} date window, {2} SQL Server TOP, {3} Oracle ROWNUM test. consign "0"
                // (Consign) keeps the user's own rows whose form the user has delegated out in the
                // current window.
                strallCondition = strallCondition + @"SELECT {2} * FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0} AND FORMID IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1})
                        ) TEMPUNION WHERE 1=1 {3}";
            }

            else if (consign == ((int)ConsignType.Consigned).ToString())
            {
                // consign "1" (Consigned) returns other people's rows: TEMP is joined to TEMPCON
                // on participant and form, so only forms that a participant actually delegated to
                // this user appear.
                strallCondition = strallCondition + @"SELECT {2} * FROM (
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                        ) TEMPUNION WHERE 1=1 {3}";
            }

            else if (consign == ((int)ConsignType.None).ToString())
            {
                // consign "2" (None) keeps the user's own rows whose form is not in any of the
                // user's current outgoing consignments, the complement of the "0" branch.
                strallCondition = strallCondition + @"SELECT {2} * FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0} AND FORMID NOT IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1})
                        ) TEMPUNION WHERE 1=1 {3}";
            }
            //查自己和委托过来的
            else
            {
                // Any other value, including null or an empty string, returns the user's own rows
                // plus the delegated-in rows. UNION drops a row that qualifies both ways, so it is
                // listed once.
                strallCondition = strallCondition + @"SELECT {2} * FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0}
                        UNION 
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                        ) TEMPUNION WHERE 1=1 {3}";
            }

            // Fills the placeholders for each dialect. SQL Server puts TOP n into {2}; Oracle
            // leaves {2} empty and appends AND ROWNUM<=n through {3}; MySQL leaves both empty
            // because its limit is appended last. Example of the window test: STARTDATE yesterday
            // and ENDDATE tomorrow give DATEDIFF(D,STARTDATE,GETDATE())=1 ≥ 0 and
            // DATEDIFF(D,ENDDATE,GETDATE())=-1 ≤ 0, so the consignment counts.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0", "TOP " + topNum, string.Empty);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE", string.Empty, "AND ROWNUM<=" + topNum);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MySql 的条数限制(LIMIT)放在排序之后
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(NOW(),STARTDATE)>=0 AND DATEDIFF(NOW(),ENDDATE)<=0", string.Empty, string.Empty);
            }
            // filter is appended as raw SQL straight after WHERE 1=1 {3}, so it has to start with
            // AND and can use TEMPUNION column names. The 1=1 keeps the statement valid when no
            // filter is given.
            if (!string.IsNullOrEmpty(filter))
            {
                strallCondition += filter;
            }
            // sort must be a complete ORDER BY clause, keyword included. Without it the list runs
            // highest PRIORITYLEVEL first and, within one priority, newest RECEIVEDATETIME first.
            if (!string.IsNullOrEmpty(sort))
            {
                strallCondition += sort;
            }
            else
            {
                strallCondition += " ORDER BY PRIORITYLEVEL DESC,RECEIVEDATETIME DESC";
            }
            // LIMIT is added last because in MySQL it has to follow the ORDER BY appended above.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strallCondition += " LIMIT " + topNum;
            }

            DbCommand cmdAll = AppConfig.WorkflowDataBase.GetSqlStringCommand(strallCondition);
            Database db = AppConfig.WorkflowDataBase;
            // One parameter serves every {0} occurrence in TEMPCON, TEMP, the Attention subquery
            // and the branch text. The id is upper-cased, the form AddWorkConsign stores in
            // CONSIGNUSERID.
            db.AddInParameter(cmdAll, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId.ToUpper());
            return db.ExecuteDataSet(cmdAll).Tables[0];
        }

        /// <summary>
        /// 取得当前用户已经创建的委派活动
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <returns>委派活动表</returns>
        public DataTable GetActiveConsign(string userId)
        {
            // Lists the user's outgoing consignments (USERID) whose window covers today. Unlike
            // GetConsignList it also tests STARTDATE, so a consignment that has not begun is left
            // out.
            string strCommand = @"SELECT * FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1}";
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                strCommand = string.Format(strCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0");
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                strCommand = string.Format(strCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE");
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strCommand = string.Format(strCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(NOW(),STARTDATE)>=0 AND DATEDIFF(NOW(),ENDDATE)<=0");
            }

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            Database db = AppConfig.WorkflowDataBase;
            // The id is only upper-cased, not parsed, so a non-GUID string simply matches nothing
            // instead of throwing.
            db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId.ToUpper());
            return db.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得已办事项
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="prcStatus">流程状态:0表示正常结束，1表示正在运行</param>
        /// <param name="filter">过滤查询的条件</param>
        /// <param name="consign">委托区分：0表示委托出去已阅，1表示被委托已阅，2表示自己已阅</param>
        /// <returns>已阅事项列表</returns>
        public DataTable GetDoneTaskList(Guid userId, int prcStatus, string filter, string consign, int topNum = 100, bool isMyProcess = false)
        {
            // strCondition decides which activity rows count as the user's, keyed by ConsignType
            // values: "0" rows the user owns that carry a DEPUTYID, "1" rows where the user is the
            // deputy, "2" rows the user owns with no deputy, and anything else either of the last
            // two. It is always inserted inside parentheses below, which keeps the OR of the last
            // case from escaping the surrounding AND.
            string strCondition = string.Empty;
            if (consign == ((int)ConsignType.Consign).ToString())
            {
                strCondition = "P.PARTID={0} AND P.DEPUTYID IS NOT NULL";
            }
            else if (consign == ((int)ConsignType.Consigned).ToString())
            {
                strCondition = "P.DEPUTYID={0}";
            }
            else if (consign == ((int)ConsignType.None).ToString())
            {
                strCondition = "P.PARTID={0} AND P.DEPUTYID IS NULL";
            }
            else
            {
                strCondition = "P.PARTID={0} OR P.DEPUTYID={0}";
            }
            // A negative prcStatus widens the process filter to the fixed list 1,2,7; any other
            // value is used alone. For example, prcStatus 0 → PROCESSSTATUS IN(0), and -1 →
            // IN(1,2,7).
            string strPrcStatus = Convert.ToString(prcStatus);
            if (prcStatus < 0)
                strPrcStatus = "1,2,7";

            // GetHashCode on an int-based enum returns its numeric value, so this yields the
            // numbers of Forward, Completed and Delivered. isMyProcess narrows the activity filter
            // to Completed alone.
            string activityStatus = string.Format("{0},{1},{2}",ActivityStatus.Forward.GetHashCode(),ActivityStatus.Completed.GetHashCode(),ActivityStatus.Delivered.GetHashCode());
            if (isMyProcess)
            {
                activityStatus = string.Format("{0}", ActivityStatus.Completed.GetHashCode());
            }

            // topNum 0 means no limit on every dialect. A non-zero value becomes TOP here, ROWNUM
            // for Oracle and LIMIT for MySQL.
            string strTop = "";
            // MySql 没有 TOP，条数限制(LIMIT)放在排序之后
            if (topNum != 0 && SqlDialectFactory.DBDialectInstance.SqlDialectType != SqlType.MySql)
                strTop = " TOP " + topNum;

            // A process qualifies when its status is in the list and either the user has an
            // activity row in one of the chosen activity statuses under strCondition, or
            // PORTALOBJECTTRACK has a row for the user with TRACKTYPE {1}. PROLASTRUNDATE is the
            // latest FINISHDATETIME among that user's matching rows of the process.
            string strCommand = @"SELECT " + strTop + @" PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                          CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE,FORMID,
                          (SELECT MAX(FINISHDATETIME) FROM PROCESSACTIVITYINSTANCE P WHERE PROCESSINSTANCEID=WORKFLOWPROCESSINSTANCE.PROCESSINSTANCEID 
                          AND FINISHDATETIME IS NOT NULL  AND (" + strCondition + @")) PROLASTRUNDATE
                          FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS IN(" + strPrcStatus + @") AND (PROCESSINSTANCEID IN (
                          SELECT DISTINCT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN(" + activityStatus + @") AND (" + strCondition + @"))
                          OR PROCESSINSTANCEID IN (SELECT DISTINCT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={1}))";

            // Oracle has no TOP, so the query is wrapped, ordered by LASTRUNDATE inside and cut
            // with ROWNUM outside, which makes the cut apply to rows that are already sorted. With
            // topNum 0 the outer WHERE becomes 1=1, so the filter below still has a clause to
            // attach to.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                strTop = "1=1";
                if (topNum != 0)
                {
                    strTop = " ROWNUM<= " + topNum;
                }
                strCommand = @"SELECT * FROM(SELECT PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                        CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE,FORMID,
                        (SELECT MAX(FINISHDATETIME) FROM PROCESSACTIVITYINSTANCE P WHERE PROCESSINSTANCEID=WORKFLOWPROCESSINSTANCE.PROCESSINSTANCEID 
                        AND FINISHDATETIME IS NOT NULL  AND (" + strCondition + @")) PROLASTRUNDATE
                        FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS IN(" + strPrcStatus + @") AND (PROCESSINSTANCEID IN (
                        SELECT DISTINCT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN(" + activityStatus + @") AND (" + strCondition + @"))
                        OR PROCESSINSTANCEID IN (SELECT DISTINCT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={1}))
                        ORDER BY LASTRUNDATE DESC) WHERE " + strTop;
            }

            // filter is raw SQL appended at the very end, so it must begin with AND. On Oracle it
            // lands after the outer WHERE and can only see the columns of the wrapped query.
            if (!string.IsNullOrEmpty(filter))
            {
                strCommand += filter;
            }

            // Oracle is already ordered inside its wrapper; the other dialects get their ORDER BY
            // here, after the filter.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType != SqlType.Oracle)
            {
                strCommand += " ORDER BY LASTRUNDATE DESC";
            }
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql && topNum != 0)
            {
                strCommand += " LIMIT " + topNum;
            }
            // The placeholders are replaced only now, so every {0} copy that strCondition added
            // becomes the PARTID marker and {1} becomes TRACKTYPE.
            strCommand = SqlDialectFactory.DBDialectInstance.FormatSql(strCommand,"PARTID","TRACKTYPE");

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            Database db = AppConfig.WorkflowDataBase;
            db.AddInParameter(cmd, "PARTID", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            // TRACKTYPE is always bound to 0 in this method.
            db.AddInParameter(cmd, "TRACKTYPE", DbType.Int16, 0);
            return db.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得工作流废品箱项目
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="prcStatus">流程状态</param>
        /// <param name="filter">检索过滤字符串</param>
        /// <returns>废品箱列表</returns>
        public DataTable GetRecycleTaskList(Guid userId, int prcStatus, string filter)
        {
            // The limit is fixed at 100 on every dialect. A process must have status {1}. Inside
            // the parentheses AND binds tighter than OR, so the process also needs either rows for
            // the user in activity statuses 3, 5 or 20 and none in 1 or 7, or a PORTALOBJECTTRACK
            // row for the user with TRACKTYPE {2}. Both activity tests count the user as
            // participant or deputy.
            string strCommand = @"SELECT TOP 100 PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                          CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE
                          FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS={1} AND (PROCESSINSTANCEID IN (
                          SELECT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN (3,5,20) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                          AND PROCESSINSTANCEID NOT IN (SELECT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN (1,7) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                          OR PROCESSINSTANCEID IN (SELECT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={2}))
                          ";
            // Oracle wraps the query, sorts it and then applies ROWNUM<=100 outside. MySQL drops
            // TOP and gets LIMIT 100 after the ORDER BY further down.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                strCommand = @"SELECT * FROM(SELECT PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                        CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE
                        FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS={1} AND (PROCESSINSTANCEID IN (
                        SELECT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN (3,5,20) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                        AND PROCESSINSTANCEID NOT IN (SELECT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN (1,7) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                        OR PROCESSINSTANCEID IN (SELECT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={2})) ORDER BY LASTRUNDATE DESC) WHERE ROWNUM<=100";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strCommand = @"SELECT PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                          CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE
                          FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS={1} AND (PROCESSINSTANCEID IN (
                          SELECT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN (3,5,20) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                          AND PROCESSINSTANCEID NOT IN (SELECT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN (1,7) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                          OR PROCESSINSTANCEID IN (SELECT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={2}))
                          ";
            }
            if (!string.IsNullOrEmpty(filter))
            {
                strCommand += filter;
            }

            if (SqlDialectFactory.DBDialectInstance.SqlDialectType != SqlType.Oracle)
            {
                strCommand += " ORDER BY LASTRUNDATE DESC";
            }
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strCommand += " LIMIT 100";
            }
            // {0}→PARTID, {1}→PRCSTATUS and {2}→TRACKTYPE; every {0} shares the one user
            // parameter.
            strCommand = SqlDialectFactory.DBDialectInstance.FormatSql(strCommand, "PARTID", "PRCSTATUS", "TRACKTYPE");

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            Database db = AppConfig.WorkflowDataBase;
            db.AddInParameter(cmd, "PARTID", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            db.AddInParameter(cmd, "PRCSTATUS", DbType.Int16, prcStatus);
            db.AddInParameter(cmd, "TRACKTYPE", DbType.Int16, 0);
            return db.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得转发事项
        /// </summary>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <returns>转发事项</returns>
        public DataTable GetProcessForward(Guid processInstanceId)
        {
            // Returns every forward row of the instance, read or unread, in no set order.
            string strCommand = string.Format(@"SELECT * FROM ActivityInstanceForward WHERE ProcessInstanceId={0}",
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));

            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得补充意见
        /// </summary>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <returns>补充意见</returns>
        public DataTable GetExtenOpinion(Guid processInstanceId)
        {
            // Returns the supplementary opinions of the instance, oldest FillDate first.
            string strCommand = string.Format(@"SELECT * FROM ActivityInstanceExtendOpinion WHERE ProcessInstanceId={0} ORDER BY FillDate ASC",
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));

            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// Writes the status straight to the database without loading the process through
        /// WorkflowProcessManager and without checking the current status; an unknown id updates
        /// nothing. The enum value is bound as a 16-bit integer.
        /// </summary>
        public static void SetProcessItemStatus(Guid activityInstanceId, ActivityStatus status)
        {
            string sql = "UPDATE PROCESSACTIVITYINSTANCE SET ACTIVITYSTATUS={0} WHERE ACTIVITYINSTANCEID={1}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "status", "id");

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "status", DbType.Int16, (int)status);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "id", DbType.String, SqlDialectFactory.ConvertGuidToId(activityInstanceId));
            AppConfig.WorkflowDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 取得流程追踪
        /// </summary>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <returns>流程追踪</returns>
        public DataTable GetProcessTracking(Guid processInstanceId)
        {
            // Returns every activity row of the instance in the order received, oldest first.
            string strCommand = @"SELECT * FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID={0} ORDER BY RECEIVEDATETIME ASC";

            strCommand = string.Format(strCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            // The id here is the Guid's default text upper-cased (e.g. 3f2504e0-... →
            // 3F2504E0-...) rather than the ConvertGuidToId form that the other lookups by
            // instance id use.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, Convert.ToString(processInstanceId).ToUpper());

            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得已办和待办统计数量
        /// </summary>
        /// <param name="userId">授权人ID</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>已办和待办统计数量</returns>
        public static int GetToDoItemsCount(Guid userId, string filter)
        {
            // Counts distinct ACTIVITYINSTANCEID values: the user's own rows with ACTIVITYSTATUS 1
            // in processes with status 1 or 2, plus the same kind of rows delegated in through
            // TEMPCON. UNION removes an activity that qualifies both ways, so it is counted once.
            // {2} receives filter in both halves, so the filter must start with AND and may use
            // the P and W aliases; a null filter formats as empty.
            string allStrCountCondition = @"WITH TEMPCON AS
  (
 SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
 )
SELECT COUNT(*) FROM (  SELECT P.ActivityInstanceId FROM PROCESSACTIVITYINSTANCE P LEFT JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID
WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
AND P.ACTIVITYSTATUS=1 AND P.PARTID={0} {2}
UNION
SELECT P.ActivityInstanceId FROM PROCESSACTIVITYINSTANCE P LEFT JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID
JOIN TEMPCON ON  P.PARTID=TEMPCON.USERID AND W.FormId=TEMPCON.FORMID WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
AND P.ACTIVITYSTATUS=1 {2}) AS TEMP";

            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                allStrCountCondition = string.Format(allStrCountCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0", filter);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                allStrCountCondition = string.Format(allStrCountCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE", filter);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                allStrCountCondition = string.Format(allStrCountCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(NOW(),STARTDATE)>=0 AND DATEDIFF(NOW(),ENDDATE)<=0", filter);
            }

            DbCommand cmdCountAll = AppConfig.WorkflowDataBase.GetSqlStringCommand(allStrCountCondition);
            Database dbAll = AppConfig.WorkflowDataBase;
            dbAll.AddInParameter(cmdCountAll, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(userId));

            // Any exception from the count query is swallowed and objAll keeps its 0, so a failed
            // query and an empty list both return 0.
            object objAll = 0;
            try
            {
                objAll = DataBaseExtend.ExecuteScopeScalar(dbAll, cmdCountAll);
            }
            catch (Exception)
            {
            }

            int intCountAll = 0;
            // A value that does not parse, such as the empty text of DBNull, leaves the result at
            // 0.
            int.TryParse(objAll.ToString(), out intCountAll);

            return intCountAll;
        }

        /// <summary>
        /// 取得代办和已转发的事项数
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static int GetTodoAndForwardCount(string userId, string filter, string consign)
        {
            // Mirrors the branches of GetTodoAndForwardList, keyed by the same ConsignType string
            // values "0", "1" and "2", with any other value taking the widest query.
            string sql = string.Empty;

            if (consign == ((int)ConsignType.Consign).ToString())
            {
                sql = @"SELECT COUNT(*) NUM FROM PROCESSACTIVITYINSTANCE P LEFT JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID
WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
AND P.ACTIVITYSTATUS=1 AND P.PARTID={0} AND FORMID IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1}) {2}";
            }
            else if (consign == ((int)ConsignType.Consigned).ToString()) //被委托查询来源
            {
                sql = @"WITH TEMPCON AS
  (
 SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
 )
   SELECT COUNT(*) NUM FROM PROCESSACTIVITYINSTANCE P LEFT JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID
JOIN TEMPCON ON  P.PARTID=TEMPCON.USERID AND W.FormId=TEMPCON.FORMID WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
AND P.ACTIVITYSTATUS=1 {2}";

            }
            else if (consign == ((int)ConsignType.None).ToString())
            {
                sql = @"SELECT COUNT(*) NUM FROM PROCESSACTIVITYINSTANCE P LEFT JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID
WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
AND P.ACTIVITYSTATUS=1 AND P.PARTID={0} AND FORMID NOT IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1}) {2}";
            }
            else
            {
                // The default branch adds a third UNION half: forwards to the user (RECEIVEUSERID)
                // with no ReadDateTime, on processes whose status is neither 3 nor 0. Each half
                // aliases its id as pid so the columns line up, and P names the forward table in
                // that half, so {2} filters on P hit a different table there. Example: 2 own rows,
                // 1 delegated-in row and 3 unread forwards → 6.
                sql = @"WITH TEMPCON AS
  (
 SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
 )
SELECT COUNT(*) NUM FROM (  SELECT P.ActivityInstanceId pid FROM PROCESSACTIVITYINSTANCE P LEFT JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID
WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
AND P.ACTIVITYSTATUS=1 AND P.PARTID={0} {2}
UNION
SELECT P.ActivityInstanceId pid FROM PROCESSACTIVITYINSTANCE P LEFT JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID
JOIN TEMPCON ON  P.PARTID=TEMPCON.USERID AND W.FormId=TEMPCON.FORMID WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
AND P.ACTIVITYSTATUS=1 {2}
UNION
SELECT P.ForwardId pid FROM ACTIVITYINSTANCEFORWARD P JOIN WORKFLOWPROCESSINSTANCE W ON P.ProcessInstanceId=w.ProcessInstanceId 
WHERE P.ReadDateTime IS NULL AND W.PROCESSSTATUS<>3 AND W.PROCESSSTATUS<>0 AND RECEIVEUSERID={0} {2}
) AS TEMP";
            }

            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                sql = string.Format(sql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0", filter);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                sql = string.Format(sql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE", filter);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                sql = string.Format(sql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(NOW(),STARTDATE)>=0 AND DATEDIFF(NOW(),ENDDATE)<=0", filter);
            }

            Database dbAll = AppConfig.WorkflowDataBase;
            DbCommand cmdCountAll = dbAll.GetSqlStringCommand(sql);
            // The id is upper-cased only, not parsed as a Guid.
            dbAll.AddInParameter(cmdCountAll, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId.ToUpper());

            object objAll = 0;
            try
            {
                objAll = DataBaseExtend.ExecuteScopeScalar(dbAll, cmdCountAll);
            }
            catch (Exception)
            {
            }

            int intCountAll = 0;
            int.TryParse(objAll.ToString(), out intCountAll);

            return intCountAll;
        }

        /// <summary>
        /// 取得任务的发送者
        /// </summary>
        /// <param name="activityIds">可用的任务实例ID</param>
        /// <returns>任务的发送者数据表</returns>
        public static DataTable GetTaskSender(string[] activityIds)
        {
            // Builds one named parameter per non-empty id. The name keeps the original array
            // index, so {"a","","b"} gives actInstId0 and actInstId2. The two lists grow together,
            // and the binding loop below relies on that.
            List<string> paramNames = new List<string>();
            List<string> activityInstIds = new List<string>();
            for (int idx = 0; idx < activityIds.Length; idx++)
            {
                if (activityIds[idx] == string.Empty)
                    continue;
                paramNames.Add(SqlDialectFactory.DBDialectInstance.ParameterPrefix + "actInstId" + idx);
                activityInstIds.Add(activityIds[idx].ToUpper());
            }

            // For each requested activity, FILTERTB picks up its PARENTINSTANCEID, and the join
            // returns the parent row's participant and organisation names beside the child's id.
            // With no usable ids the list becomes IN (NULL), which matches nothing and returns an
            // empty table with the same columns.
            string sql = string.Format(@"WITH FILTERTB AS( SELECT ACTIVITYINSTANCEID,PARENTINSTANCEID FROM PROCESSACTIVITYINSTANCE
                           WHERE ACTIVITYINSTANCEID IN ({0})) 
                           SELECT P.PARTNAME,P.PARTORGANIZATIONNAME,F.ACTIVITYINSTANCEID FROM PROCESSACTIVITYINSTANCE P,FILTERTB F
                           WHERE P.ACTIVITYINSTANCEID=F.PARENTINSTANCEID", paramNames.Count == 0 ? "NULL" : string.Join(",", paramNames.ToArray()));

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            for (int idx = 0; idx < paramNames.Count; idx++)
            {
                AppConfig.WorkflowDataBase.AddInParameter(cmd, paramNames[idx], DbType.String, activityInstIds[idx]);
            }
            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 派发事项
        /// </summary>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <param name="activityInstanceId">活动实例标识</param>
        /// <param name="part">派发的参与者</param>
        /// <param name="remark">备注</param>
        /// <param name="prcId">流程定义标识</param>
        public void DeliverTask(Guid processInstanceId, Guid activityInstanceId, Participant part, string remark, string prcId)
        {
            // The stored procedure performs the delivery, and the parameter names must match its
            // declared parameters. The target participant id is upper-cased; the organisation
            // fields are passed as given.
            DbCommand cmd = AppConfig.WorkflowDataBase.GetStoredProcCommand("P_WF_ACTIVITYDELIVER");
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_prcInstId", DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_actInstId", DbType.String, SqlDialectFactory.ConvertGuidToId(activityInstanceId));
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_toPartId", DbType.String, part.Id.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_toPartName", DbType.String, part.Name);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_toPartOrgId", DbType.String, part.OwnerOrgId);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_toPartOrgName", DbType.String, part.OwnerOrgName);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "p_remark", DbType.String, remark);
            // The procedure reports through p_returnValue. Any value other than 0 makes this
            // method throw and roll back. The output parameter is created from the command itself
            // so that it belongs to the command's provider.
            DbParameter retVal = cmd.CreateParameter();
            retVal.Direction = ParameterDirection.Output;
            retVal.ParameterName = "p_returnValue";
            retVal.DbType = DbType.Int16;
            cmd.Parameters.Add(retVal);

            // The call runs on its own connection and transaction, not on GeneralTransaction, and
            // is committed before any plugin or notification below runs. A later plugin failure
            // therefore leaves the delivery in place.
            using (DbConnection dbConn = AppConfig.WorkflowDataBase.CreateConnection())
            {
                DbTransaction dbTrans = null;
                try
                {
                    dbConn.Open();
                    dbTrans = dbConn.BeginTransaction();
                    AppConfig.WorkflowDataBase.ExecuteNonQuery(cmd, dbTrans);
                    int val = Convert.ToInt16(retVal.Value);

                    if (val != 0)
                    {
                        throw new Exception("当前工作已经完成！");
                    }
                    dbTrans.Commit();
                }
                catch (Exception ex)
                {
                    // dbTrans stays null when Open or BeginTransaction fails, so Rollback is
                    // attempted only once a transaction exists.
                    if (dbTrans != null)
                        dbTrans.Rollback();
                    throw ex;
                }
            }

            // Plugins receive a bare Activity and WorkflowProcess that carry only the instance ids
            // and the definition id, not a loaded process.
            Belbeto.XPDL.Standard.Activity tmpActivity = new Belbeto.XPDL.Standard.Activity()
            {
                ActivityInstanceId = SqlDialectFactory.ConvertGuidToId(activityInstanceId)
            };
            var receives = new string[] { prcId };
            WorkflowProcess pro = new WorkflowProcess()
            {
                ProcessInstanceId = SqlDialectFactory.ConvertGuidToId(processInstanceId),
                Id = prcId
            };
            ActivityEventContext actEvent = new ActivityEventContext()
            {
                XPDLAction = XPDLAction.Deliver,
                Process = pro,
                EventTransaction = this.GeneralTransaction,
                User = this.CurrentUser
            };
            // Definition-level plugins run only when CanExeActivityPlugin allows them for Deliver;
            // the global activity plugins always run.
            if (XPDLImplement.CanExeActivityPlugin(tmpActivity, XPDLAction.Deliver))
            {
                PluginFactory.ExecutePlugin(receives, EventRuleType.ActivityEvent, tmpActivity, actEvent);
            }
            PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, tmpActivity, actEvent);

            NotificationMgr notifyMgr = new NotificationMgr();
            // The instance is loaded only after the commit, so its tables include whatever the
            // procedure wrote.
            WorkflowProcessManager proMgr = new WorkflowProcessManager(processInstanceId, activityInstanceId);
            proMgr.OpenWorkflowProcess();
            proMgr.SetActivityInstanceExtendData(processInstanceId, Guid.Empty);
            string actInstId = string.Empty;
            DataTable actTb = proMgr.WorkflowProcessInstance.ActivityInstanceExtend;
            // The new activity is taken from the extend row whose PreActivityInstanceId is the
            // delivered one, using the Guid's default text. When no row matches, actInstId stays
            // empty and the alert is still sent, with an empty instance id.
            DataRow[] tmpRows = actTb.Select(string.Format("PreActivityInstanceId='{0}'", activityInstanceId));
            if (tmpRows.Length != 0)
            {
                actInstId = Convert.ToString(tmpRows[0]["ActivityInstanceId"]);
            }
            Belbeto.XPDL.Standard.Activity tmpActInst = new Belbeto.XPDL.Standard.Activity();
            // The id and name come from the manager's CurrentActivity, built from the delivered
            // activity instance id, while the instance id is the newly found one. The alert goes
            // to the participant the work was delivered to and carries the form id of the process
            // instance.
            tmpActInst.Id = proMgr.CurrentActivity.Id;
            tmpActInst.Name = proMgr.CurrentActivity.Name;
            tmpActInst.ActivityInstanceId = actInstId;
            notifyMgr.SendActivityAlert(proMgr.WorkflowProcessInstanceName, proMgr.WorkflowProcess, tmpActInst, part, proMgr.WorkflowProcessInstance.WorkflowProcessInstance[0].FormId);
        }

        #endregion

        /// <summary>
        /// 取得流程实例各环节的状态
        /// </summary>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <returns>环节状态表</returns>
        public DataTable GetInstanceActivitiesStatus(Guid processInstanceId)
        {
            // ExtendIsOn decides where the opinion comes from. When it is on, OPINIONCONTENT is
            // read from ACTIVITYINSTANCEEXTEND through a left join, which gives null for rows
            // without an extend record, and DeputyName is added. When it is off, the column on the
            // activity row is used. Both forms return rows newest received first.
            string strCommand = string.Empty;
            string strPrcInstId = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "prcInstId";
            if (WorkflowProcessManager.ExtendIsOn)
            {
                strCommand = string.Format(@"SELECT ACTIVITYID,ACTIVITYSTATUS,P.ACTIVITYINSTANCEID,ACTIVITYSETINSTANCEID,PARTNAME,P.DeputyName,
                            RECEIVEDATETIME,READDATETIME,FINISHDATETIME,ACTIVITYLEVELCODE,A.OPINIONCONTENT,P.PARENTINSTANCEID
                            FROM PROCESSACTIVITYINSTANCE P LEFT JOIN ACTIVITYINSTANCEEXTEND A ON P.ACTIVITYINSTANCEID=A.ACTIVITYINSTANCEID 
                            WHERE P.PROCESSINSTANCEID={0} ORDER BY RECEIVEDATETIME DESC", strPrcInstId);
            }
            else
            {
                strCommand = string.Format(@"SELECT ACTIVITYID,ACTIVITYSTATUS,P.ACTIVITYINSTANCEID,ACTIVITYSETINSTANCEID,PARTNAME,RECEIVEDATETIME,READDATETIME,FINISHDATETIME,ACTIVITYLEVELCODE,P.OPINIONCONTENT,P.PARENTINSTANCEID
                           FROM PROCESSACTIVITYINSTANCE P WHERE P.PROCESSINSTANCEID={0} ORDER BY RECEIVEDATETIME DESC", strPrcInstId);
            }
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, strPrcInstId, DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));
            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得任务扩展数据集
        /// </summary>
        /// <param name="prcInstId">流程实例标识</param>
        /// <returns>任务扩展数据集</returns>
        public DataTable GetTaskExtendData(Guid prcInstId)
        {
            string strCondition = string.Empty;
            // Reads the table's schema with a zero-row query (TOP 0, or LIMIT 0 on MySQL) to see
            // whether a SendType column exists, and selects that column only when it does. The
            // same code therefore runs against schemas with and without it, at the cost of one
            // extra round trip per call.
            string strQuerySql = "SELECT TOP 0 * FROM PROCESSACTIVITYINSTANCE";
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strQuerySql = "SELECT * FROM PROCESSACTIVITYINSTANCE LIMIT 0";
            }
            DataTable columnTb = AppConfig.WorkflowDataBase.ExecuteDataSet(CommandType.Text, strQuerySql).Tables[0];
            if (columnTb.Columns.Contains("SendType"))
            {
                strCondition = "SendType,";
            }
            // The extend columns (opinion, signature, approve result, deliver status) come through
            // a left join, so they are null for activities without an extend row. RollbackTask
            // reads DeliverStatus from this table.
            string strCommand = @"SELECT P.ACTIVITYINSTANCEID,ACTIVITYNAME,PARTID,PARTNAME,DEPUTYID,DEPUTYNAME,ACTIVITYSTATUS," + strCondition + @"
                           FINISHDATETIME,ACTIVITYID,RECEIVEDATETIME,READDATETIME,E.OPINIONCONTENT,E.DIGITALSIGNSTRING,E.APPROVERESULT,E.DELIVERSTATUS,P.ActivityLevelCode
                           FROM PROCESSACTIVITYINSTANCE P LEFT JOIN ACTIVITYINSTANCEEXTEND E
                           ON P.ACTIVITYINSTANCEID=E.ACTIVITYINSTANCEID WHERE P.PROCESSINSTANCEID={0} ORDER BY RECEIVEDATETIME DESC";
            strCommand = string.Format(strCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(prcInstId));

            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// Returns one activity instance with its opinion and signature string. The id is
        /// upper-cased, not parsed, and a missing extend row leaves those two columns null.
        /// </summary>
        public DataTable GetOneTaskExtend(string activityInstanceId)
        {
            string strCommand = string.Format(@"SELECT P.ACTIVITYINSTANCEID,ACTIVITYNAME,PARTID,PARTNAME,DEPUTYID,DEPUTYNAME,ACTIVITYSTATUS,FINISHDATETIME,E.OPINIONCONTENT,E.DIGITALSIGNSTRING FROM PROCESSACTIVITYINSTANCE P LEFT JOIN ACTIVITYINSTANCEEXTEND E
                           ON P.ACTIVITYINSTANCEID=E.ACTIVITYINSTANCEID WHERE P.ACTIVITYINSTANCEID={0}",
                            SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, activityInstanceId.ToUpper());

            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// Paged version of the to-do list that can also include unread forwards. sort is used
        /// inside ROW_NUMBER() OVER(...) to number the rows and, on Oracle and MySQL, again at the
        /// end through {5}. When sort is empty it defaults to priority, then receive time, both
        /// descending.
        /// </summary>
        public DataTable GetTodoAndForwardList(int start, int end, string userId, string filter, string sort, string consign)
        {
            if (string.IsNullOrEmpty(sort))
                sort = "ORDER BY PRIORITYLEVEL DESC,RECEIVEDATETIME DESC";
            string strDoTodoTask = string.Empty;

            if (consign == ((int)ConsignType.Consign).ToString())
            {
                strDoTodoTask = @"SELECT * FROM TEMP WHERE  PARTID={0} AND FORMID IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1})";
            }
            else if (consign == ((int)ConsignType.Consigned).ToString()) //被委托查询来源
            {
                strDoTodoTask = @"SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID";


            }
            else if (consign == ((int)ConsignType.None).ToString())
            {
                strDoTodoTask = @"SELECT * FROM TEMP WHERE  PARTID={0} AND FORMID NOT IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1})";
            }
            else
            {
                // The default branch takes the forward rows, the user's own rows and the
                // delegated-in rows. UNION needs the FORWARD and TEMP column lists to match in
                // count and order, which is why TEMP selects three NULL columns and FORWARD fixes
                // PRIORITYLEVEL at 0.
                strDoTodoTask = @"SELECT * FROM FORWARD 
                        UNION
                        SELECT * FROM TEMP WHERE  PARTID={0}
                        UNION 
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                       ";
            }

            // Placeholders: {0} user marker, {1} consignment window, {2} ROW_NUMBER prefix, {3}
            // page range, {4} filter, {5} trailing ORDER BY. Rows are numbered inside TEMPUNION
            // and the range is tested one level out, because the row-number alias cannot be
            // filtered where it is defined. {4} lands in both TEMP and FORWARD, where P stands for
            // the activity table and the forward table respectively.
            string allStrCondition = @"WITH TEMPCON AS
                        (
                        SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
                        ),
                        TEMP AS
                        (
                        SELECT NULL FORWARDID,NULL SENDUSERID,NULL SENDUSERNAME,W.PROCESSSTATUS,W.PROCESSINSTANCEID,W.PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,W.PROCESSINSTANCENAME,W.PROCESSNAME,W.CREATORORGANIZATIONNAME,W.CREATORNAME,
                        P.ALERTTIMES,P.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.RECEIVEDATETIME,P.READDATETIME,P.PARTID,P.PARTNAME,P.ActivityId,P.PartOrganizationId,P.PartOrganizationName,W.PACKAGENAME,W.PROCESSID,W.BUSINESSID,W.CREATORORGANIZATIONID
                        FROM PROCESSACTIVITYINSTANCE P,WORKFLOWPROCESSINSTANCE W WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
                        AND P.ACTIVITYSTATUS=1 {4}
                        ),
                        FORWARD AS
                        (
                SELECT P.FORWARDID,P.SENDUSERID,P.SENDUSERNAME, W.PROCESSSTATUS,W.PROCESSINSTANCEID,0 AS PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,P.PROCESSINSTANCENAME,W.PROCESSNAME,W.CREATORORGANIZATIONNAME,W.CREATORNAME,
 A.ALERTTIMES,A.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.RECEIVEDATETIME,P.READDATETIME,A.PARTID,A.PARTNAME,A.ACTIVITYID,A.PartOrganizationId,A.PartOrganizationName,W.PACKAGENAME,W.PROCESSID,W.BUSINESSID,W.CREATORORGANIZATIONID FROM 
 ACTIVITYINSTANCEFORWARD P JOIN WORKFLOWPROCESSINSTANCE W ON P.PROCESSINSTANCEID=W.PROCESSINSTANCEID 
 INNER JOIN PROCESSACTIVITYINSTANCE A ON P.ACTIVITYINSTANCEID=A.ACTIVITYINSTANCEID
 WHERE P.READDATETIME IS NULL AND W.PROCESSSTATUS<>3 AND W.PROCESSSTATUS<>0 AND P.RECEIVEUSERID={0} {4}
                        )
                        SELECT * FROM (SELECT {2}* FROM (" + strDoTodoTask + @") TEMPUNION) TEMPRUNUMUNIU WHERE 1=1 {3} {5};";
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                // The range is inclusive: start 11 and end 20 keep rows numbered 11 through 20,
                // ten rows. SQL Server passes an empty {5}, so only OVER(...) carries the sort
                // there.
                allStrCondition = string.Format(allStrCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0", " ROW_NUMBER() Over(" + sort + ") as 'ROWNUM',", " AND ROWNUM>=" + start + " AND ROWNUM<=" + end, filter, string.Empty);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                allStrCondition = string.Format(allStrCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE", " ROW_NUMBER() Over(" + sort + ") RNUM,TEMPUNION.", " AND RNUM>=" + start + " AND RNUM<=" + end, filter, sort);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MySql 中 * 不能跟在其他选择列之后，须写成 TEMPUNION.*
                allStrCondition = string.Format(allStrCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(NOW(),STARTDATE)>=0 AND DATEDIFF(NOW(),ENDDATE)<=0", " ROW_NUMBER() Over(" + sort + ") AS ROWNUM,TEMPUNION.", " AND ROWNUM>=" + start + " AND ROWNUM<=" + end, filter, sort);
            }

            Database dbAll = AppConfig.WorkflowDataBase;
            DbCommand cmdAll = dbAll.GetSqlStringCommand(allStrCondition);
            // The id is bound exactly as given, not upper-cased as in the consign-aware top-N
            // list.
            dbAll.AddInParameter(cmdAll, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId);
            return DataBaseExtend.ExecuteScopeDataSet(dbAll, cmdAll).Tables[0];
        }

        /// <summary>
        /// 获取系统工作项
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="filter">查询条件</param>
        /// <returns>系统工作项</returns>
        public DataTable GetToDoList(string userId, string filter)
        {
            // Resolves to the four-argument overload, which returns at most 200 rows of own and
            // delegated-in items in the default sort.
            return this.GetToDoList(200, userId, filter, null);
        }

        /// <summary>
        /// 取得系统工作项
        /// </summary> 
        /// <param name="start">起始位置</param>
        /// <param name="end">结束位置</param>
        /// <param name="userId">用户标识</param>
        /// <param name="filter">查询条件</param>
        /// <param name="sort">排序字段</param>
        /// <returns></returns>
        public DataTable GetToDoList(int start, int end, string userId, string filter, string sort)
        {
            // Uses the same TEMPCON and TEMP as the consign-aware overload but has no branch
            // choice, so it always returns the user's own rows plus the delegated-in rows. filter
            // goes into TEMP through {4} and the page range through {3}.
            string strallCondition = @"WITH TEMPCON AS
                        (
                        SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
                        ),
                        TEMP AS
                        (
                        SELECT W.PROCESSSTATUS,W.PROCESSINSTANCEID,W.PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,W.PROCESSINSTANCENAME,W.PROCESSNAME,W.CREATORORGANIZATIONNAME,W.CREATORNAME,W.CREATORID,
                        P.ALERTTIMES,P.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.RECEIVEDATETIME,P.READDATETIME,P.PARTID,P.PARTNAME,P.ActivityId,P.PartOrganizationId,P.PartOrganizationName,W.PACKAGENAME,W.PROCESSID,W.BUSINESSID,W.CREATORORGANIZATIONID
                        ,(SELECT P.PartId FROM WorkflowAttentionMapping WHERE processInstanceId=W.processInstanceId AND UserId={0}) Attention,P.ParentInstanceId
                        FROM PROCESSACTIVITYINSTANCE P,WORKFLOWPROCESSINSTANCE W WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
                        AND P.ACTIVITYSTATUS=1 {4}
                        )
                        SELECT * FROM (SELECT {2}* FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0}
                        UNION 
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                        ) TEMPUNION) TEMPRUNUMUNIU WHERE 1=1 {3}";

            if (string.IsNullOrEmpty(sort))
                sort = " ORDER BY PRIORITYLEVEL DESC,RECEIVEDATETIME DESC";

            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0", " ROW_NUMBER() Over(" + sort + ") as 'ROWNUM',", "AND ROWNUM>=" + start + "AND ROWNUM<=" + end, filter);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE", " ROW_NUMBER() Over(" + sort + ") RNUM,TEMPUNION.", "AND RNUM>=" + start + " AND RNUM<=" + end, filter);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(NOW(),STARTDATE)>=0 AND DATEDIFF(NOW(),ENDDATE)<=0", " ROW_NUMBER() Over(" + sort + ") AS ROWNUM,TEMPUNION.", " AND ROWNUM>=" + start + " AND ROWNUM<=" + end, filter);
            }

            // sort is appended after the outer WHERE on every dialect, so the page comes back in
            // the same order that was used for numbering.
            strallCondition += sort;

            DbCommand cmdAll = AppConfig.WorkflowDataBase.GetSqlStringCommand(strallCondition);
            Database dbAll = AppConfig.WorkflowDataBase;
            // The id is bound as given, not upper-cased.
            dbAll.AddInParameter(cmdAll, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId);
            return DataBaseExtend.ExecuteScopeDataSet(dbAll, cmdAll).Tables[0];
        }

        /// <summary>
        /// 取得系统工作项
        /// </summary> 
        /// <param name="topNum">返回的最大条数</param>
        /// <param name="userId">用户标识</param>
        /// <param name="filter">查询条件</param>
        /// <param name="sort">排序字段</param>
        /// <returns></returns>
        public DataTable GetToDoList(int topNum, string userId, string filter, string sort)
        {
            // Top-N list of own and delegated-in items. Compared with the consign-aware overload,
            // its TEMP adds AlertInterval and has no Attention column. The limit follows the same
            // TOP, ROWNUM and LIMIT pattern per dialect.
            string strallCondition = @"WITH TEMPCON AS
                        (
                        SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
                        ),
                        TEMP AS
                        (
                        SELECT W.PROCESSSTATUS,W.PROCESSINSTANCEID,W.PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,W.PROCESSINSTANCENAME,W.PROCESSNAME,W.CREATORORGANIZATIONNAME,W.CREATORNAME,W.CREATORID,
                        P.ALERTTIMES,P.AlertInterval,P.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.RECEIVEDATETIME,P.READDATETIME,P.PARTID,P.PARTNAME,P.ActivityId,P.PartOrganizationId,P.PartOrganizationName,W.PACKAGENAME,W.PROCESSID,W.BUSINESSID,W.CREATORORGANIZATIONID,P.ParentInstanceId
                        FROM PROCESSACTIVITYINSTANCE P,WORKFLOWPROCESSINSTANCE W WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
                        AND P.ACTIVITYSTATUS=1 
                        )
                        SELECT {2} * FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0}
                        UNION 
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                        ) TEMPUNION WHERE 1=1 {3}";

            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0", "TOP " + topNum, string.Empty);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE", string.Empty, "AND ROWNUM<=" + topNum);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MySql 的条数限制(LIMIT)放在排序之后
                strallCondition = string.Format(strallCondition, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(NOW(),STARTDATE)>=0 AND DATEDIFF(NOW(),ENDDATE)<=0", string.Empty, string.Empty);
            }
            // filter and sort follow the same raw-SQL rules as in the consign-aware overload:
            // filter comes after WHERE 1=1 and starts with AND, and sort is a full ORDER BY
            // clause.
            if (!string.IsNullOrEmpty(filter))
            {
                strallCondition += filter;
            }
            if (!string.IsNullOrEmpty(sort))
            {
                strallCondition += sort;
            }
            else
            {
                strallCondition += " ORDER BY PRIORITYLEVEL DESC,RECEIVEDATETIME DESC";
            }
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strallCondition += " LIMIT " + topNum;
            }

            DbCommand cmdAll = AppConfig.WorkflowDataBase.GetSqlStringCommand(strallCondition);
            Database dbAll = AppConfig.WorkflowDataBase;
            // userId is bound as given here, while the consign-aware overload upper-cases it.
            dbAll.AddInParameter(cmdAll, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId);
            return dbAll.ExecuteDataSet(cmdAll).Tables[0];
        }

        public DataTable GetWorkflowAttentionList(Guid prcInstId, string userId)
        {
            // Both criteria are optional. Guid.Empty skips the instance test and a null or empty
            // userId skips the user test, so with neither the whole mapping table is returned. The
            // text and the parameters are added under identical conditions, so every marker has a
            // bound value.
            string strCommand = "SELECT * FROM WorkflowAttentionMapping WHERE 1=1 ";
            StringBuilder strQuery = new StringBuilder();
            if (prcInstId != Guid.Empty)
            {
                string strPrcInstId = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "prcInstId";
                strQuery.AppendFormat(" AND ProcessInstanceId={0}", strPrcInstId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                string strUserId = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "userId";
                strQuery.AppendFormat(" AND UserId={0}", strUserId);
            }
            strCommand += strQuery;
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            if (prcInstId != Guid.Empty)
            {
                string strPrcInstId = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "prcInstId";
                AppConfig.WorkflowDataBase.AddInParameter(cmd, strPrcInstId, DbType.String, SqlDialectFactory.ConvertGuidToId(prcInstId));
            }
            if (!string.IsNullOrEmpty(userId))
            {
                string stUserId = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "userId";
                AppConfig.WorkflowDataBase.AddInParameter(cmd, stUserId, DbType.String, userId);
            }
            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 取得已办事项
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="prcStatus">流程状态:0表示正常结束，1表示正在运行</param>
        /// <param name="filter">过滤查询的条件</param>
        /// <returns>已阅事项列表</returns>
        public DataTable GetDoneTaskList(Guid userId, int prcStatus, string filter)
        {
            // Fixed form of the done list: activity statuses 5, 7 and 16, the user as participant
            // or deputy, and a limit of 100. It applies the same negative-prcStatus rule and the
            // same dialect wrapping as the six-argument overload.
            string strPrcStatus = Convert.ToString(prcStatus);
            if (prcStatus < 0)
                strPrcStatus = "1,2,7";

            string strCommand = @"SELECT TOP 100 PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                          CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE,FORMID,
                          (SELECT MAX(FINISHDATETIME) FROM PROCESSACTIVITYINSTANCE P WHERE PROCESSINSTANCEID=WORKFLOWPROCESSINSTANCE.PROCESSINSTANCEID 
                          AND FINISHDATETIME IS NOT NULL  AND (P.PARTID={0} OR P.DEPUTYID={0})) PROLASTRUNDATE
                          FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS IN(" + strPrcStatus + @") AND (PROCESSINSTANCEID IN (
                          SELECT DISTINCT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN(5,7,16) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                          OR PROCESSINSTANCEID IN (SELECT DISTINCT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={1}))";

            // Oracle has no TOP, so the query is wrapped, sorted by LASTRUNDATE inside and cut to
            // 100 with ROWNUM outside.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {

                strCommand = @"SELECT * FROM(SELECT PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                        CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE,FORMID,
                        (SELECT MAX(FINISHDATETIME) FROM PROCESSACTIVITYINSTANCE P WHERE PROCESSINSTANCEID=WORKFLOWPROCESSINSTANCE.PROCESSINSTANCEID 
                        AND FINISHDATETIME IS NOT NULL  AND (P.PARTID={0} OR P.DEPUTYID={0})) PROLASTRUNDATE
                        FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS IN(" + strPrcStatus + @") AND (PROCESSINSTANCEID IN (
                        SELECT DISTINCT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN(5,7,16) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                        OR PROCESSINSTANCEID IN (SELECT DISTINCT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={1})) ORDER BY LASTRUNDATE DESC) WHERE ROWNUM<=100";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strCommand = @"SELECT PROCESSSTATUS,PROCESSINSTANCEID,PRIORITYLEVEL,SECRETLEVEL,PROCESSINSTANCENAME,PROCESSNAME,
                          CREATORORGANIZATIONNAME,CREATORNAME,CREATORID,PACKAGENAME,PROCESSID,STARTDATETIME,LASTRUNDATE,FORMID,
                          (SELECT MAX(FINISHDATETIME) FROM PROCESSACTIVITYINSTANCE P WHERE PROCESSINSTANCEID=WORKFLOWPROCESSINSTANCE.PROCESSINSTANCEID 
                          AND FINISHDATETIME IS NOT NULL  AND (P.PARTID={0} OR P.DEPUTYID={0})) PROLASTRUNDATE
                          FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSSTATUS IN(" + strPrcStatus + @") AND (PROCESSINSTANCEID IN (
                          SELECT DISTINCT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE P WHERE P.ACTIVITYSTATUS IN(5,7,16) AND (P.PARTID={0} OR P.DEPUTYID={0}))
                          OR PROCESSINSTANCEID IN (SELECT DISTINCT OBJECTID FROM PORTALOBJECTTRACK WHERE USERID={0} AND TRACKTYPE={1}))";
            }

            // filter is appended raw and must start with AND. On Oracle it follows the WHERE
            // ROWNUM<=100 of the wrapper.
            if (!string.IsNullOrEmpty(filter))
            {
                strCommand += filter;
            }

            if (SqlDialectFactory.DBDialectInstance.SqlDialectType != SqlType.Oracle)
            {
                strCommand = strCommand + " ORDER BY LASTRUNDATE DESC";
            }
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strCommand = strCommand + " LIMIT 100";
            }
            // {0}→PARTID and {1}→TRACKTYPE, bound below with TRACKTYPE fixed at 0.
            strCommand = SqlDialectFactory.DBDialectInstance.FormatSql(strCommand, "PARTID", "TRACKTYPE");

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            Database db = AppConfig.WorkflowDataBase;
            db.AddInParameter(cmd, "PARTID", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            db.AddInParameter(cmd, "TRACKTYPE", DbType.Int16, 0);
            return db.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取流程已经处理完毕的事项ID
        /// </summary>
        /// <param name="prcId">流程实例标识</param>
        /// <param name="userId">用户标识</param>
        /// <returns>已经处理完毕的事项ID</returns>
        public DataTable GetWorkflowDoneActvities(Guid prcId, Guid userId)
        {
            // Returns the user's rows of one instance in activity statuses 5, 7 and 16, as
            // participant or deputy, newest received first; {0}→partId and {1}→prcId.
            string strCmd = @"SELECT W.PROCESSINSTANCEID,W.PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,P.PARTID,P.PARTNAME, P.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.READDATETIME,P.DEPUTYID,P.DEPUTYNAME,W.PACKAGENAME,W.PROCESSID,P.FINISHDATETIME,P.EXTENDEDATTRIBUTE FROM PROCESSACTIVITYINSTANCE P,WORKFLOWPROCESSINSTANCE W WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID  AND P.ACTIVITYSTATUS IN(5,7,16) AND (P.PARTID={0} OR P.DEPUTYID={0}) AND W.PROCESSINSTANCEID={1} ORDER BY RECEIVEDATETIME DESC";
            strCmd = SqlDialectFactory.DBDialectInstance.FormatSql(strCmd, "partId", "prcId");
            Database db = AppConfig.WorkflowDataBase;
            DbCommand cmd = db.GetSqlStringCommand(strCmd);
            db.AddInParameter(cmd, "partId", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            db.AddInParameter(cmd, "prcId", DbType.String, SqlDialectFactory.ConvertGuidToId(prcId));
            return db.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 参与过的流程
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="filter">查询条件</param>
        /// <returns>参与过的流程表</returns>
        public DataTable GetParticipatedProcess(Guid userId, string filter)
        {
            // Returns processes with status 7 in which the user had an activity as participant or
            // deputy, or received a forward. There is no row limit and no order. filter is
            // appended after the trailing space and must start with AND.
            string strCommand = string.Format(@"SELECT P.PROCESSINSTANCEID,P.PROCESSINSTANCENAME,'' AS EXTITLE,CREATORNAME,CREATORORGANIZATIONNAME,
                           P.STARTDATETIME,P.FINISHDATETIME FROM WORKFLOWPROCESSINSTANCE P WHERE (P.PROCESSINSTANCEID IN 
                           (SELECT PROCESSINSTANCEID FROM PROCESSACTIVITYINSTANCE A WHERE A.PARTID={0} OR A.DEPUTYID={0})
                           OR P.PROCESSINSTANCEID IN (SELECT PROCESSINSTANCEID FROM ActivityInstanceForward WHERE ReceiveUserId={0}))
                           AND P.PROCESSSTATUS=7 ", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            if (!string.IsNullOrEmpty(filter))
            {
                strCommand = strCommand + filter;
            }
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 设置任务已阅读
        /// </summary>
        /// <param name="actInstId">环节实例标识</param>
        public static void SetTaskRead(Guid actInstId)
        {
            // The READDATETIME IS NULL test keeps the first read time, so a second call finds no
            // row to update. The time comes from the application clock, unlike SetForwardRead,
            // which uses the database clock.
            string strCommand = @"UPDATE PROCESSACTIVITYINSTANCE SET READDATETIME={1} WHERE ACTIVITYINSTANCEID={0} AND READDATETIME IS NULL";
            strCommand = string.Format(strCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, SqlDialectFactory.DBDialectInstance.GetParameterFlag("readTime"));
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            Database db = AppConfig.WorkflowDataBase;
            db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(actInstId));
            // GetParameterFlag("readTime") supplies both the marker in the text and the parameter
            // name, so the two stay in step.
            db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.GetParameterFlag("readTime"), DbType.DateTime, DateTime.Now);
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// For each activity that GetJoinActivities returns for the current one, collects the rows
        /// of the sequence in which that activity was completed. The current id has to exist in the
        /// loaded instance; otherwise row is null and the next line throws NullReferenceException.
        /// </summary>
        public List<DataRow> GetJoinActivitiesInstance(Guid processInstanceId, Guid currentTaskInstId)
        {
            WorkflowProcessManager mgr = new WorkflowProcessManager(processInstanceId, currentTaskInstId);
            mgr.OpenWorkflowProcess();

            ProcessActivityInstanceRow row = mgr.WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(Convert.ToString(currentTaskInstId));
            string actId = row.ActivityId;
            // Nullable set id and level code become null, so the lookups below can tell "none"
            // apart from a stored value.
            string actSetId = row.IsActivitySetIdNull() ? null : row.ActivitySetId;
            string actLevelCode = row.IsActivityLevelCodeNull() ? null : row.ActivityLevelCode;

            //获取当前所有未完成环节源子节点
            ProcessActivityInstanceDataTable actInstTbl = mgr.WorkflowProcessInstance.ProcessActivityInstance;
            Activities joinActivities = mgr.WorkflowProcess.GetJoinActivities(actSetId, actId, false);
            List<DataRow> dataRows = new List<DataRow>();
            foreach (Activity actSqc in joinActivities)
            {
                ProcessActivityInstanceRow[] fromRows = null;
                if (actLevelCode == null)
                {
                    // Finds Completed rows of that activity. When the current row has an
                    // ActivityLevelCode, the match is also restricted to that level code.
                    fromRows = (ProcessActivityInstanceRow[])(actInstTbl.Select("ActivityStatus=" + ActivityStatus.Completed.GetHashCode() + " AND ActivityId='" + actSqc.Id + "'"));
                }
                else
                {
                    fromRows = (ProcessActivityInstanceRow[])(actInstTbl.Select("ActivityStatus=" + ActivityStatus.Completed.GetHashCode() + " AND ActivityLevelCode='" + actLevelCode + "' AND ActivityId='" + actSqc.Id + "'"));
                }
                if (fromRows != null && fromRows.Length != 0)
                {
                    //取当前活动的同步活动实例数据
                    DataRow[] tempRows = actInstTbl.Select("ActivitySequenceId='" + fromRows[0].ActivitySequenceId + "'");
                    foreach (DataRow dataRow in tempRows)
                    {
                        dataRows.Add(dataRow);
                    }
                }
            }
            return dataRows;
        }

        #region 工作登记取消

        /// <summary>
        /// 取得工作登记的信息
        /// </summary>
        /// <param name="userId">经办人标识</param>
        /// <param name="bizId">相关业务编号</param>
        public DataTable GetTodoInst(string userId, string bizId)
        {
            // bizId has to be a GUID. It is reparsed and put into the filter in the
            // ConvertGuidToId form, and then the 200-row default to-do list is filtered on
            // BusinessId. A non-GUID value throws FormatException before any query runs.
            bizId = SqlDialectFactory.ConvertGuidToId(new Guid(bizId));
            string filter = string.Format(" AND BusinessId='{0}'", bizId);
            return this.GetToDoList(userId, filter);
        }

        /// <summary>
        /// 取得工作登记的信息
        /// </summary>
        /// <param name="userId">经办人标识</param>
        /// <param name="bizId">相关业务编号</param>
        public DataTable GetDoneInst(string userId, string bizId)
        {
            bizId = SqlDialectFactory.ConvertGuidToId(new Guid(bizId));
            // TEMP gathers the user's Completed activities on processes with this business id
            // whose status is not 3 or 20. The outer query keeps, for each process, only the rows
            // whose FINISHDATETIME equals that process's latest one. Example: rows finished at
            // 10:00 and 11:00 for one process → only the 11:00 row; two rows tied at 11:00 → both.
            string sql = @"WITH TEMP AS (
                                SELECT P.PROCESSINSTANCENAME,P.LASTRUNDATE,P.CREATORNAME,P.CREATORORGANIZATIONNAME,
                                A.ACTIVITYINSTANCEID,P.PROCESSINSTANCEID,A.ACTIVITYSTATUS,A.FINISHDATETIME,
                                P.FORMID,A.ACTIVITYNAME,P.STARTDATETIME
                                FROM DBO.WORKFLOWPROCESSINSTANCE P 
                                INNER JOIN DBO.PROCESSACTIVITYINSTANCE A 
                                ON P.PROCESSINSTANCEID=A.PROCESSINSTANCEID
                                WHERE ACTIVITYSTATUS = {0}
                                AND P.BUSINESSID='{1}' AND P.PROCESSSTATUS NOT IN ({2},{3})
                                AND A.PartId={4})
                                SELECT * FROM TEMP P WHERE EXISTS(
                                SELECT PROCESSINSTANCEID  FROM TEMP T GROUP BY PROCESSINSTANCEID 
                                HAVING MAX(FINISHDATETIME)=P.FINISHDATETIME AND P.PROCESSINSTANCEID=T.PROCESSINSTANCEID )
                                ORDER BY LASTRUNDATE DESC";
            // {0} is the Completed value, {1} the business id, {2} and {3} the literal statuses 3
            // and 20, and {4} the user marker. SQL Server and Oracle quote the converted business
            // id into the text, while MySQL keeps it as a bound parameter.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                sql = string.Format(sql, (int)ActivityStatus.Completed,
                bizId, 3, 20, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                sql = string.Format(sql, (int)ActivityStatus.Completed,bizId, 
                    3, 20, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MySql 没有 DBO 架构；业务编号按参数传入
                sql = string.Format(sql.Replace("DBO.", string.Empty).Replace("'{1}'", "{1}"), (int)ActivityStatus.Completed,
                    SqlDialectFactory.DBDialectInstance.GetParameterFlag("bizId"), 3, 20, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            }
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            // A null userId becomes an empty string rather than a null parameter; otherwise the id
            // is bound as given.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId ?? string.Empty);
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.GetParameterFlag("bizId"), DbType.String, bizId);
            }
            return AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0];
        }
        #endregion

        /// <summary>
        /// 回退活动到当前的角色步骤
        /// </summary>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <param name="activityInstanceId">当前活动实例标识</param>
        /// <returns>需要回退的步骤集合</returns>
        public List<Activity> RollbackTask(Guid processInstanceId, Guid activityInstanceId)
        {
            // Reopens the current step after the steps that follow it. Once the checks pass, it
            // suspends the running rows of the next activities, adds fresh running rows for the
            // current step, saves once and runs the Rollback plugins. It returns the suspended
            // activities, an empty list when none was running.
            List<Activity> rollbackActivities = null;
            using (WorkflowProcessManager mgr = new WorkflowProcessManager(processInstanceId, activityInstanceId))
            {
                mgr.OpenWorkflowProcess();
                string strActivityInst = SqlDialectFactory.ConvertGuidToId(activityInstanceId);

                //检查合法性
                WorkflowProcessInstanceRow wkProcInstRow = mgr.WorkflowProcessInstance.WorkflowProcessInstance[0];
                // Each validation failure throws WorkflowRollbackException before anything is
                // changed, so a refused rollback leaves the loaded tables untouched.
                if (wkProcInstRow.ProcessStatus == (short)ProcessTypeStatus.Completed)
                {
                    throw new WorkflowRollbackException("流程已经结束!", new Exception("ProcessTypeStatus.Completed"));
                }

                ProcessActivityInstanceRow currentActivityRow = mgr.WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(strActivityInst);
                if (currentActivityRow == null)
                    throw new WorkflowRollbackException("当前环节不存在。", new Exception("currentActivityRow=null"));
                if (!(currentActivityRow.ActivityStatus == (short)ActivityStatus.Completed))
                    throw new WorkflowRollbackException("当前环节没有完成。", new Exception("ActivityStatus Not Completed"));
                string curActId = currentActivityRow.ActivityId;
                string curActSetId = currentActivityRow.IsActivitySetIdNull() ? null : currentActivityRow.ActivitySetId;
                string curActLevelCode = currentActivityRow.IsActivityLevelCodeNull() ? null : currentActivityRow.ActivityLevelCode;
                string curActSeqId = currentActivityRow.ActivitySequenceId;
                ProcessActivityInstanceDataTable actInstTbl = mgr.WorkflowProcessInstance.ProcessActivityInstance;
                // GetSplitActivities gives the activities the current one leads to. When the
                // current row has an ActivityLevelCode, every row lookup below is restricted to
                // that level.
                Activities workActs = mgr.WorkflowProcess.GetSplitActivities(curActSetId, curActId);
                rollbackActivities = new List<Activity>(workActs.Count);
                foreach (Activity actSqc in workActs)
                {
                    ProcessActivityInstanceRow[] toRows = null;
                    if (curActLevelCode == null)
                    {
                        toRows = (ProcessActivityInstanceRow[])(actInstTbl.Select("ActivityStatus<>" + ActivityStatus.Running.GetHashCode()
                            + " AND ActivityId='" + actSqc.Id + "'"));
                    }
                    else
                    {
                        toRows = (ProcessActivityInstanceRow[])(actInstTbl.Select("ActivityStatus<>" + ActivityStatus.Running.GetHashCode()
                            + " AND ActivityLevelCode='" + curActLevelCode + "' AND ActivityId='" + actSqc.Id + "'"));
                    }
                    if (toRows != null && toRows.Length != 0)
                    {
                        // Refuses when a target already has a non-running row received later than
                        // the current row. Example: current row received at 09:00, target row
                        // received at 10:00 and completed → CompareTo gives -1 and the rollback is
                        // refused. Only the first matching row is compared.
                        int nResult = currentActivityRow.ReceiveDateTime.CompareTo(toRows[0].ReceiveDateTime);
                        if (nResult < 0)
                            throw new WorkflowRollbackException("目标步骤已经完成或在活动中,不能撤回!", new Exception(toRows[0].ActivityName));
                    }
                }

                foreach (Activity actSqc in workActs)
                {
                    ProcessActivityInstanceRow[] earlierRows = null;
                    if (curActLevelCode == null)
                    {
                        earlierRows = (ProcessActivityInstanceRow[])(actInstTbl.Select("ActivityStatus=" + ActivityStatus.Running.GetHashCode() +
                            " AND ActivityId='" + actSqc.Id + "'"));
                    }
                    else
                    {
                        earlierRows = (ProcessActivityInstanceRow[])(actInstTbl.Select("ActivityStatus=" + ActivityStatus.Running.GetHashCode() + " AND ActivityLevelCode='" + curActLevelCode
                            + "' AND ActivityId='" + actSqc.Id + "'"));
                    }
                    // Each running row of a target is suspended with a finish time of now. The
                    // activity itself enters the result once, stamped with the instance and
                    // sequence ids of its first running row; these are the Activity objects
                    // GetSplitActivities returned, modified in place.
                    foreach (ProcessActivityInstanceRow earlierRow in earlierRows)
                    {
                        if (rollbackActivities.IndexOf(actSqc) == -1)
                        {
                            actSqc.ActivityInstanceId = earlierRow.ActivityInstanceId;
                            actSqc.ActivitySequenceId = earlierRow.ActivitySequenceId;
                            rollbackActivities.Add(actSqc);
                        }
                        earlierRow.ActivityStatus = (short)ActivityStatus.Suspended;
                        earlierRow.FinishDateTime = DateTime.Now;
                    }
                }

                //更改相应环节状态为暂停
                ProcessActivityInstanceRow[] activityInstanceRows = null;
                // Nothing is written when no target was running, because the suspensions above
                // only happen for rows that also put an activity into the list.
                if (rollbackActivities.Count > 0)
                {
                    // Deliver status comes from a separate database query, so it shows the stored
                    // state, not the in-memory edits made above.
                    DataTable teb=this.GetTaskExtendData(processInstanceId);
                    // Every row of the current step's sequence is recreated, which reopens the
                    // step for all of its participants. Rows whose extend record has DeliverStatus
                    // 0 or 2 are skipped.
                    activityInstanceRows = (ProcessActivityInstanceRow[])actInstTbl.Select("ActivitySequenceId='" + curActSeqId + "'");
                    // All recreated rows share this one new sequence id. Each gets a new instance
                    // id and a receive time of now; participant, organisation, set and level
                    // fields are copied, the nullable ones only when present.
                    string curActSeqGuid = SqlDialectFactory.ConvertGuidToId(System.Guid.NewGuid());
                    foreach (ProcessActivityInstanceRow actInstRow in activityInstanceRows)
                    {
                        if (teb.Select("ActivityInstanceId='" + actInstRow.ActivityInstanceId +
                            "' And (DeliverStatus=0 Or DeliverStatus=2)").Length != 0)
                        {
                            continue;
                        }
                        ProcessActivityInstanceRow newActInstRow = mgr.WorkflowProcessInstance.ProcessActivityInstance.NewProcessActivityInstanceRow();
                        newActInstRow.ActivityId = actInstRow.ActivityId;
                        newActInstRow.ActivityName = actInstRow.ActivityName;
                        newActInstRow.ProcessInstanceId = actInstRow.ProcessInstanceId;
                        newActInstRow.ActivityInstanceId = SqlDialectFactory.ConvertGuidToId(System.Guid.NewGuid());
                        newActInstRow.ActivitySequenceId = curActSeqGuid;
                        newActInstRow.ActivityStatus = (short)ActivityStatus.Running;
                        newActInstRow.PartId = actInstRow.PartId;
                        newActInstRow.PartName = actInstRow.PartName;
                        if (!actInstRow.IsActivitySetIdNull())
                            newActInstRow.ActivitySetId = actInstRow.ActivitySetId;
                        if (!actInstRow.IsActivitySetInstanceIdNull())
                            newActInstRow.ActivitySetInstanceId = actInstRow.ActivitySetInstanceId;
                        if (!actInstRow.IsActivityLevelCodeNull())
                            newActInstRow.ActivityLevelCode = actInstRow.ActivityLevelCode;
                        newActInstRow.ActivityType = actInstRow.ActivityType;
                        newActInstRow.PartOrganizationId = actInstRow.PartOrganizationId;
                        newActInstRow.PartOrganizationName = actInstRow.PartOrganizationName;
                        newActInstRow.BaseOrganizationId = actInstRow.BaseOrganizationId;
                        newActInstRow.ReceiveDateTime = DateTime.Now;
                        mgr.WorkflowProcessInstance.ProcessActivityInstance.AddProcessActivityInstanceRow(newActInstRow);
                    }
                    teb.Dispose();
                    // One Save writes the suspended rows and the new rows together.
                    mgr.Save();

                    // The event source is the reopened current activity, carrying its old instance
                    // and sequence ids. Plugins receive the suspended activities through
                    // RollbackActivities and run only after the save.
                    Activity source = new Activity(currentActivityRow.ActivityId, currentActivityRow.ActivityName);
                    var receives = new string[] { mgr.WorkflowProcess.Id };
                    source.ActivityInstanceId= currentActivityRow.ActivityInstanceId;
                    source.ActivitySequenceId = currentActivityRow.ActivitySequenceId;
                    ActivityEventContext actEvent = new ActivityEventContext()
                    {
                        BusinessId = mgr.BusinessId,
                        Process = mgr.WorkflowProcess,
                        XPDLAction = XPDLAction.Rollback,
                        EventTransaction = this.GeneralTransaction,
                        RollbackActivities = rollbackActivities,
                        CurActName = currentActivityRow.ActivityName,
                        TarActName = source.Name,
                        User = this.CurrentUser
                    };
                    PluginFactory.ExecutePlugin(receives, EventRuleType.ActivityEvent, source, actEvent);
                    PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, source, actEvent);
                }
            }
            return rollbackActivities;
        }

        /// <summary>
        /// Fetches the listed columns for the given activity ids through SqlDialectDapper, with the
        /// whole array bound as the single value id after IN.
        /// </summary>
        public static List<ActivityInstance> GetActivityInstance(string[] actInstId)
        {
            string sql = AppConfig.WfDBDialect.FormatSql(@"SELECT PROCESSINSTANCEID,ActivityInstanceId,ActivityStatus,WorkTime,PreAlert FROM ProcessActivityInstance WHERE ActivityInstanceId In {0}",
                "id");
            var result = SqlDialectDapper.Query<ActivityInstance>(AppConfig.WfDBDialect, sql, new { id = actInstId });
            return result.ToList();
        }

        /// <summary>
        /// 取得任务并根据特定的将领域的名称区分相同角色的所有活动
        /// </summary>
        public static T GetActivity<T>(string prcInstId, string[] parentActInstId)
        {
            // T selects the result shape. With parent ids the query reads the children of those
            // parents; otherwise it reads all rows of the process. Dictionary<string,int> maps
            // each parent id to the number of its Running children, comparing ids
            // case-insensitively and counting a repeated parent once. List<ActivityInstance>
            // returns the rows as read. Any other T yields (T)null, which throws for a value type.
            string sql = null;
            object obj = null;
            List<ActivityInstance> actInstList = null;
            sql = "Select ParentInstanceId,ActivityInstanceId,ActivityName,ActivityStatus,PartId,PartName,ReceiveDateTime,FinishDateTime From ProcessActivityInstance";
            Type type = typeof(T);
            if (parentActInstId != null && parentActInstId.Length != 0)
            {
                sql += " Where ParentInstanceId In {0}";
                sql = AppConfig.WfDBDialect.FormatSql(sql, "id");
                actInstList = SqlDialectDapper.Query<ActivityInstance>(AppConfig.WfDBDialect, sql, new { id = parentActInstId }).ToList();
            }
            else
            {
                sql += " Where ProcessInstanceId={0}";
                sql = AppConfig.WfDBDialect.FormatSql(sql, "id");
                actInstList = SqlDialectDapper.Query<ActivityInstance>(AppConfig.WfDBDialect, sql, new { id = prcInstId }).ToList(); 
            }
            if (type == typeof(Dictionary<string, int>))
            {
                Dictionary<string, int> actCount = new Dictionary<string, int>();
                // This shape needs parentActInstId: a null array makes the foreach throw, and an
                // empty one returns an empty dictionary after reading the whole process.
                foreach (string parentId in parentActInstId)
                {
                    List<ActivityInstance> instances = actInstList.FindAll(delegate (ActivityInstance a)
                    {
                        return string.Compare(a.ParentInstanceId, parentId, true) == 0 && a.ActivityStatus == (short)ActivityStatus.Running;
                    });
                    if (!actCount.ContainsKey(parentId))
                    {
                        actCount.Add(parentId, instances.Count);
                    }
                }
                obj = actCount;
            }
            else if (type == typeof(List<ActivityInstance>))
            {
                obj = actInstList;
            }
            return (T)obj;
        }

        public static T GetResponseActivity<T>(string prcInstId, string[] parentActInstId)
        {
            string sql = null;
            object obj = null;
            List<ActivityInstance> actInstList = null;
            sql = "Select ParentInstanceId,ActivityInstanceId,ProcessInstanceId,ActivityName,ActivityStatus,PartId,PartName,ReceiveDateTime,FinishDateTime From ProcessActivityInstance";
            Type type = typeof(T);
            if (parentActInstId != null && parentActInstId.Length != 0)
            {
                // Works like GetActivity but reads only ActivityType 'Response' rows and adds
                // ProcessInstanceId to the columns.
                sql += " Where ParentInstanceId In {0} And ActivityType='Response'";
                sql = AppConfig.WfDBDialect.FormatSql(sql, "id");
                actInstList = SqlDialectDapper.Query<ActivityInstance>(AppConfig.WfDBDialect, sql, new { id = parentActInstId }).ToList();
            }
            else
            {
                sql += " Where ProcessInstanceId={0} And ActivityType='Response'";
                sql = AppConfig.WfDBDialect.FormatSql(sql, "id");
                actInstList = SqlDialectDapper.Query<ActivityInstance>(AppConfig.WfDBDialect, sql, new { id = prcInstId }).ToList();
            }
            if (type == typeof(Dictionary<string, int>))
            {
                Dictionary<string, int> actCount = new Dictionary<string, int>();
                foreach (string parentId in parentActInstId)
                {
                    List<ActivityInstance> instances = actInstList.FindAll(delegate (ActivityInstance a)
                    {
                        return string.Compare(a.ParentInstanceId, parentId, true) == 0 && a.ActivityStatus == (short)ActivityStatus.Running;
                    });
                    if (!actCount.ContainsKey(parentId))
                    {
                        actCount.Add(parentId, instances.Count);
                    }
                }
                obj = actCount;
            }
            else if (type == typeof(Dictionary<string, List<string>>))
            {
                // Dictionary<string, List<string>> gives, per parent, the count of running
                // responses as text, followed by the distinct participant names joined with 、 in
                // first-seen order. Example: running responses from X, Y, X → ["3", "X、Y"].
                Dictionary<string, List<string>> actCount = new Dictionary<string, List<string>>();
                foreach (string parentId in parentActInstId)
                {
                    List<ActivityInstance> instances = actInstList.FindAll(delegate (ActivityInstance a)
                    {
                        return string.Compare(a.ParentInstanceId, parentId, true) == 0 && a.ActivityStatus == (short)ActivityStatus.Running;
                    });
                    if (!actCount.ContainsKey(parentId))
                    {
                        List<string> result = new List<string>();
                        result.Add(instances.Count.ToString());
                        List<string> partNames = new List<string>();
                        foreach (ActivityInstance ins in instances)
                        {
                            if (!partNames.Contains(ins.PartName))
                            {
                                partNames.Add(ins.PartName);
                            }
                        }
                        string names = string.Join("、", partNames);
                        result.Add(names);
                        actCount.Add(parentId, result);
                    }
                }
                obj = actCount;
            }
            else if (type == typeof(List<ActivityInstance>))
            {
                obj = actInstList;
            }
            return (T)obj;
        }

        /// <summary>
        /// enable stores null in AlertInterval, which clears any interval; disable stores the text
        /// -1. The four-argument to-do list overload selects AlertInterval.
        /// </summary>
        public static void SetAlertFlag(bool enable, string actInstId)
        {
            string sql = AppConfig.WfDBDialect.FormatSql("Update ProcessActivityInstance Set AlertInterval={0} Where ActivityInstanceId={1}", "flag", "id");
            string val = enable ? null : "-1";
            SqlDialectDapper.Execute(AppConfig.WfDBDialect, sql, new { flag = val, id = actInstId });
        }

        public static bool DeleteTask(string actInstId)
        {
            // This batch is used for every dialect except MySQL, and the row's ActivityType
            // decides what happens. A Response row with ActivityStatus 1 is deleted outright. An
            // Implementation row is deleted only while its ActivitySequenceId still has more than
            // one status-1 row, so this method never removes the last one. Example: a sequence
            // with 3 such rows → the row is deleted and 2 remain; a sequence with 1 → nothing is
            // deleted and false is returned.
            string sql = AppConfig.WfDBDialect.FormatSql(@"Declare @actType varchar(36);
                                                           Declare @seqId varchar(36);
                                                           Declare @count int;
                                                           Select @actType=ActivityType From ProcessActivityInstance Where ActivityInstanceId={0}
                                                           If( @actType='Response') 
                                                           Begin
                                                                Delete From ProcessActivityInstance Where ActivityInstanceId={0} And ActivityStatus=1
                                                           End
                                                           Else If( @actType='Implementation') 
                                                           Begin
                                                               Select @seqId=ActivitySequenceId From ProcessActivityInstance Where ActivityInstanceId={0}
                                                               Select @count=count(*) From ProcessActivityInstance Where ActivitySequenceId=@seqId And ActivityStatus=1
                                                               If(@count>1) 
                                                               Begin
                                                                    Delete From ProcessActivityInstance Where ActivityInstanceId={0} And ActivityStatus=1
                                                               End
                                                           End", "id");
            // S.Cnt is the per-sequence count of status-1 rows. The left join leaves Response rows
            // deletable whatever S.Cnt holds.
            if (AppConfig.WfDBDialect.SqlDialectType == SqlType.MySql)
            {
                // 与上面相同：回复环节直接删除；办理环节只在同批次还有其他待办时删除
                sql = AppConfig.WfDBDialect.FormatSql(@"Delete P From ProcessActivityInstance P
                                                           Left Join (Select ActivitySequenceId,count(*) Cnt From ProcessActivityInstance Where ActivityStatus=1 Group By ActivitySequenceId) S
                                                           On P.ActivitySequenceId=S.ActivitySequenceId
                                                           Where P.ActivityInstanceId={0} And P.ActivityStatus=1
                                                           And (P.ActivityType='Response' Or (P.ActivityType='Implementation' And S.Cnt>1))", "id");
            }
            // Returns true only when Execute reports at least one affected row.
            return SqlDialectDapper.Execute(AppConfig.WfDBDialect, sql, new { id = actInstId }) > 0;
        }

        /// <summary>
        /// 催办用户待办
        /// </summary>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <param name="activityInstanceId">活动实例标识</param>
        public List<string> PressUserToDo(Guid processInstanceId, Guid activityInstanceId)
        {
            // Reloads the instance with SetWorkflowProcessData, then alerts every running row
            // received at or after the given activity. The given id has to exist; otherwise row is
            // null and the Select throws.
            List<string> retValue = new List<string>();
            using (WorkflowProcessManager mgr = new WorkflowProcessManager(processInstanceId, activityInstanceId))
            {
                //设置工作流行为对象
                mgr.SetWorkflowProcessData();

                ProcessActivityInstanceRow row = mgr.WorkflowProcessInstance.ProcessActivityInstance
                    .FindByActivityInstanceId(Convert.ToString(activityInstanceId));
                ProcessActivityInstanceDataTable tbProcAct = mgr.WorkflowProcessInstance.ProcessActivityInstance;
                // The cut-off is the given row's receive time written into the filter as text, so
                // rows received earlier are skipped even if they are still running. Example: given
                // row at 09:00 and running rows at 08:00 and 10:00 → the 09:00 row, if it is still
                // running, and the 10:00 row are alerted, but 08:00 is not.
                ProcessActivityInstanceRow[] alertRows= (ProcessActivityInstanceRow[])tbProcAct.Select("ReceiveDateTime>='" + row.ReceiveDateTime
                    + "' AND ActivityStatus=" + (short)ActivityStatus.Running);
                foreach (ProcessActivityInstanceRow currentActivityRow in alertRows)
                {
                    currentActivityRow.AlertDateTime = DateTime.Now;
                    // A null AlertTimes starts at 1; otherwise it goes up by one. AlertDateTime is
                    // set to now in both cases.
                    if (currentActivityRow.IsAlertTimesNull())
                    {
                        currentActivityRow.AlertTimes = 1;
                    }
                    else
                    {
                        currentActivityRow.AlertTimes += 1;
                    }
                    // Each alerted row adds an "ActivityName(PartName)" entry to the returned
                    // list.
                    retValue.Add(currentActivityRow.ActivityName + "(" + currentActivityRow.PartName + ")");
                }
                if (retValue != null)
                {
                    // Save writes the new alert counts and times before the event is raised.
                    mgr.Save();
                }

                if(OnPressUserToDo!=null)
                {
                    // Subscribers get the same rows that were just updated, while the manager is
                    // still open inside the using block.
                    OnPressUserToDo(alertRows);
                }
            }

            return retValue;
        }

        /// <summary>
        /// 回复发送人
        /// </summary>
        public static void ResponseToSender(string prcInstId, string actInstId)
        {
            // One batch marks the response activity with status 7 and a finish time of now, then
            // returns the parent activity's participant row, the response row itself and the
            // process name and form id, in that order. The UPDATE yields no result set, so the
            // three SELECTs arrive as Tables[0], [1] and [2]. MySQL gets the same text with
            // statement separators.
            string sql = AppConfig.WfDBDialect.FormatSql(@"Update ProcessActivityInstance Set ActivityStatus=7,FinishDateTime={1} Where ActivityInstanceId={0} 
                                         Select PartId,PartName,ActivityInstanceId,ProcessInstanceId,ActivityName From ProcessActivityInstance Where ActivityInstanceId In (Select ParentInstanceId From ProcessActivityInstance Where ActivityInstanceId={0})
                                         Select PartId,PartName,ActivityInstanceId,ProcessInstanceId,ActivityName From ProcessActivityInstance Where ActivityInstanceId={0}
                                         Select ProcessInstanceName,FormId From WorkflowProcessInstance Where ProcessInstanceId={2}", "id", "curDate", "prcInstId");
            if (AppConfig.WfDBDialect.SqlDialectType == SqlType.MySql)
            {
                sql = AppConfig.WfDBDialect.FormatSql(@"Update ProcessActivityInstance Set ActivityStatus=7,FinishDateTime={1} Where ActivityInstanceId={0};
                                         Select PartId,PartName,ActivityInstanceId,ProcessInstanceId,ActivityName From ProcessActivityInstance Where ActivityInstanceId In (Select ParentInstanceId From ProcessActivityInstance Where ActivityInstanceId={0});
                                         Select PartId,PartName,ActivityInstanceId,ProcessInstanceId,ActivityName From ProcessActivityInstance Where ActivityInstanceId={0};
                                         Select ProcessInstanceName,FormId From WorkflowProcessInstance Where ProcessInstanceId={2}", "id", "curDate", "prcInstId");
            }

            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            // The activity id is upper-cased; prcInstId is bound as given.
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "id", DbType.String, actInstId.ToUpper());
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "curDate", DbType.DateTime, DateTime.Now);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, "prcInstId", DbType.String, prcInstId);

            NotificationEventContext evCtx = new NotificationEventContext();
            evCtx.Type = NotifyEventType.WF_RESPONSE;
            using (DBTransScope trans = new DBTransScope())
            {
                trans.BeginTrans();
                try
                {
                    using (DataBaseExtend.ExecuteScopeDataSet(AppConfig.WorkflowDataBase, cmd))
                    {
                        DataTable tb = DataBaseExtend.ExecuteScopeDataSet(AppConfig.WorkflowDataBase, cmd).Tables[0];
                        // Tables[0] is the parent, so FromActInst is the sender being answered and
                        // ResponseActInst is the responding row. An empty table makes Rows[0]
                        // throw, which lands in the catch and rolls back.
                        evCtx.FromActInst = tb.Rows[0];
                        tb = DataBaseExtend.ExecuteScopeDataSet(AppConfig.WorkflowDataBase, cmd).Tables[1];
                        evCtx.ResponseActInst = tb.Rows[0];
                        tb = DataBaseExtend.ExecuteScopeDataSet(AppConfig.WorkflowDataBase, cmd).Tables[2];
                        evCtx.PrcInstName = Convert.ToString(tb.Rows[0]["ProcessInstanceName"]);
                        evCtx.FormId = Convert.ToString(tb.Rows[0]["FormId"]);
                    }
                    evCtx.EventTransaction = DBTransScope.DBTrans;
                    // The notification is pushed inside the transaction, before Commit, and gets
                    // DBTransScope.DBTrans, so a failing push rolls back the status update as
                    // well.
                    NotificationMgr.PushMsg(evCtx);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    // Any failure is rethrown wrapped, with the original exception as
                    // InnerException.
                    throw new Exception("回复事项出现错误。", ex);
                }
            }
        }

        #region 转发事项

        /// <summary>
        /// 设置转发已阅读
        /// </summary>
        /// <param name="forwardId">转发标识</param>
        public static void SetForwardRead(Guid forwardId)
        {
            // The read time comes from the database clock (SYSDATE, NOW() or GETDATE()), and
            // READDATETIME IS NULL keeps only the first read.
            string strCommand = string.Format(@"UPDATE ACTIVITYINSTANCEFORWARD SET READDATETIME={1} WHERE FORWARDID={0} AND READDATETIME IS NULL",
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                SqlType.Oracle == SqlDialectFactory.DBDialectInstance.SqlDialectType ? "SYSDATE" :
                SqlType.MySql == SqlDialectFactory.DBDialectInstance.SqlDialectType ? "NOW()" : "GETDATE()");
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            Database db = AppConfig.WorkflowDataBase;
            db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(forwardId));
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 获取转发事项列表
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="sqlWhere">Where条件</param>
        /// <returns>转发事项列表</returns>
        public DataTable GetForwardList(string userId, string sqlWhere)
        {
            // Returns up to 100 forwards to the user, read and unread, newest received first, on
            // processes whose status is neither 3 nor 0. sqlWhere is raw SQL placed before the
            // ORDER BY, so it must start with AND and may use the aliases a and w.
            string strCommand = string.Format(@"SELECT TOP 100 a.*,w.ProcessName FROM ACTIVITYINSTANCEFORWARD a JOIN WORKFLOWPROCESSINSTANCE w ON a.ProcessInstanceId=w.ProcessInstanceId WHERE w.PROCESSSTATUS<>3 AND w.PROCESSSTATUS<>0  AND RECEIVEUSERID={0}",
               SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            if (!string.IsNullOrEmpty(sqlWhere))
            {
                strCommand = strCommand + sqlWhere;
            }
            strCommand = strCommand + " ORDER BY RECEIVEDATETIME DESC";
            // Oracle wraps the query and cuts with ROWNUM after sorting, while MySQL uses LIMIT
            // 100 after the ORDER BY. Both branches rebuild the text from scratch.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                strCommand = string.Format(@"SELECT * FROM( SELECT a.*,w.ProcessName FROM ACTIVITYINSTANCEFORWARD a JOIN WORKFLOWPROCESSINSTANCE w ON a.ProcessInstanceId=w.ProcessInstanceId WHERE w.PROCESSSTATUS<>3 AND w.PROCESSSTATUS<>0 AND RECEIVEUSERID={0}",
               SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                if (!string.IsNullOrEmpty(sqlWhere))
                {
                    strCommand = strCommand + sqlWhere;
                }
                strCommand = strCommand + " ORDER BY RECEIVEDATETIME DESC) WHERE ROWNUM<=100";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strCommand = string.Format(@"SELECT a.*,w.ProcessName FROM ACTIVITYINSTANCEFORWARD a JOIN WORKFLOWPROCESSINSTANCE w ON a.ProcessInstanceId=w.ProcessInstanceId WHERE w.PROCESSSTATUS<>3 AND w.PROCESSSTATUS<>0 AND RECEIVEUSERID={0}",
               SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                if (!string.IsNullOrEmpty(sqlWhere))
                {
                    strCommand = strCommand + sqlWhere;
                }
                strCommand = strCommand + " ORDER BY RECEIVEDATETIME DESC LIMIT 100";
            }
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(strCommand);
            Database db = AppConfig.WorkflowDataBase;
            // The id is upper-cased, not parsed.
            db.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId.ToUpper());
            return db.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 文件转发
        /// </summary>
        /// <param name="forwardUsers">接收转发的人</param>
        /// <param name="processInstanceId">流程实例标识</param>
        /// <param name="activityInstanceId">活动实例标识</param>
        /// <param name="formid">表单标识</param>
        /// <param name="processInstanceName">流程实例名称</param>
        /// <param name="sendUserId">发送人标识</param>
        /// <param name="sendUserName">发送人名称</param>
        /// <param name="xpdlid">流程定义ID</param>
        /// <param name="extendId">扩展ID</param>
        public void ForwardForm(Users forwardUsers, Guid processInstanceId, Guid activityInstanceId, string formid, string processInstanceName, string sendUserId, string sendUserName, string xpdlid, string extendId = null)
        {
            // Writes one ACTIVITYINSTANCEFORWARD row per recipient in a single UpdateDataSet call,
            // then emails the recipients and runs the Forward plugins. An empty Users collection
            // writes nothing but still attempts the alert and runs the plugins.
            List<Dictionary<string, object>> alertUserIds = new List<Dictionary<string, object>>();
            WorkflowData wkData = new WorkflowData();
            string strPrcInstId = Convert.ToString(processInstanceId).ToUpper();
            string strActInstId = Convert.ToString(activityInstanceId).ToUpper();
            foreach (User user in forwardUsers)
            {
                ActivityInstanceForwardRow row = wkData.ActivityInstanceForward.NewActivityInstanceForwardRow();
                // Every row gets a new upper-cased ForwardId. The instance ids are the upper-cased
                // default text of the Guids, not the ConvertGuidToId form.
                row.ForwardId = Convert.ToString(Guid.NewGuid()).ToUpper();
                row.FormId = formid;
                row.ProcessInstanceId = strPrcInstId;
                row.ActivityInstanceId = strActInstId;
                row.SendUserId = sendUserId;
                row.SendUserName = sendUserName;
                row.ReceiveUserId = user.UserId;
                row.ReceiveUserName = user.UserName;
                row.ProcessInstanceName = processInstanceName;
                row.ReceiveDateTime = DateTime.Now;
                row.ExtendId = extendId;
                wkData.ActivityInstanceForward.Rows.Add(row);
                // For each recipient, the alert receives the activity, process, form, forward and
                // receiver ids of this forward row.
                Dictionary<string, object> extender = new Dictionary<string, object>();
                extender.Add("ActivityInstId", strActInstId);
                extender.Add("ProcessInstId", strPrcInstId);
                extender.Add("FormId", formid);
                extender.Add("ForwardId", row.ForwardId);
                extender.Add("ReceiveUserId", row.ReceiveUserId);
                alertUserIds.Add(extender);
            }
            // All new rows go to the database in this one call, before any notification is
            // attempted.
            AppConfig.WorkflowDataBase.UpdateDataSet(wkData, wkData.ActivityInstanceForward.TableName, wkData.ActivityInstanceForward.TableName);

            NotificationMgr notifyMgr = new NotificationMgr();
            // Any failure in the alert, including a sendUserId that is not a GUID, is swallowed.
            // The forward rows stay saved and the plugins still run.
            try
            {
                UserFactory userFacotry = new UserFactory();
                User sendUser = userFacotry.CreateUserById(new Guid(sendUserId));
                notifyMgr.SendForwardAlert(sendUser, processInstanceName, processInstanceName,
                    forwardUsers, MessageType.Email, alertUserIds);
            }
            catch (Exception)
            {
                //转发事项出现错误
            }

            // Follows the same plugin pattern as DeliverTask: a bare activity and process carrying
            // ids only, definition plugins gated by CanExeActivityPlugin for Forward, and global
            // plugins always run.
            Belbeto.XPDL.Standard.Activity tmpActivity = new Belbeto.XPDL.Standard.Activity
            {
                ActivityInstanceId = SqlDialectFactory.ConvertGuidToId(activityInstanceId)
            };
            WorkflowProcess process = new WorkflowProcess()
            {
                ProcessInstanceId = SqlDialectFactory.ConvertGuidToId(processInstanceId),
                Id = xpdlid
            };
            ActivityEventContext actEvent = new ActivityEventContext()
            {
                XPDLAction = XPDLAction.Forward,
                Process = process,
                EventTransaction = this.GeneralTransaction,
                User = this.CurrentUser
            };
            if (XPDLImplement.CanExeActivityPlugin(tmpActivity, XPDLAction.Forward))
            {
                var receives = new string[] { xpdlid };
                PluginFactory.ExecutePlugin(receives, EventRuleType.ActivityEvent, tmpActivity, actEvent);
            }
            PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, tmpActivity, actEvent);
        }

        #endregion
    }
}
