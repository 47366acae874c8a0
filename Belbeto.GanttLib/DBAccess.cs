/*
 * Loads a project's Gantt data into a DataSet and writes an edited ContractProject back, in both
 * directions through stored procedures named in a ProjectConfig. GetData opens a connection and
 * FillDataset runs the configured read procedures in a fixed order, each loading a table named
 * after its USP entry. SaveData runs the project update, then the task, dependency, resource and
 * custom-field procedures inside one transaction; GetUsp picks each procedure from the item's
 * modify status, and ExcuteUsp builds its arguments by reflection. Most calls branch on the active
 * SQL dialect: SQL Server receives Guids as they are, while Oracle and MySql receive ids converted
 * by SqlDialectFactory, and Oracle reads add an output cursor argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using Belbeto.GanttLib.DataConfig;
using Belbeto.GanttLib.ContractType;
using System.Reflection;
using System.Data.OracleClient;
using Belbeto.SqlDialect;
namespace Belbeto.GanttLib
{
    /// <summary>
    /// 数据访问实现类
    /// </summary>
    public class DBAccess : IDBAccess
    {
        /// <summary>
        /// Every load and save method reads procedure names from this config, so it must be set
        /// before GetData, SaveData or GetResourceItems is called.
        /// </summary>
        private ProjectConfig _projectConfig;

        public DBAccess(ProjectConfig projectDataConfig)
        {
            this.ProjectConfig = projectDataConfig;
        }

        /// <summary>
        /// Created on first use by PortalDB and then reused for the lifetime of this instance.
        /// </summary>
        private Microsoft.Practices.EnterpriseLibrary.Data.Database _portalDB = null;

        /// <summary>
        /// 业务数据库(EntLib)
        /// </summary>
        public Microsoft.Practices.EnterpriseLibrary.Data.Database PortalDB
        {
            get
            {
                if (_portalDB == null)
                {
                    // The parameterless overload returns the database that Enterprise Library
                    // configuration marks as the default.
                    _portalDB = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase();
                }
                return _portalDB;
            }
        }

        /// <summary>
        /// 项目数据配置
        /// </summary>
        public ProjectConfig ProjectConfig
        {
            get { return _projectConfig; }
            set { _projectConfig = value; }
        }

        #region IDBAccess 成员

        /// <summary>
        /// 获取数据集
        /// </summary>
        /// <param name="userId">当前用户id</param>
        /// <param name="projectId">项目id</param>
        /// <returns></returns>
        public DataSet GetData(string userId, Guid projectId)
        {
            // Each read procedure adds its own table to this DataSet, so the caller receives one
            // DataSet holding every configured table.
            DataSet ds = new DataSet();

            using (DbConnection conn = PortalDB.CreateConnection())
            {
                conn.Open();

                //填充出DS
                FillDataset(userId, projectId, ds, conn);
            }
            return ds;
        }

        public bool SaveData(ContractProject project)
        {
            // The catch block rethrows, so this method returns true or throws; it never returns
            // false.
            bool result = false;
            DataSet ds = new DataSet();
            // The config's custom field definitions are copied onto the project so that
            // ExcuteCustomFields can look up each value's field and its data type.
            project.CustomFields=ProjectConfig.CustomFields;
            using (DbConnection conn = PortalDB.CreateConnection())
            {
                conn.Open();

                // Every procedure below receives this transaction, so a failure at any step rolls
                // back all writes made earlier in the same save.
                DbTransaction tran = conn.BeginTransaction();
                try
                {
                    // The project row is written first, then tasks, then dependencies, resources
                    // and custom field values, so task rows are saved before the rows that refer
                    // to tasks.
                    this.ExcuteProjectUsp(project, tran);

                    //遍历任务，如果是新增,删除的就调用任务的存储过程,否则就修改
                    USP config;
                    foreach (ContractTask task in project.Tasks)
                    {
                        // Tasks whose status has no matching procedure get null here, and
                        // ExcuteUsp then skips them.
                        config = GetUsp(task);
                        ExcuteUsp(config, task, tran);
                    }
                    ExcuteRelation(project, tran);
                    ExcuteResource(project, tran);
                    ExcuteCustomFields(project, tran);
                    tran.Commit();
                    result = true;
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    result = false;
                    // The new exception carries only the original message, prefixed with the
                    // save-failed text; the original exception object is not attached.
                    throw new Exception("保存数据失败:" + ex.Message);
                }               
            }
            return result;
        }

        /// <summary>
        /// 获取人员角色列表
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="itemConfig"></param>
        /// <returns></returns>
        public DataTable GetResourceItems(string taskID, string itemConfig)
        {
            DataSet ds = new DataSet();
            // Defaults to the first procedure of the resource item config and is replaced only
            // when itemConfig names a custom field access config.
            USP config = ProjectConfig.ResourceItemsConfig.USPS[0];
            if (!string.IsNullOrEmpty(itemConfig))
            {
                // When no config has that Name, FirstOrDefault returns null and reading USPS
                // throws a NullReferenceException.
                config = ProjectConfig.CustomFieldAccessConfigs.FirstOrDefault(c => c.Name == itemConfig).USPS[0];
            }
            // The task id is passed as is on every dialect, and only the first result table is
            // returned.
            return PortalDB.ExecuteDataSet(config.USPName, new object[] { taskID }).Tables[0];
        }

        #endregion
        #region 加载

        /// <summary>
        /// Runs the first Read procedure in configs with the project id as its only input; the
        /// loaded table takes the USP's Name.
        /// </summary>
        private void FillProjectDataset(Guid projectId, DataSet ds, List<USP> configs, DbConnection conn)
        {
            USP config = configs.FirstOrDefault(c => c.AccessLevel == AccessLevel.Read);
            if (config == null)
            {
                throw new Exception(string.Format("未配置{0}项目基础信息读取存储过程", ProjectConfig.Name));
            }
          
            // When the dialect is none of the three handled here, no branch runs and nothing is
            // loaded, without an error.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] { projectId });
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleODP)
            {
                // Oracle procedures return their rows through this ref cursor output, so it is
                // added as the last argument after the converted id.
                OracleParameter parameter = new OracleParameter("p_cur", OracleType.Cursor);
                parameter.Direction = ParameterDirection.Output;

              this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name },new object[] { SqlDialectFactory.ConvertGuidToId(projectId), parameter });
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MariaDB procedures return their rows as a plain result set; the id goes in its
                // stored text form, as on Oracle.
                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] { SqlDialectFactory.ConvertGuidToId(projectId) });
            }

        }

        /// <summary>
        /// Same as the project-only overload, but the user id follows the project id so that the
        /// procedure can filter rows for that user.
        /// </summary>
        private void FillProjectDataset(string userId, Guid projectId, DataSet ds, List<USP> configs, DbConnection conn)
        {

            USP config = configs.FirstOrDefault(c => c.AccessLevel == AccessLevel.Read);
            if (config == null)
            {
                throw new Exception(string.Format("未配置{0}项目基础信息读取存储过程", ProjectConfig.Name));
            }
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] { projectId, userId });
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleODP)
            {
                OracleParameter parameter = new OracleParameter("p_cur", OracleType.Cursor);
                parameter.Direction = ParameterDirection.Output;

                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] { SqlDialectFactory.ConvertGuidToId(projectId), userId, parameter });
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] { SqlDialectFactory.ConvertGuidToId(projectId), userId });
            }
        }

        /// <summary>
        /// Each config's UserFilter picks the overload: false runs the read with the project id
        /// only, true also passes the user id. For example, two task configs, one filtered and one
        /// not, load two tables through the two overloads.
        /// </summary>
        private void FillProjectDataset(string userId, Guid projectId, DataSet ds, List<TaskConfig> configs, DbConnection conn)
        {


            foreach (ConfigBase task in configs)
            {
                if (task.UserFilter == false)
                {
                    FillProjectDataset(projectId, ds, task.USPS, conn);
                }
                else
                {
                    FillProjectDataset(userId, projectId, ds, task.USPS, conn);
                }
            }


        }

        /// <summary>
        /// Same UserFilter choice as for task configs, applied to each WBS config.
        /// </summary>
        private void FillProjectDataset(string userId, Guid projectId, DataSet ds, List<WBSConfig> configs, DbConnection conn)
        {


            foreach (ConfigBase task in configs)
            {
                if (task.UserFilter == false)
                {
                    FillProjectDataset(projectId, ds, task.USPS, conn);
                }
                else
                {
                    FillProjectDataset(userId, projectId, ds, task.USPS, conn);
                }
            }


        }


        /// <summary>
        /// Same UserFilter choice, applied to each resource config.
        /// </summary>
        private void FillResourceDataset(string userId, Guid projectId, DataSet ds, List<ResourceConfig> configs, DbConnection conn)
        {
            foreach (ConfigBase res in configs)
            {
                if (res.UserFilter == false)
                {
                    FillProjectDataset(projectId, ds, res.USPS, conn);
                }
                else
                {
                    FillProjectDataset(userId, projectId, ds, res.USPS, conn);
                }
            }
        }

        /// <summary>
        /// Dependency reads ignore UserFilter and userId: each config's read always receives the
        /// project id only.
        /// </summary>
        private void FillProjectDataset(string userId, Guid projectId, DataSet ds, List<TaskRelationConfig> configs, DbConnection conn)
        {
            foreach (ConfigBase relation in configs)
            {
                FillProjectDataset(projectId, ds, relation.USPS, conn);
            }
        }

        /// <summary>
        /// Custom field value reads also take only the project id.
        /// </summary>
        private void FillProjectDataset(Guid projectId, DataSet ds, List<CustomFieldValueConfig> configs, DbConnection conn)
        {
            foreach (ConfigBase relation in configs)
            {
                FillProjectDataset(projectId, ds, relation.USPS, conn);
            }
        }

        /// <summary>
        /// Access reads take the user id, the project id and the project config's Name, in that
        /// order, and the loaded table takes the USP's Name.
        /// </summary>
        private void FillAccessDataset(string userId, Guid projectId, DataSet ds, List<USP> configs, DbConnection conn)
        {
            USP config = configs.FirstOrDefault(c => c.AccessLevel == AccessLevel.Read);
            if (config == null)
            {
               throw new Exception("请检查项目权限，标准列权限，自定义列权限是否配置了读取的存储过程");
            }
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                // SQL Server receives the project id as a string here, unlike the project reads,
                // which pass the Guid itself.
                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] { userId, projectId.ToString(), ProjectConfig.Name });
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleODP)
            {
                OracleParameter parameter = new OracleParameter("p_cur", OracleType.Cursor);
                parameter.Direction = ParameterDirection.Output;

                // Only the Oracle branch upper-cases the user id; the other dialects pass it
                // unchanged.
                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] {userId.ToUpper(),SqlDialectFactory.ConvertGuidToId(projectId), ProjectConfig.Name, parameter });
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                this.PortalDB.LoadDataSet(config.USPName, ds, new string[] { config.Name }, new object[] { userId, SqlDialectFactory.ConvertGuidToId(projectId), ProjectConfig.Name });
            }

        }

        /// <summary>
        /// Loads one access table per custom field access config, each with its first Read
        /// procedure.
        /// </summary>
        private void FillAccessDataset(string userId, Guid projectId, DataSet ds, List<CustomFieldAccessConfig> configs, DbConnection conn)
        {
            foreach (ConfigBase relation in configs)
            {
                FillAccessDataset(userId, projectId, ds, relation.USPS, conn);
            }
        }

        /// <summary>
        /// Loads one access table per standard field access config.
        /// </summary>
        private void FillAccessDataset(string userId, Guid projectId, DataSet ds, List<StandardFieldAccessConfig> configs, DbConnection conn)
        {
           
            foreach (ConfigBase relation in configs)
            {
                FillAccessDataset(userId, projectId, ds, relation.USPS, conn);
            }
        }

        /// <summary>
        /// The project access procedure is required: without it loading stops with an exception
        /// after the project table is read. Then tasks, WBS, dependencies, resources, custom and
        /// standard field access, and custom field values are loaded in that order.
        /// </summary>
        private void FillDataset(string userId, Guid projectId, DataSet ds, DbConnection conn)
        {
            FillProjectDataset(projectId, ds, ProjectConfig.USPS, conn);

            if (ProjectConfig.AccessLevelConfig == null || ProjectConfig.AccessLevelConfig.USP == null)
            {
                throw new Exception(string.Format("未配置{0}项目权限信息读取存储过程", ProjectConfig.Name));
            }
            FillAccessDataset(userId, projectId, ds, new List<USP>() { ProjectConfig.AccessLevelConfig.USP }, conn);

            FillProjectDataset(userId, projectId, ds, ProjectConfig.TaskConfigs, conn);

            FillProjectDataset(userId, projectId, ds, ProjectConfig.WBSConfigs, conn);

            FillProjectDataset(userId, projectId, ds, ProjectConfig.TaskRelationConfigs, conn);
            FillResourceDataset(userId, projectId, ds, ProjectConfig.ResourceConfigs, conn);

            FillAccessDataset(userId, projectId, ds, ProjectConfig.CustomFieldAccessConfigs, conn);
            FillAccessDataset(userId, projectId, ds, ProjectConfig.StandardFieldAccessConfigs, conn);

            FillProjectDataset(projectId, ds, ProjectConfig.CustomFieldValueConfigs, conn);

        }

        #endregion
        #region 数据更新操作
        /// <summary>
        /// Matches the entity type, then its Status, to a procedure with the same AccessLevel in
        /// the first config of that kind. Any status without a case returns null, so that item is
        /// not written.
        /// </summary>
        private USP GetUsp(IEditable obj)
        {
            USP config = null;
            if (obj is ContractTask)
            {
                ContractTask task = obj as ContractTask;
                if (task.IsWBS)
                {
                    // WBS tasks fall back to null when no WBS config exists.
                    if (ProjectConfig.WBSConfigs.Count > 0)
                    {
                        switch (task.Status)
                        {
                            case ContractModifyStatus.Created:
                                config = ProjectConfig.WBSConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Create);
                                break;
                            case ContractModifyStatus.Updated:
                                config = ProjectConfig.WBSConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Update);
                                break;
                            case ContractModifyStatus.Deleted:
                                config = ProjectConfig.WBSConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Delete);
                                break;

                        }
                    }
                }
                else
                {
                    switch (task.Status)
                    {
                        case ContractModifyStatus.Created:
                            // Plain tasks, dependencies and resources index the first config
                            // directly, so an empty config list throws
                            // ArgumentOutOfRangeException.
                            config = ProjectConfig.TaskConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Create);
                            break;
                        case ContractModifyStatus.Updated:
                            config = ProjectConfig.TaskConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Update);
                            break;
                        case ContractModifyStatus.Deleted:
                            config = ProjectConfig.TaskConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Delete);
                            break;
                    }
                }
            }
            else if (obj is ContractDependency)
            {
                ContractDependency relation = obj as ContractDependency;
                switch (relation.Status)
                {
                    case ContractModifyStatus.Created:
                        config = ProjectConfig.TaskRelationConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Create);
                        break;
                    case ContractModifyStatus.Updated:
                        config = ProjectConfig.TaskRelationConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Update);
                        break;
                    case ContractModifyStatus.Deleted:
                        config = ProjectConfig.TaskRelationConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Delete);
                        break;
                }
            }
            else if (obj is ContractResource)
            {
                ContractResource res = obj as ContractResource;
                // Resources have no Updated case, so an updated resource resolves to null and is
                // not written.
                switch (res.Status)
                {
                    case ContractModifyStatus.Created:
                        config = ProjectConfig.ResourceConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Create);
                        break;
                    case ContractModifyStatus.Deleted:
                        config = ProjectConfig.ResourceConfigs[0].USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Delete);
                        break;
                }
            }


            return config;
        }


        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="config">要执行的存储过程配置</param>
        /// <param name="entity">要执行的对象，通过反射取得值</param>
        /// <param name="tran">事务</param>
        private void ExcuteUsp(USP config, object entity, DbTransaction tran)
        {
            // A null config means there is nothing to run for this item.
            if (config == null) return;
            PropertyInfo[] pis = entity.GetType().GetProperties();

            // Arguments are positional: Values[i] comes from the entity property named by
            // Fields[i]. For example, Fields naming A then B give the values of entity.A and
            // entity.B, in that order.
            object[] Values = new object[config.Fields.Count];

            for (int i = 0; i < config.Fields.Count; i++)
            {
                PropertyInfo pi = pis.FirstOrDefault(p => p.Name == config.Fields[i].Property);
                if (pi == null)
                {
                    // Inside SaveData this exception rolls back the whole save.
                    throw new Exception(string.Format("USP配置{0}中Fields中找不到对应的Properity:{1}", config.Name, config.Fields[i].Property));
                }

                Values[i] = pi.GetValue(entity, null);


            }
            // On Oracle and MariaDB, every Guid value is converted to that database's id form before
            // the call. Null values and values of other types are passed unchanged.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleODP || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                object[] parametergu = new object[Values.Length];
                for (int j = 0; j < Values.Length; j++)
                {
                    // The check requires the runtime type Guid exactly; a Guid? that holds a value
                    // boxes as Guid and is converted too, while a null one is passed as null.
                    if (Values[j] != null && Values[j].GetType() == typeof(Guid))
                    {
                        // The value is rebuilt from its string form and converted to the dialect's
                        // id type before the call.
                        parametergu[j] = SqlDialectFactory.ConvertGuidToId(new Guid(Values[j].ToString()));
                    }
                    else
                    {
                        parametergu[j] = Values[j];
                    }
                }
                // The transaction overload runs the procedure on the transaction's connection, so
                // it joins the same commit or rollback.
                this.PortalDB.ExecuteNonQuery(tran, config.USPName, parametergu);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                // When the dialect is none of the three, neither branch runs and the procedure is
                // not executed.
                this.PortalDB.ExecuteNonQuery(tran, config.USPName, Values);
            }
        }


        /// <summary>
        /// The project row is updated only when an Update procedure is configured; otherwise this
        /// step is skipped.
        /// </summary>
        private void ExcuteProjectUsp(ContractProject project, DbTransaction tran)
        {
            USP config = ProjectConfig.USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Update);
            if (config != null)
                ExcuteUsp(config, project, tran);
        }

        /// <summary>
        /// Every dependency of every task is offered to GetUsp, whether or not its task changed;
        /// the dependency's own Status decides whether anything is written.
        /// </summary>
        private void ExcuteRelation(ContractProject project, DbTransaction tran)
        {
            foreach (ContractTask task in project.Tasks)
            {
                if (task.Dependencies != null)
                {
                    foreach (ContractDependency relation in task.Dependencies)
                    {
                        //执行存储过程
                        USP config = GetUsp(relation);
                        ExcuteUsp(config, relation, tran);
                    }
                }
            }

        }
        /// <summary>
        /// Every resource of every task is offered in the same way; only Created and Deleted
        /// resources run a procedure.
        /// </summary>
        private void ExcuteResource(ContractProject project, DbTransaction tran)
        {
            foreach (ContractTask task in project.Tasks)
            {
                if (task.Resources != null)
                {
                    foreach (ContractResource res in task.Resources)
                    {
                        //执行存储过程
                        USP config = GetUsp(res);
                        ExcuteUsp(config, res, tran);

                    }
                }

            }

        }

        /// <summary>
        /// For each dirty value, every CustomFieldValueConfig is searched for an Update procedure
        /// with the same FieldId, and each match runs. A field listed in two configs is therefore
        /// written twice.
        /// </summary>
        private void ExcuteCustomFields(ContractProject project, DbTransaction tran)
        {

            foreach (ContractTask task in project.Tasks)
            {
                if (task.CustomFieldValues != null)
                {
                    foreach (CustomFieldValue value in task.CustomFieldValues)
                    {
                        // Looked up before the dirty check, but used only for dirty values.
                        CustomField field = project.CustomFields.FirstOrDefault(f => f.FieldId == value.FieldId);
                        // Only values marked dirty are written. Values whose field is missing from
                        // project.CustomFields are not saved here.
                        if (value.IsDirty)
                        {
                            // Non-resource fields pass the CustomFieldValue itself, so the
                            // procedure's Fields must name CustomFieldValue properties.
                            if (field != null && field.DataType != CustomDataType.Resource)
                            {
                                foreach (CustomFieldValueConfig config in ProjectConfig.CustomFieldValueConfigs)
                                {
                                    USP updateConfig = config.USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Update && c.FieldId == value.FieldId);
                                    if (updateConfig != null)
                                    {
                                        ExcuteUsp(updateConfig, value, tran);

                                    }
                                }
                            }
                            else if (field != null && field.DataType == CustomDataType.Resource)
                            {
                                foreach (CustomFieldValueConfig config in ProjectConfig.CustomFieldValueConfigs)
                                {
                                    USP updateConfig = config.USPS.FirstOrDefault(c => c.AccessLevel == AccessLevel.Update && c.FieldId == value.FieldId);
                                    // The cast runs before updateConfig is checked, so a
                                    // FieldValue that is not a List<ContractResource> throws
                                    // InvalidCastException even for configs without a matching
                                    // procedure.
                                    List<ContractResource> list = (List<ContractResource>)value.FieldValue;
                                    if (updateConfig != null && list != null)
                                    {
                                        foreach (ContractResource resource in list)
                                        {
                                            // Each resource in the list is written separately, and
                                            // the procedure's Fields are read from
                                            // ContractResource properties.
                                            ExcuteUsp(updateConfig, resource, tran);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
