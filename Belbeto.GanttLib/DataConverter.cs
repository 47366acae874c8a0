/*
 * Builds a ContractProject from a DataSet whose tables are named by the USP entries of a
 * ProjectConfig. ConvertToProject runs a fixed sequence: project row, access level, WBS tasks then
 * ordinary tasks, dependencies, field definitions, field access lists, resources and custom field
 * values. The later steps find tasks by ID among those already added, so tasks must be loaded
 * before relations, resources and values. Every row is mapped by reflection: a USP's Fields pair
 * property names with column names, and TypeConvetor turns each cell into the property's type.
 * ConvertToResourceItems is a separate entry point that maps one given table to ResourceItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Belbeto.GanttLib.DataConfig;
using System.Reflection;



namespace Belbeto.GanttLib
{
    /// <summary>
    /// 项目数据转换器
    /// </summary>
    public class DataConverter
    {
        /// <summary>
        /// Supplies the table names (USP.Name), the column mappings and the field definitions used
        /// by every conversion step.
        /// </summary>
        private ProjectConfig projectConfig;
        public ProjectConfig ProjectConfig
        {
            get { return projectConfig; }
            set { projectConfig = value; }
        }

        /// <summary>
        /// Set by SetProjectPropValue to the name of the table holding the project row, and reused
        /// in its error message.
        /// </summary>
        private string projectDataConfigName = null;
        private DataSet dataSet = null;

        /// <summary>
        /// Both arguments are stored without checks; ConvertToProject dereferences each of them, so
        /// neither may be null.
        /// </summary>
        public DataConverter(ProjectConfig projectConfig, DataSet dataSet)
        {
            this.dataSet = dataSet;
            this.ProjectConfig = projectConfig;
        }

        /// <summary>
        /// The order of calls matters: SetProjectPropValue creates the Tasks list,
        /// AddTaskRelations, AddResources and AddCustomFieldsValue match rows to tasks already
        /// added, and AddCustomFieldsValue also reads the CustomFields that LoadFields assigns.
        /// </summary>
        public ContractProject ConvertToProject()
        {
            ContractProject project = new ContractProject();
            SetProjectPropValue(project);
            AddProjectAccess(project, ProjectConfig.AccessLevelConfig.USP);
            // WBS tasks are added first, so they come before ordinary tasks in project.Tasks.
            AddTasks(project, ProjectConfig.WBSConfigs, true);
            AddTasks(project, ProjectConfig.TaskConfigs, false);
            AddTaskRelations(project);
            LoadFields(project);
            // Must exist before the two access loaders below, which only create and fill its
            // lists.
            project.UserFieldAccess = new ContractType.UserFieldAccess();
            AddCustomFieldsAccess(project, ProjectConfig.CustomFieldAccessConfigs);
            AddStandardFieldsAccess(project, ProjectConfig.StandardFieldAccessConfigs);
            AddResources(project, ProjectConfig.ResourceConfigs);
            AddCustomFieldsValue(project, ProjectConfig.CustomFieldValueConfigs);

            return project;
        }

        private void LoadFields(ContractProject project)
        {

            project.CustomFields = ProjectConfig.CustomFields;
            project.StandardFields = ProjectConfig.StandardFields;
        }



        //通过反射设置Project的属性值   
        private void SetProjectPropValue(ContractProject project)
        {
            project.Tasks = new List<ContractTask>();
            // When no USP has Read access, projectUsp is null and the next use of its Name throws
            // a NullReferenceException.
            USP projectUsp = ProjectConfig.USPS.FirstOrDefault(u => u.AccessLevel == AccessLevel.Read);

            PropertyInfo[] pis = typeof(ContractProject).GetProperties();
            this.projectDataConfigName = projectUsp.Name;
            DataTable dtProject = dataSet.Tables[this.projectDataConfigName];
            DataRow dataRow = null;
            // A missing table (null dtProject) and an empty table both fail on Rows[0]. Either
            // failure is replaced by a plain Exception that names the table and says the record
            // count is zero.
            try
            {
                dataRow = dtProject.Rows[0];
            }
            catch
            {
                throw new Exception(string.Format("获取类型:{0}工程数据失败，记录条数为0", projectDataConfigName));
            }

            foreach (PropertyInfo prop in pis)
            {
                if (prop.CanWrite)
                {

                    string columnName = null;
                    // First throws when no field maps this property; the empty catch turns that
                    // into "leave the property unset". For example, Fields entry {Property="Name",
                    // Name="PROJ_NAME"} gives column PROJ_NAME for property Name.
                    try
                    {
                        columnName = ProjectConfig.USPS[0].Fields.Where(f => f.Property == prop.Name).First().Name;
                    }
                    catch
                    {
                    }

                    if (!string.IsNullOrEmpty(columnName))
                    {
                        // The DataRow indexer inside TypeConvetor throws if the mapped column is
                        // not in the table.
                        object propValue = TypeConvetor(prop.PropertyType, dataRow, columnName);
                        prop.SetValue(project, propValue, null);
                    }
                }

            }
        }


        /// <summary>
        /// Shared row mapper used by every loader: each writable property of obj that has a Field
        /// in usp gets the converted value of that field's column, and unmapped properties keep
        /// their current values.
        /// </summary>
        private void SetPropValue(object obj, DataRow dataRow, USP usp)
        {
            PropertyInfo[] pis = obj.GetType().GetProperties();
            foreach (PropertyInfo prop in pis)
            {
                if (prop.CanWrite)
                {
                    string columnName = null;
                    try
                    {
                        columnName = usp.Fields.Where(f => f.Property == prop.Name).First().Name;
                    }
                    catch
                    {
                    }

                    if (!string.IsNullOrEmpty(columnName))
                    {
                        object propValue = TypeConvetor(prop.PropertyType, dataRow, columnName);
                        prop.SetValue(obj, propValue, null);
                    }
                }

            }
        }

        /// <summary>
        /// Maps one row to a ContractResource and attaches it to the task whose ID matches
        /// res.TaskId. Rows with no matching task are dropped, and a null TaskId throws at ToLower.
        /// </summary>
        private void AddTaskResources(ContractProject project, DataRow dataRow, USP usp)
        {
            

            ContractResource res = new ContractResource();
            foreach (DataColumn col in dataRow.Table.Columns)
            {

                SetPropValue(res, dataRow, usp);
            }



            // The comparison lowercases both sides, so a TaskId written in upper case still
            // matches the task's ID text.
            ContractTask parentTask = (from t in project.Tasks where t.ID.ToString().ToLower() == res.TaskId.ToLower() select t).FirstOrDefault();
            if (parentTask != null)
            {
                parentTask.Resources.Add(res);
            }

        }

        /// <summary>
        /// Reads custom field values from the same row that produced the task. A column counts when
        /// its name matches a usp.CustomFields entry's Name in any case. That entry's Property must
        /// then match a ProjectConfig.CustomFields FieldId in any case. For example, column "COST"
        /// with entry {Name="cost", Property="F1"} and a Numeric definition "f1" adds a double
        /// value under FieldId "F1".
        /// </summary>
        private void AddCustomPropValue(ContractTask task, DataRow dataRow, USP usp)
        {

            if (usp.CustomFields.Count > 0)
            {

                foreach (DataColumn col in dataRow.Table.Columns)
                {
                    Field field = null;
                    CustomField customField = null;

                    field = usp.CustomFields.FirstOrDefault(f => f.Name.ToLower() == col.ColumnName.ToLower());

                    if (field != null)
                    {
                        customField = ProjectConfig.CustomFields.FirstOrDefault(c => c.FieldId.ToLower() == field.Property.ToLower());
                        if (customField != null)
                        {
                            ContractType.CustomFieldValue fieldValue = new ContractType.CustomFieldValue() { FieldId = field.Property, 
                                                                                                             FieldValue = CustomTypeConvetor(customField.DataType, dataRow, field.Name),
                                                                                                             TaskId = task.ID.ToString()
                            };
                            task.CustomFieldValues.Add(fieldValue);
                        }
                    }
                }

            }
            
        }

        /// <summary>
        /// Flattens each TaskConfig into its USPs and passes isWBS through to the USP overload.
        /// </summary>
        private void AddTasks(ContractProject project, List<TaskConfig> configs, bool isWBS)
        {
            foreach (TaskConfig c in configs)
            {
               
                AddTasks(project, c.USPS, isWBS);
            }
        }


        /// <summary>
        /// Flattens each WBSConfig into its USPs for the USP overload.
        /// </summary>
        private void AddTasks(ContractProject project, List<WBSConfig> configs, bool isWBS)
        {
            foreach (WBSConfig c in configs)
            {
                
                AddTasks(project, c.USPS, isWBS);
            }
        }


        //加入工程访问权限
        private void AddProjectAccess(ContractProject project, USP usp)
        {
            AccessLevel accessLevel = AccessLevel.Read;
            DataTable dt = dataSet.Tables[usp.Name];
            if (dt != null && dt.Rows.Count > 0)
            {
                try
                {
                    accessLevel = (AccessLevel)Enum.Parse(typeof(AccessLevel), Convert.ToString(dt.Rows[0][0]));
                }
                catch
                {
                }
            }
            project.AccessLevel = accessLevel;
        }

        /// <summary>
        /// Every row of every Read USP's table becomes one task. WBS rows are also flagged as
        /// parents through HasChild.
        /// </summary>
        private void AddTasks(ContractProject project, List<USP> usps, bool isWBS)
        {
            

            foreach (USP spu in usps)
            {
                if (spu.AccessLevel == AccessLevel.Read)
                {
                    DataTable dtWBS = dataSet.Tables[spu.Name];
                    if (dtWBS != null)
                    {
                        foreach (DataRow dataRow in dtWBS.Rows)
                        {
                            ContractTask task = new ContractTask();
                            SetPropValue(task, dataRow, spu);
                            if (isWBS)
                            {
                                task.IsWBS = true;
                                task.HasChild = true;
                            }
                            project.Tasks.Add(task);

                            // Runs after the task's mapped properties are set, so custom values
                            // take the task's ID from the mapped row.
                            AddCustomPropValue(task, dataRow, spu);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the list only when it is absent and appends one entry per row, keeping
        /// duplicates across tables.
        /// </summary>
        private void AddCustomFieldsAccess(ContractProject project, List<CustomFieldAccessConfig> configs)
        {
            if (project.UserFieldAccess.CustomFieldsAccess == null)
            {
                project.UserFieldAccess.CustomFieldsAccess = new List<ContractType.CustomFieldAccess>();
            }


            foreach (CustomFieldAccessConfig c in configs)
            {
                foreach (USP u in c.USPS)
                {
                    if (u.AccessLevel == AccessLevel.Read)
                    {
                        DataTable dt = dataSet.Tables[u.Name];
                        if (dt != null)
                        {
                            foreach (DataRow dataRow in dt.Rows)
                            {
                                ContractType.CustomFieldAccess cfa = new ContractType.CustomFieldAccess();
                                SetPropValue(cfa, dataRow, u);
                                project.UserFieldAccess.CustomFieldsAccess.Add(cfa);
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Resources are not stored at project level: AddTaskResources places each row under its
        /// matching task.
        /// </summary>
        private void AddResources(ContractProject project, List<ResourceConfig> configs)
        {

            foreach (ResourceConfig c in configs)
            {
                foreach (USP u in c.USPS)
                {
                    if (u.AccessLevel == AccessLevel.Read)
                    {
                        DataTable dt = dataSet.Tables[u.Name];
                        if (dt != null)
                        {
                            foreach (DataRow dataRow in dt.Rows)
                            {
                                AddTaskResources(project, dataRow, u);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like AddCustomFieldsAccess, but for standard fields.
        /// </summary>
        private void AddStandardFieldsAccess(ContractProject project, List<StandardFieldAccessConfig> configs)
        {
            if (project.UserFieldAccess.StandardFieldsAccess == null)
            {
                project.UserFieldAccess.StandardFieldsAccess = new List<ContractType.StandardFieldAccess>();
            }
			
            foreach (var c in configs)
            {
                foreach (USP u in c.USPS)
                {
                    if (u.AccessLevel == AccessLevel.Read)
                    {
                        DataTable dt = dataSet.Tables[u.Name];
                        if (dt != null)
                        {
                            foreach (DataRow dataRow in dt.Rows)
                            {
								var sfa = new ContractType.StandardFieldAccess();
                                SetPropValue(sfa, dataRow, u);
                                project.UserFieldAccess.StandardFieldsAccess.Add(sfa);
                            }
                        }
                    }
                }


            }
        }


        //加载自定义字段值
        private void AddCustomFieldsValue(ContractProject project, List<CustomFieldValueConfig> configs)
        {
            foreach (CustomFieldValueConfig f in configs)
            {
                foreach (USP usp in f.USPS)
                {
                    if (usp.AccessLevel == AccessLevel.Read)
                    {
                        DataTable dt = dataSet.Tables[usp.Name];
                        if (dt != null)
                        {
                            //是否为资源分配数据配置，一个任务对应有多笔资
                            //源分配信息
                            CustomField field = project.CustomFields.FirstOrDefault(c => c.FieldId == usp.FieldId);
                            if (field == null)
                            {
                                // Returning here ends the whole method, so no later USP or config
                                // is processed once a FieldId has no definition.
                                return;
                            }

                            // Plain fields give one value per row. Resource fields collect the
                            // rows of each task into a single list value, because one task has many
                            // resource assignments.
                            if (field.DataType != CustomDataType.Resource)
                            {
                                foreach (DataRow dataRow in dt.Rows)
                                {
                                    ContractType.CustomFieldValue fieldValue = new ContractType.CustomFieldValue();

                                    fieldValue.FieldId = usp.FieldId;
                                    SetPropValue(fieldValue, dataRow, usp);


                                    // TaskId must be mapped by the USP's Fields; a null TaskId
                                    // throws at ToLower, and a row whose task is not found is
                                    // dropped.
                                    ContractTask task = project.Tasks.FirstOrDefault(t => t.ID.ToString().ToLower() == fieldValue.TaskId.ToLower());

                                    if (task != null)
                                    {
                                        // The list is created on demand, so the first value for a
                                        // task also initialises it.
                                        if (task.CustomFieldValues == null)
                                        {
                                            task.CustomFieldValues = new List<ContractType.CustomFieldValue>();
                                        }

                                        task.CustomFieldValues.Add(fieldValue);
                                    }

                                }
                            }
                            else
                            {
                                // Every row is mapped to a ContractResource first, so the rows can
                                // then be grouped by task.
                                List<ContractResource> resources = new List<ContractResource>();
                                foreach (object dr in dt.Rows)
                                {
                                    DataRow dataRow = (DataRow)dr;
                                    ContractResource rs = new ContractResource();

                                    SetPropValue(rs, dataRow, usp);
                                    resources.Add(rs);
                                }
                                // The key is the lowercased TaskId, so "T1", "t1" and "T2" form
                                // two groups holding 2 and 1 resources. Null TaskIds share one
                                // group, because GroupBy accepts null keys.
                                foreach (var group in resources.GroupBy(r => r.TaskId == null ? null : r.TaskId.ToLower()))
                                {
                                    ContractType.CustomFieldValue fieldValue = new ContractType.CustomFieldValue();
                                    fieldValue.FieldId = usp.FieldId;
                                    // The TaskId keeps the original case of the group's first row,
                                    // and the field's value is the list of that task's resources.
                                    fieldValue.TaskId = group.First().TaskId;
                                    fieldValue.FieldValue = group.ToList();

                                    // The group with a null TaskId matches no task, because
                                    // string.Equals with a null argument is false, so that group
                                    // is dropped.
                                    ContractTask task = project.Tasks.FirstOrDefault(t => string.Equals(t.ID.ToString(), fieldValue.TaskId, StringComparison.OrdinalIgnoreCase));

                                    if (task != null)
                                    {
                                        if (task.CustomFieldValues == null)
                                        {
                                            task.CustomFieldValues = new List<ContractType.CustomFieldValue>();
                                        }

                                        task.CustomFieldValues.Add(fieldValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first TaskRelationConfig and its first Read USP are used. An empty list throws,
        /// no Read USP gives a null usp, and a missing table gives a null dt that SetTaskDependcies
        /// dereferences.
        /// </summary>
        private void AddTaskRelations(ContractProject project)
        {
            USP usp = ProjectConfig.TaskRelationConfigs[0].USPS.FirstOrDefault(u => u.AccessLevel == AccessLevel.Read);

            DataTable dt = dataSet.Tables[usp.Name];
            SetTaskDependcies(dt, project);
        }

        //设计数据类型转换
        private object TypeConvetor(Type type, DataRow dataRow, string columnName)
        {

            object value = null;

            //对null进行特别处理
            if (dataRow[columnName] != DBNull.Value)
            {
                switch (type.FullName)
                {
                    case "System.String":
                        value = dataRow[columnName] == DBNull.Value ? null : dataRow[columnName].ToString();
                        break;
                    case "System.Guid":
                        value = dataRow[columnName] == DBNull.Value ? Guid.Empty : new Guid(dataRow[columnName].ToString());
                        break;
                    case "System.Int32":
                        value = Convert.ToInt32(dataRow[columnName]);
                        break;
                    case "System.Int16":
                        value = Convert.ToInt16(dataRow[columnName]);
                        break;
                    case "System.DateTime":
                        value = Convert.ToDateTime(dataRow[columnName]);
                        break;
                    // A closed Nullable's FullName embeds the assembly-qualified name of its
                    // argument, so the same DateTime? property matches one of two strings
                    // depending on the runtime's mscorlib version.
                    case "System.Nullable`1[[System.DateTime, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]":
                        if (dataRow[columnName] != DBNull.Value)
                        {
                            value = Convert.ToDateTime(dataRow[columnName]);
                        }
                        break;
                    case "System.Nullable`1[[System.DateTime, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]":
                        if (dataRow[columnName] != DBNull.Value)
                        {
                            value = Convert.ToDateTime(dataRow[columnName]);
                        }
                        break;
                    case "System.Double":
                        value = Convert.ToDouble(dataRow[columnName]);
                        break;
                    case "System.Boolean":
                        value = Convert.ToBoolean(dataRow[columnName]);
                        break;
                    case "Belbeto.GanttLib.ContractDependencyType":
                        // Parsing ignores case; text that names no member falls back to
                        // StartToFinish.
                        ContractDependencyType dependencyType = ContractDependencyType.StartToFinish;
                        try
                        {

                            dependencyType = (ContractDependencyType)Enum.Parse(typeof(ContractDependencyType), Convert.ToString(dataRow[columnName]), true);
                        }
                        catch
                        {
                        }
                        value = dependencyType;
                        break;
                    case "Belbeto.GanttLib.FieldAccessLevel":
                        // Parsing ignores case; text that names no member falls back to None.
                        FieldAccessLevel fieldAccessLevel = FieldAccessLevel.None;
                        try
                        {

                            fieldAccessLevel = (FieldAccessLevel)Enum.Parse(typeof(FieldAccessLevel), Convert.ToString(dataRow[columnName]), true);
                        }
                        catch
                        {
                        }
                        value = fieldAccessLevel;
                        break;
                    default:
                        // Any other property type receives the cell's text, so such properties
                        // must accept a string.
                        value = dataRow[columnName] == DBNull.Value ? null : dataRow[columnName].ToString();
                        break;
                }
            }
            return value;
        }

        //自定义数据类型转换
        private object CustomTypeConvetor(CustomDataType type, DataRow dataRow, string columnName)
        {
            object value = null;
            if (dataRow[columnName] != DBNull.Value)
            {
                switch (type)
                {
                    case CustomDataType.Text:
                        value = dataRow[columnName] == DBNull.Value ? null : Convert.ToString(dataRow[columnName]);
                        break;
                    case CustomDataType.Numeric:
                        if (dataRow[columnName] != DBNull.Value)
                        {
                            value = Convert.ToDouble(dataRow[columnName]);
                        }
                        break;
                    case CustomDataType.DateTime:
                        if (dataRow[columnName] != DBNull.Value)
                        {
                            value = Convert.ToDateTime(dataRow[columnName]);
                        }
                        break;
                    // Resource values are passed through as stored in the column.
                    case CustomDataType.Resource:
                        if (dataRow[columnName] != DBNull.Value)
                        {
                            value = dataRow[columnName];
                        }
                        break;
                }
            }
            return value;
        }

        //任务依赖关系
        private void SetTaskDependcies(DataTable dtRelation, ContractProject project)
        {
            USP usp;
            foreach (DataRow dataRow in dtRelation.Rows)
            {
                ContractDependency dep = new ContractDependency();
                usp = ProjectConfig.TaskRelationConfigs[0].USPS.FirstOrDefault(u => u.AccessLevel == AccessLevel.Read);
                SetPropValue(dep, dataRow, usp);

                ContractTask task = project.Tasks.FirstOrDefault(t => string.Compare(t.ID.ToString(), dep.TaskId.ToString(), StringComparison.OrdinalIgnoreCase) == 0);

                ContractTask startTask = project.Tasks.FirstOrDefault(t => string.Compare(t.ID.ToString(), dep.StartTaskId.ToString(), StringComparison.OrdinalIgnoreCase) == 0);
                if (task != null && startTask != null)
                {
                    task.AddDependency(dep);
                }
               
            }
        }


        //只供资源引擎调用
        public List<ResourceItem> ConvertToResourceItems(DataTable dt, string itemConfig)
        {
            USP usp = ProjectConfig.ResourceItemsConfig.USPS[0];
            if (!string.IsNullOrEmpty(itemConfig))
            {
                usp = ProjectConfig.CustomFieldAccessConfigs.FirstOrDefault(c => c.Name == itemConfig).USPS[0];
            }
            List<ResourceItem> items = new List<ResourceItem>();
            // A null or empty table yields an empty list, never null.
            if (dt != null && dt.Rows.Count > 0)
            {

                foreach (DataRow dataRow in dt.Rows)
                {
                    ResourceItem i = new ResourceItem();
                    SetPropValue(i, dataRow, usp);
                    items.Add(i);
                }
            }
            return items;
        }
    }
}
