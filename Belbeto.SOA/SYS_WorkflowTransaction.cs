/*
 * Runs workflow and form-saving steps inside one database transaction per call, and caches
 * per-form creation settings read from the portal database. Each WorkflowTransaction method opens
 * a DBTransScope, gives the static DBTransScope.DBTrans to the WorkflowProcessManager, the
 * ITransactionObject or both, and calls their work methods in a fixed order. It then commits. Any
 * exception rolls the transaction back and is rethrown, wrapped unless its type is exactly
 * Exception. Every method except RunWorkflowBatch branches on
 * SqlDialectFactory.DBDialectInstance.SqlDialectType and does nothing for a dialect it does not
 * test. FormCreateExp and FormDefaultItem are serializable settings objects, and
 * FormCreateExpFactoty loads one per id on first request and keeps it in a static Hashtable until
 * ClearFormCreateExps empties it.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Collections;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using Belbeto.SqlDialect;

namespace Belbeto.SOA
{
    /// <summary>
    /// 工作流事务处理类，在数据库事务中执行表单保存、流程创建、运转、删除和撤回。
    /// </summary>
    public class WorkflowTransaction
    {
        #region 事务公用方法

        //事件处理，以支持办文办事类型的流程
        public delegate void BeforeTransactionEndHandler(ITransactionObject transObject, WorkflowProcessManager wfManager);

        /// <summary>
        /// Raised only by RunWorkflow(wfManager, transObject), inside the open transaction, after
        /// Notify and before TransactionEnd. An exception thrown by a handler rolls back the whole
        /// workflow step. With no subscribers, the null check skips it.
        /// </summary>
        public event BeforeTransactionEndHandler OnBeforeTransactionEnd;

        /// <summary>
        /// 创建工作流相关数据。
        /// </summary>
        /// <param name="wfManager">工作流逻辑操作对象</param>
        /// <param name="transObject">事务逻辑操作对象接口</param>
        public void CreateWorkflowData(WorkflowProcessManager wfManager, ITransactionObject transObject)
        {
            // Only SQL Server, Oracle (OracleODPNet is the same value) and MySql are handled here. For any other dialect the
            // method returns without doing anything and without reporting an error.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SQLServer)
            {
                // The using block makes sure Dispose is called on the scope on every exit path,
                // including the rethrow from the catch.
                using (DBTransScope transScope = new DBTransScope())
                {
                    // DBTrans is read only after BeginTrans, so both objects get the value it
                    // holds once this scope has begun its transaction.
                    transScope.BeginTrans();
                    try
                    {
                        // The manager and the transaction object get the same transaction before
                        // any work. The form save, process creation, opinions and TransactionEnd
                        // therefore commit or roll back as one unit.
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        // Form data is written first. The business id needed by the workflow is
                        // read from the transaction object only after this call.
                        transObject.SaveData();
                        // The id is copied after SaveData has run, so the new process is tied to
                        // whatever value SaveData leaves in BusinessObjectId.
                        wfManager.BusinessId = transObject.BusinessObjectId;
                        // The process is created from the manager's own FormId, after BusinessId
                        // has been set on it.
                        wfManager.CreateWorkflowProcess(wfManager.FormId);
                        // Opinions are filled only once the process exists, within the same
                        // transaction.
                        wfManager.FillOpinion();

                        // TransactionEnd is the last step before commit and still runs inside the
                        // transaction, so a failure here also undoes the save and the process
                        // creation.
                        transObject.TransactionEnd(wfManager);
                        // Reached only when every earlier step returned without throwing.
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rolls back first, so nothing from this call stays in the database before
                        // the exception leaves the method.
                        transScope.Rollback();
                        // This compares exact types. A plain Exception raised by a callee passes
                        // through with its own message. Any subclass, such as a DbException or
                        // NullReferenceException, goes to the else branch.
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            // Wraps the original as InnerException, so its details can still be
                            // read beneath the generic save-error message.
                            throw new Exception("保存表单数据出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // Same sequence and error handling as the SQL Server branch, shared by Oracle and
                // MySql.
                using (DBTransScope transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        transObject.SaveData();
                        wfManager.BusinessId = transObject.BusinessObjectId;
                        wfManager.CreateWorkflowProcess(wfManager.FormId);
                        wfManager.FillOpinion();

                        transObject.TransactionEnd(wfManager);
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("保存表单数据出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleODPNet)
            {
                // Same sequence again, under its own dialect test.
                using (DBTransScope transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        transObject.SaveData();
                        wfManager.BusinessId = transObject.BusinessObjectId;
                        wfManager.CreateWorkflowProcess(wfManager.FormId);
                        wfManager.FillOpinion();

                        transObject.TransactionEnd(wfManager);
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("保存表单数据出现错误。", e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 保存表单数据。
        /// </summary>
        /// <param name="wfManager">工作流逻辑操作对象</param>
        /// <param name="transObject">事务逻辑操作对象接口</param>
        public void SaveFormData(WorkflowProcessManager wfManager, ITransactionObject transObject)
        {
            // Only the SQLServer test and the Oracle/MySql test are made here, with no
            // OracleODPNet branch. Any other dialect value returns without saving and without an
            // error.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SQLServer)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        // Unlike CreateWorkflowData, no process is created and BusinessId is not
                        // copied. The manager keeps whatever business id it already had, and the
                        // existing instance data is saved after the opinions.
                        transObject.SaveData();
                        wfManager.FillOpinion();
                        wfManager.SaveWorkflowInstanceData();

                        // Still inside the transaction, so an exception from TransactionEnd also
                        // rolls back the form and instance saves.
                        transObject.TransactionEnd(wfManager);
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("保存表单数据出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // Same steps as the SQL Server branch for Oracle and MySql.
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        transObject.SaveData();
                        wfManager.FillOpinion();
                        wfManager.SaveWorkflowInstanceData();

                        transObject.TransactionEnd(wfManager);
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("保存表单数据出现错误。", e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 执行工作流批处理操作。
        /// </summary>
        /// <param name="wfManager">工作流逻辑操作对象</param>
        public void RunWorkflowBatch(WorkflowProcessManager wfManager)
        {
            // Has no dialect test, so it runs for every dialect. Only the manager is enlisted, and
            // there is no transaction object, Notify call or OnBeforeTransactionEnd event.
            using (var transScope = new DBTransScope())
            {
                transScope.BeginTrans();
                try
                {
                    wfManager.GeneralTransaction = DBTransScope.DBTrans;
                    // The whole run is one transaction, so a failure anywhere in RunWorkflow
                    // undoes all of its writes.
                    wfManager.RunWorkflow();
                    transScope.Commit();
                }
                catch (Exception e)
                {
                    transScope.Rollback();
                    if (e.GetType() == typeof(Exception))
                    {
                        throw e;
                    }
                    else
                    {
                        // Non-Exception failures are wrapped with a workflow-run message rather
                        // than the save message.
                        throw new Exception("流程运转出现错误。", e);
                    }
                }
            }
        }
        /// <summary>
        /// 执行工作流。
        /// </summary>
        /// <param name="wfManager">工作流逻辑操作对象</param>
        /// <param name="transObject">事务逻辑操作对象接口</param>
        public void RunWorkflow(WorkflowProcessManager wfManager, ITransactionObject transObject)
        {
            // The fullest sequence: run the workflow, notify, raise the event, end the transaction
            // object, then commit, all under one transaction.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SQLServer)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        // RunWorkflow comes before Notify, so StartActivities is read in the state
                        // RunWorkflow leaves it.
                        wfManager.RunWorkflow();
                        transObject.Notify(wfManager.StartActivities);
                        // Subscribers see the manager after the run and the notification, while
                        // changes are still uncommitted and can still be rolled back.
                        if (OnBeforeTransactionEnd != null)
                        {
                            OnBeforeTransactionEnd(transObject, wfManager);
                        }
                        // Runs after the event, so handlers act before the transaction object's
                        // own end step.
                        transObject.TransactionEnd(wfManager);
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("流程运转出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // Same order as the SQL Server branch, including the event, for Oracle and MySql.
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        wfManager.RunWorkflow();
                        transObject.Notify(wfManager.StartActivities);
                        if (OnBeforeTransactionEnd != null)
                        {
                            OnBeforeTransactionEnd(transObject, wfManager);
                        }
                        transObject.TransactionEnd(wfManager);
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("流程运转出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleODPNet)
            {
                // Same order once more under the OracleODPNet test.
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        wfManager.RunWorkflow();
                        transObject.Notify(wfManager.StartActivities);
                        if (OnBeforeTransactionEnd != null)
                        {
                            OnBeforeTransactionEnd(transObject, wfManager);
                        }
                        transObject.TransactionEnd(wfManager);
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("流程运转出现错误。", e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 删除工作流。
        /// </summary>
        /// <param name="transObject">事务逻辑操作对象接口</param>
        public void DeleteWorkflow(ITransactionObject transObject)
        {
            // Only the transaction object is enlisted; no manager takes part. Dialects other than
            // SQLServer, Oracle and MySql return silently.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SQLServer)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        // All deletes that DeleteData issues on GlobalTransaction are committed
                        // together, or none are if it throws.
                        transObject.DeleteData();
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("删除流程出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        transObject.DeleteData();
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("删除流程出现错误。", e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 撤回工作流。
        /// </summary>
        /// <param name="transObject">事务逻辑操作对象接口</param>
        public void RollbackWorkflow(ITransactionObject transObject)
        {
            // RollbackData is the transaction object's own undo of a workflow step and has nothing
            // to do with transScope.Rollback in the catch. That database rollback undoes any
            // partial writes RollbackData made before failing.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SQLServer)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        transObject.RollbackData();
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("流程撤回出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        transObject.GlobalTransaction = DBTransScope.DBTrans;
                        transObject.RollbackData();
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("流程撤回出现错误。", e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does what RunWorkflowBatch does but only for SQLServer, Oracle and MySql. Any other
        /// dialect value returns without running the workflow.
        /// </summary>
        public void RunWorkflow(WorkflowProcessManager wfManager)
        {
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SQLServer)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        wfManager.RunWorkflow();
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("流程运转出现错误。", e);
                        }
                    }
                }
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                using (var transScope = new DBTransScope())
                {
                    transScope.BeginTrans();
                    try
                    {
                        wfManager.GeneralTransaction = DBTransScope.DBTrans;
                        wfManager.RunWorkflow();
                        transScope.Commit();
                    }
                    catch (Exception e)
                    {
                        transScope.Rollback();
                        if (e.GetType() == typeof(Exception))
                        {
                            throw e;
                        }
                        else
                        {
                            throw new Exception("流程运转出现错误。", e);
                        }
                    }
                }
            }
        }
        #endregion
    }
    #region xml实体相关

    /// <summary>
    /// Settings that FormCreateExpFactoty deserializes from the FORMCREATEEXP column of
    /// WORKFLOWFORMDEFINITION through the inherited Deserialize method.
    /// </summary>
    public class FormCreateExp : Framework.SerializeObject
    {
        /// <summary>
        /// Both lists start empty, so a newly constructed instance never has null ExTables or
        /// DefaultItems.
        /// </summary>
        public FormCreateExp()
        {
            ExTables = new List<string>();
            DefaultItems = new List<FormDefaultItem>();
        }

        /// <summary>
        /// 主表编码
        /// </summary>
        public string MainTable { get; set; }

        /// <summary>
        /// 标题字段
        /// </summary>
        public string TitleField { get; set; }

        /// <summary>
        /// 附件字段(终稿)(可以不配置)
        /// </summary>
        public bool HasFile { get; set; }

        /// <summary>
        /// 附属表
        /// </summary>
        public List<string> ExTables { get; set; }

        /// <summary>
        /// 表单字段默认值
        /// </summary>
        public List<FormDefaultItem> DefaultItems { get; set; }
    }

    /// <summary>
    /// One entry of DefaultItems: a table, a field in that table given by FiledCode, and its
    /// default as text.
    /// </summary>
    public class FormDefaultItem
    {
        public string TableCode { get; set; }

        public string FiledCode { get; set; }

        public string DefaultValue { get; set; }
    }
    #endregion
    #region 反序列化

    /// <summary>
    /// 读取表单解析配置并反序列化为对象，按表单编码缓存
    /// </summary>
    public class FormCreateExpFactoty
    {
        /// <summary>
        /// Guards only the load-and-add path in GetDashboardById. Reads of already cached entries
        /// do not take it.
        /// </summary>
        private static object InstanceObject = new object();

        /// <summary>
        /// 格式：[key:FormId/ObjectId, value:FormCreateExp]
        /// </summary>
        private static Hashtable FormCreateExps = new Hashtable();

        /// <summary>
        /// Returns the cached settings for id, or queries the database once, caches the result and
        /// returns it. It returns null when no non-empty configuration is found.
        /// </summary>
        public static FormCreateExp GetDashboardById(string id)
        {
            // Fast path without the lock for ids that are already cached.
            if (!FormCreateExps.Contains(id))
            {
                lock (InstanceObject)
                {
                    // Checked again under the lock, so two threads that both missed the first
                    // check do not both query and add the same id.
                    if (!FormCreateExps.Contains(id))
                    {
                        // The same parameter placeholder appears twice, so one id is matched
                        // against either FORMID or ObjectId. ExecuteScalar takes the first column
                        // of the first row returned.
                        string sql = string.Format("SELECT FORMCREATEEXP FROM WORKFLOWFORMDEFINITION WHERE FORMID={0} OR ObjectId={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                        var dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                        // A single parameter is added. Both occurrences of the placeholder in the
                        // SQL refer to it by name.
                        AppConfig.PortalDataBase.AddInParameter(dbCmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, id);
                        // Convert.ToString gives an empty string for both a null result (no row)
                        // and a DBNull column, so both end in the null branch below.
                        string value = Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(dbCmd));
                        // Only a non-empty value is deserialized and cached.
                        if (!string.IsNullOrEmpty(value))
                        {
                            FormCreateExp model = new FormCreateExp();
                            // The instance created above serves only to call Deserialize, and the
                            // returned object is what is cached. If Deserialize throws, nothing is
                            // added and the exception leaves through the released lock.
                            FormCreateExps.Add(id, model.Deserialize<FormCreateExp>(value));
                        }
                        else
                        {
                            // Nothing is cached for a missing or empty configuration, so every
                            // later call with this id queries the database again.
                            return null;
                        }
                    }
                }
            }

            // Reached for both cached and just-loaded ids. The Hashtable stores object, so the
            // value is cast back.
            return (FormCreateExp)FormCreateExps[id];
        }

        /// <summary>
        /// 流程定义清除时调用，清楚表单解析模型
        /// </summary>
        public static void ClearFormCreateExps()
        {
            // Clears without taking InstanceObject. The next GetDashboardById call for any id
            // reads the configuration from the database again.
            FormCreateExps.Clear();
        }
    }
    #endregion
}
