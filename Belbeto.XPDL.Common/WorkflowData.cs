/*
 * Strongly typed DataSet for workflow data: process instances, activity instances keyed on
 * ACTIVITYINSTANCEID, an untyped extension table and forwarding rows. Each typed table defines its
 * upper-case columns in InitClass and caches them in internal DataColumn fields through InitVars.
 * It also creates its own row class, whose properties read and write through those cached columns
 * with the shared GetString, SetString and GetValue helpers. The constructor and Clone both end
 * with InitVars, because the table references here and the column references in each table must
 * point at the current objects.
 */
using System;
using System.Collections;
using System.Data;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// 流程实例数据(强类型数据集)：流程实例、活动实例、活动实例扩展、活动转发四张表。
    /// 列名就是工作流库的列名(大写)；表名、列名的查找都不区分大小写，
    /// 所以按 "WORKFLOWPROCESSINSTANCE" 装载、按 "ActivityInstanceId='...'" 过滤都能对上。
    /// 字符串列为 DBNull 时返回 null，值类型列为 DBNull 时抛出 StrongTypingException(先用 Is…Null 判断)。
    /// </summary>
    [Serializable]
    public class WorkflowData : DataSet
    {
        /// <summary>
        /// Cached typed references to the four tables. Only InitVars assigns them, so any path that
        /// replaces the Tables contents must call it again.
        /// </summary>
        private WorkflowProcessInstanceDataTable tableWorkflowProcessInstance;
        private ProcessActivityInstanceDataTable tableProcessActivityInstance;
        private ActivityInstanceExtendDataTable tableActivityInstanceExtend;
        private ActivityInstanceForwardDataTable tableActivityInstanceForward;

        /// <summary>
        /// The tables must be added before InitVars runs, because InitVars finds them by name and
        /// casts each one to its typed class.
        /// </summary>
        public WorkflowData()
        {
            this.DataSetName = "WorkflowData";
            base.Tables.Add(new WorkflowProcessInstanceDataTable());
            base.Tables.Add(new ProcessActivityInstanceDataTable());
            base.Tables.Add(new ActivityInstanceExtendDataTable());
            base.Tables.Add(new ActivityInstanceForwardDataTable());
            this.InitVars();
        }

        /// <summary>
        /// Returns the cached reference, not a fresh lookup in Tables.
        /// </summary>
        public WorkflowProcessInstanceDataTable WorkflowProcessInstance
        {
            get { return this.tableWorkflowProcessInstance; }
        }

        /// <summary>
        /// Typed activity instance table; use its FindByActivityInstanceId for keyed access.
        /// </summary>
        public ProcessActivityInstanceDataTable ProcessActivityInstance
        {
            get { return this.tableProcessActivityInstance; }
        }

        /// <summary>
        /// Untyped extension table whose rows are read by column name.
        /// </summary>
        public ActivityInstanceExtendDataTable ActivityInstanceExtend
        {
            get { return this.tableActivityInstanceExtend; }
        }

        public ActivityInstanceForwardDataTable ActivityInstanceForward
        {
            get { return this.tableActivityInstanceForward; }
        }

        public override DataSet Clone()
        {
            // DataSet.Clone builds the copy from this same runtime type, so the cast holds. The
            // copy has the schema and no rows.
            WorkflowData clone = (WorkflowData)base.Clone();
            clone.InitVars();
            return clone;
        }

        /// <summary>
        /// 克隆后表对象换了新的，重新取表和列。
        /// </summary>
        private void InitVars()
        {
            // Each lookup uses the TableName that the table's own constructor assigns, so the
            // names here and there must stay in step.
            this.tableWorkflowProcessInstance = (WorkflowProcessInstanceDataTable)base.Tables["WorkflowProcessInstance"];
            this.tableProcessActivityInstance = (ProcessActivityInstanceDataTable)base.Tables["ProcessActivityInstance"];
            this.tableActivityInstanceExtend = (ActivityInstanceExtendDataTable)base.Tables["ActivityInstanceExtend"];
            this.tableActivityInstanceForward = (ActivityInstanceForwardDataTable)base.Tables["ActivityInstanceForward"];
            // The extension table is left out because it keeps no column fields. The other three
            // rebind their column references after a clone.
            this.tableWorkflowProcessInstance.InitVars();
            this.tableProcessActivityInstance.InitVars();
            this.tableActivityInstanceForward.InitVars();
        }

        private static string GetString(DataRow row, DataColumn column)
        {
            object value = row[column];
            // A non-string value would throw InvalidCastException, but every column read through
            // here is declared as string.
            return value == DBNull.Value ? null : (string)value;
        }

        private static void SetString(DataRow row, DataColumn column, string value)
        {
            // Null becomes DBNull, so the value round-trips: SetString(row, c, null) followed by
            // GetString(row, c) returns null.
            row[column] = (object)value ?? DBNull.Value;
        }

        private static T GetValue<T>(DataRow row, DataColumn column) where T : struct
        {
            object value = row[column];
            // Example: PriorityLevel on a fresh row whose column was never set holds DBNull, so
            // this throws instead of returning 0.
            if (value == DBNull.Value)
            {
                throw new StrongTypingException("表 " + column.Table.TableName + " 中列 " + column.ColumnName + " 的值为 DBNull。", null);
            }
            // The unbox needs the stored type to be exactly T. Each caller pairs T with its
            // column's declared type: int, DateTime or decimal.
            return (T)value;
        }

        #region WorkflowProcessInstanceDataTable
        /// <summary>
        /// 流程实例表(WORKFLOWPROCESSINSTANCE)。
        /// </summary>
        [Serializable]
        public class WorkflowProcessInstanceDataTable : DataTable, IEnumerable
        {
            /// <summary>
            /// Column references read by the row accessors. They are internal so
            /// WorkflowProcessInstanceRow can use them, and InitVars rebinds them.
            /// </summary>
            internal DataColumn ProcessInstanceIdColumn;
            internal DataColumn ProcessInstanceNameColumn;
            internal DataColumn ParentProcessInstanceIdColumn;
            internal DataColumn ParentActivityInstanceIdColumn;
            internal DataColumn PackageNameColumn;
            internal DataColumn ProcessIdColumn;
            internal DataColumn ProcessNameColumn;
            internal DataColumn FormIdColumn;
            internal DataColumn PriorityLevelColumn;
            internal DataColumn SecretLevelColumn;
            internal DataColumn CreatorIdColumn;
            internal DataColumn CreatorNameColumn;
            internal DataColumn CreatorOrganizationIdColumn;
            internal DataColumn CreatorOrganizationNameColumn;
            internal DataColumn StartDateTimeColumn;
            internal DataColumn FinishDateTimeColumn;
            internal DataColumn BusinessIdColumn;
            internal DataColumn ProcessStatusColumn;
            internal DataColumn LastRunDateColumn;
            internal DataColumn ProcessModeColumn;

            public WorkflowProcessInstanceDataTable()
            {
                this.TableName = "WorkflowProcessInstance";
                // InitClass must come first. InitVars looks the columns up by name, and a name not
                // yet added would leave its field null.
                this.InitClass();
                this.InitVars();
            }

            public int Count
            {
                // Counts every entry in Rows, including rows marked Deleted whose changes have not
                // been accepted.
                get { return this.Rows.Count; }
            }

            public WorkflowProcessInstanceRow this[int index]
            {
                // The cast holds because NewRowFromBuilder makes every row of this table a
                // WorkflowProcessInstanceRow. An index outside 0..Count-1 throws
                // IndexOutOfRangeException.
                get { return (WorkflowProcessInstanceRow)this.Rows[index]; }
            }

            public WorkflowProcessInstanceRow NewWorkflowProcessInstanceRow()
            {
                // The row is created detached and joins the table only when it is passed to
                // Rows.Add.
                return (WorkflowProcessInstanceRow)this.NewRow();
            }

            public IEnumerator GetEnumerator()
            {
                // DataTable does not implement IEnumerable itself, so this lets foreach run over
                // the table directly. Items come back as object and need a cast to the row type.
                return this.Rows.GetEnumerator();
            }

            public override DataTable Clone()
            {
                // The copy has columns but no rows, and InitVars reassigns its column fields to
                // its own columns.
                WorkflowProcessInstanceDataTable clone = (WorkflowProcessInstanceDataTable)base.Clone();
                clone.InitVars();
                return clone;
            }

            protected override DataTable CreateInstance()
            {
                // DataTable calls this when it needs a new table of the same kind, for example in
                // Clone, so copies stay typed.
                return new WorkflowProcessInstanceDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Every row the table creates, whether through NewRow or while loading data, comes
                // out as the typed row class.
                return new WorkflowProcessInstanceRow(builder);
            }

            protected override Type GetRowType()
            {
                // Tells DataTable which row type to use when it builds arrays of rows for this
                // table.
                return typeof(WorkflowProcessInstanceRow);
            }

            private void InitClass()
            {
                // Column names are upper case. Name lookups in DataColumnCollection fall back to a
                // case-insensitive match, so PROCESSINSTANCEID and ProcessInstanceId find the same
                // column.
                this.Columns.Add("PROCESSINSTANCEID", typeof(string));
                this.Columns.Add("PROCESSINSTANCENAME", typeof(string));
                this.Columns.Add("PARENTPROCESSINSTANCEID", typeof(string));
                this.Columns.Add("PARENTACTIVITYINSTANCEID", typeof(string));
                this.Columns.Add("PACKAGENAME", typeof(string));
                this.Columns.Add("PROCESSID", typeof(string));
                this.Columns.Add("PROCESSNAME", typeof(string));
                this.Columns.Add("FORMID", typeof(string));
                // PRIORITYLEVEL, SECRETLEVEL and PROCESSSTATUS are int, and the three date columns
                // are DateTime. Their row properties throw while the value is DBNull.
                this.Columns.Add("PRIORITYLEVEL", typeof(int));
                this.Columns.Add("SECRETLEVEL", typeof(int));
                this.Columns.Add("CREATORID", typeof(string));
                this.Columns.Add("CREATORNAME", typeof(string));
                this.Columns.Add("CREATORORGANIZATIONID", typeof(string));
                this.Columns.Add("CREATORORGANIZATIONNAME", typeof(string));
                this.Columns.Add("STARTDATETIME", typeof(DateTime));
                this.Columns.Add("FINISHDATETIME", typeof(DateTime));
                this.Columns.Add("BUSINESSID", typeof(string));
                this.Columns.Add("PROCESSSTATUS", typeof(int));
                this.Columns.Add("LASTRUNDATE", typeof(DateTime));
                // PROCESSMODE also exists on the activity table as a separate column object. A
                // field of one table cannot index rows of the other, because DataRow rejects a
                // column from another table.
                this.Columns.Add("PROCESSMODE", typeof(string));
            }

            /// <summary>
            /// Internal rather than private, so WorkflowData.InitVars can rerun it on a cloned
            /// table.
            /// </summary>
            internal void InitVars()
            {
                // Each field is bound to the column of the same name in this instance, so a
                // clone's fields point at the clone's columns.
                this.ProcessInstanceIdColumn = this.Columns["PROCESSINSTANCEID"];
                this.ProcessInstanceNameColumn = this.Columns["PROCESSINSTANCENAME"];
                this.ParentProcessInstanceIdColumn = this.Columns["PARENTPROCESSINSTANCEID"];
                this.ParentActivityInstanceIdColumn = this.Columns["PARENTACTIVITYINSTANCEID"];
                this.PackageNameColumn = this.Columns["PACKAGENAME"];
                this.ProcessIdColumn = this.Columns["PROCESSID"];
                this.ProcessNameColumn = this.Columns["PROCESSNAME"];
                this.FormIdColumn = this.Columns["FORMID"];
                this.PriorityLevelColumn = this.Columns["PRIORITYLEVEL"];
                this.SecretLevelColumn = this.Columns["SECRETLEVEL"];
                this.CreatorIdColumn = this.Columns["CREATORID"];
                this.CreatorNameColumn = this.Columns["CREATORNAME"];
                this.CreatorOrganizationIdColumn = this.Columns["CREATORORGANIZATIONID"];
                this.CreatorOrganizationNameColumn = this.Columns["CREATORORGANIZATIONNAME"];
                this.StartDateTimeColumn = this.Columns["STARTDATETIME"];
                this.FinishDateTimeColumn = this.Columns["FINISHDATETIME"];
                this.BusinessIdColumn = this.Columns["BUSINESSID"];
                this.ProcessStatusColumn = this.Columns["PROCESSSTATUS"];
                this.LastRunDateColumn = this.Columns["LASTRUNDATE"];
                this.ProcessModeColumn = this.Columns["PROCESSMODE"];
            }
        }
        #endregion

        #region ProcessActivityInstanceDataTable
        /// <summary>
        /// 活动实例表(PROCESSACTIVITYINSTANCE)，主键 ACTIVITYINSTANCEID。
        /// </summary>
        [Serializable]
        public class ProcessActivityInstanceDataTable : DataTable, IEnumerable
        {
            /// <summary>
            /// Column references for ProcessActivityInstanceRow; they are valid only after InitVars
            /// has run for this table instance.
            /// </summary>
            internal DataColumn ActivityInstanceIdColumn;
            internal DataColumn ActivitySequenceIdColumn;
            internal DataColumn ProcessInstanceIdColumn;
            internal DataColumn ParentInstanceIdColumn;
            internal DataColumn ActivityIdColumn;
            internal DataColumn ActivityNameColumn;
            internal DataColumn ParticipantNameColumn;
            internal DataColumn ActivityStatusColumn;
            internal DataColumn ActivitySetIdColumn;
            internal DataColumn ActivitySetInstanceIdColumn;
            internal DataColumn ActivityLevelCodeColumn;
            internal DataColumn ActivityTypeColumn;
            internal DataColumn PartIdColumn;
            internal DataColumn PartNameColumn;
            internal DataColumn PartOrganizationIdColumn;
            internal DataColumn PartOrganizationNameColumn;
            internal DataColumn DeputyIdColumn;
            internal DataColumn DeputyNameColumn;
            internal DataColumn ReceiveDateTimeColumn;
            internal DataColumn FinishDateTimeColumn;
            internal DataColumn BaseOrganizationIdColumn;
            internal DataColumn AlertDateTimeColumn;
            internal DataColumn AlertTimesColumn;
            internal DataColumn WorkTimeColumn;
            internal DataColumn PreAlertColumn;
            internal DataColumn ExtendedAttributeColumn;
            internal DataColumn ProcessModeColumn;

            public ProcessActivityInstanceDataTable()
            {
                this.TableName = "ProcessActivityInstance";
                // InitClass adds the columns and the primary key before InitVars binds the fields
                // to them.
                this.InitClass();
                this.InitVars();
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            public ProcessActivityInstanceRow this[int index]
            {
                // Indexes into Rows. The cast holds because every row this table makes is a
                // ProcessActivityInstanceRow.
                get { return (ProcessActivityInstanceRow)this.Rows[index]; }
            }

            public ProcessActivityInstanceRow NewProcessActivityInstanceRow()
            {
                // The row is detached. Fill ActivityInstanceId before passing it to
                // AddProcessActivityInstanceRow, since the key column refuses null.
                return (ProcessActivityInstanceRow)this.NewRow();
            }

            public void AddProcessActivityInstanceRow(ProcessActivityInstanceRow row)
            {
                // Adding fails when the row belongs to another table (ArgumentException), when
                // ACTIVITYINSTANCEID is null (NoNullAllowedException), or when another row already
                // has the same id (ConstraintException).
                this.Rows.Add(row);
            }

            /// <summary>
            /// 按主键查找，找不到返回 null；数据集不区分大小写，小写的 Guid 文本也能找到大写存储的标识。
            /// </summary>
            public ProcessActivityInstanceRow FindByActivityInstanceId(string activityInstanceId)
            {
                // The one-element key array matches the single key column, and Rows.Find uses the
                // index built for the primary key instead of scanning rows.
                return (ProcessActivityInstanceRow)this.Rows.Find(new object[] { activityInstanceId });
            }

            public IEnumerator GetEnumerator()
            {
                // Enumerates Rows as object in collection order, including rows marked Deleted.
                return this.Rows.GetEnumerator();
            }

            public override DataTable Clone()
            {
                // The clone copies the schema, primary key included, and InitVars then rebinds the
                // fields to the copy's columns.
                ProcessActivityInstanceDataTable clone = (ProcessActivityInstanceDataTable)base.Clone();
                clone.InitVars();
                return clone;
            }

            protected override DataTable CreateInstance()
            {
                // Lets DataTable produce copies of this typed class when cloning.
                return new ProcessActivityInstanceDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Builds the typed row, whose constructor caches this table so property access
                // needs no lookup.
                return new ProcessActivityInstanceRow(builder);
            }

            protected override Type GetRowType()
            {
                // Reports the typed row class to DataTable for the row arrays it builds.
                return typeof(ProcessActivityInstanceRow);
            }

            private void InitClass()
            {
                this.Columns.Add("ACTIVITYINSTANCEID", typeof(string));
                this.Columns.Add("ACTIVITYSEQUENCEID", typeof(string));
                this.Columns.Add("PROCESSINSTANCEID", typeof(string));
                this.Columns.Add("PARENTINSTANCEID", typeof(string));
                this.Columns.Add("ACTIVITYID", typeof(string));
                this.Columns.Add("ACTIVITYNAME", typeof(string));
                this.Columns.Add("PARTICIPANTNAME", typeof(string));
                // ACTIVITYSTATUS and ALERTTIMES are int, WORKTIME and PREALERT are decimal, and
                // the three date columns are DateTime. All other columns are strings.
                this.Columns.Add("ACTIVITYSTATUS", typeof(int));
                this.Columns.Add("ACTIVITYSETID", typeof(string));
                this.Columns.Add("ACTIVITYSETINSTANCEID", typeof(string));
                this.Columns.Add("ACTIVITYLEVELCODE", typeof(string));
                // ACTIVITYTYPE is a string column, so activity types are held as text, not as enum
                // numbers.
                this.Columns.Add("ACTIVITYTYPE", typeof(string));
                this.Columns.Add("PARTID", typeof(string));
                this.Columns.Add("PARTNAME", typeof(string));
                this.Columns.Add("PARTORGANIZATIONID", typeof(string));
                this.Columns.Add("PARTORGANIZATIONNAME", typeof(string));
                this.Columns.Add("DEPUTYID", typeof(string));
                this.Columns.Add("DEPUTYNAME", typeof(string));
                this.Columns.Add("RECEIVEDATETIME", typeof(DateTime));
                this.Columns.Add("FINISHDATETIME", typeof(DateTime));
                this.Columns.Add("BASEORGANIZATIONID", typeof(string));
                this.Columns.Add("ALERTDATETIME", typeof(DateTime));
                this.Columns.Add("ALERTTIMES", typeof(int));
                this.Columns.Add("WORKTIME", typeof(decimal));
                this.Columns.Add("PREALERT", typeof(decimal));
                this.Columns.Add("EXTENDEDATTRIBUTE", typeof(string));
                this.Columns.Add("PROCESSMODE", typeof(string));
                // Setting the key after the columns exist makes ACTIVITYINSTANCEID unique and
                // non-null, and builds the index that Rows.Find uses.
                this.PrimaryKey = new DataColumn[] { this.Columns["ACTIVITYINSTANCEID"] };
            }

            internal void InitVars()
            {
                // Binds each field to this instance's column. It is called from the constructor
                // and again after Clone.
                this.ActivityInstanceIdColumn = this.Columns["ACTIVITYINSTANCEID"];
                this.ActivitySequenceIdColumn = this.Columns["ACTIVITYSEQUENCEID"];
                this.ProcessInstanceIdColumn = this.Columns["PROCESSINSTANCEID"];
                this.ParentInstanceIdColumn = this.Columns["PARENTINSTANCEID"];
                this.ActivityIdColumn = this.Columns["ACTIVITYID"];
                this.ActivityNameColumn = this.Columns["ACTIVITYNAME"];
                this.ParticipantNameColumn = this.Columns["PARTICIPANTNAME"];
                this.ActivityStatusColumn = this.Columns["ACTIVITYSTATUS"];
                this.ActivitySetIdColumn = this.Columns["ACTIVITYSETID"];
                this.ActivitySetInstanceIdColumn = this.Columns["ACTIVITYSETINSTANCEID"];
                this.ActivityLevelCodeColumn = this.Columns["ACTIVITYLEVELCODE"];
                this.ActivityTypeColumn = this.Columns["ACTIVITYTYPE"];
                this.PartIdColumn = this.Columns["PARTID"];
                this.PartNameColumn = this.Columns["PARTNAME"];
                this.PartOrganizationIdColumn = this.Columns["PARTORGANIZATIONID"];
                this.PartOrganizationNameColumn = this.Columns["PARTORGANIZATIONNAME"];
                this.DeputyIdColumn = this.Columns["DEPUTYID"];
                this.DeputyNameColumn = this.Columns["DEPUTYNAME"];
                this.ReceiveDateTimeColumn = this.Columns["RECEIVEDATETIME"];
                this.FinishDateTimeColumn = this.Columns["FINISHDATETIME"];
                this.BaseOrganizationIdColumn = this.Columns["BASEORGANIZATIONID"];
                this.AlertDateTimeColumn = this.Columns["ALERTDATETIME"];
                this.AlertTimesColumn = this.Columns["ALERTTIMES"];
                this.WorkTimeColumn = this.Columns["WORKTIME"];
                this.PreAlertColumn = this.Columns["PREALERT"];
                this.ExtendedAttributeColumn = this.Columns["EXTENDEDATTRIBUTE"];
                this.ProcessModeColumn = this.Columns["PROCESSMODE"];
            }
        }
        #endregion

        #region ActivityInstanceExtendDataTable
        /// <summary>
        /// 活动实例扩展表(ACTIVITYINSTANCEEXTEND)：处理意见、数字签名和审批结果，按列名存取。
        /// </summary>
        [Serializable]
        public class ActivityInstanceExtendDataTable : DataTable
        {
            /// <summary>
            /// Builds the columns directly rather than through InitClass and InitVars, because
            /// there are no column fields to bind.
            /// </summary>
            public ActivityInstanceExtendDataTable()
            {
                this.TableName = "ActivityInstanceExtend";
                // No primary key is set, so several rows may share an ACTIVITYINSTANCEID.
                this.Columns.Add("ACTIVITYINSTANCEID", typeof(string));
                this.Columns.Add("PROCESSINSTANCEID", typeof(string));
                this.Columns.Add("PREACTIVITYINSTANCEID", typeof(string));
                this.Columns.Add("DIGITALSIGNSTRING", typeof(string));
                this.Columns.Add("OPINIONCONTENT", typeof(string));
                this.Columns.Add("APPROVERESULT", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                // Keeps a clone of this table typed as ActivityInstanceExtendDataTable.
                return new ActivityInstanceExtendDataTable();
            }
        }
        #endregion

        #region ActivityInstanceForwardDataTable
        /// <summary>
        /// 活动转发(传阅)表(ACTIVITYINSTANCEFORWARD)。
        /// </summary>
        [Serializable]
        public class ActivityInstanceForwardDataTable : DataTable, IEnumerable
        {
            /// <summary>
            /// Column references used by ActivityInstanceForwardRow; InitVars rebinds them to the
            /// current instance's columns.
            /// </summary>
            internal DataColumn ForwardIdColumn;
            internal DataColumn FormIdColumn;
            internal DataColumn ProcessInstanceIdColumn;
            internal DataColumn ActivityInstanceIdColumn;
            internal DataColumn SendUserIdColumn;
            internal DataColumn SendUserNameColumn;
            internal DataColumn ReceiveUserIdColumn;
            internal DataColumn ReceiveUserNameColumn;
            internal DataColumn ProcessInstanceNameColumn;
            internal DataColumn ReceiveDateTimeColumn;
            internal DataColumn ExtendIdColumn;

            public ActivityInstanceForwardDataTable()
            {
                this.TableName = "ActivityInstanceForward";
                this.InitClass();
                // InitClass runs first so that InitVars finds each column; the reverse order would
                // leave every field null.
                this.InitVars();
            }

            public int Count
            {
                // Counts all entries in Rows, including deleted rows whose changes have not been
                // accepted.
                get { return this.Rows.Count; }
            }

            public ActivityInstanceForwardRow this[int index]
            {
                // The cast holds for every row made by this table, since NewRowFromBuilder always
                // returns the typed class.
                get { return (ActivityInstanceForwardRow)this.Rows[index]; }
            }

            public ActivityInstanceForwardRow NewActivityInstanceForwardRow()
            {
                // Returns a detached row, which is stored only after Rows.Add.
                return (ActivityInstanceForwardRow)this.NewRow();
            }

            public IEnumerator GetEnumerator()
            {
                // Yields rows as object; cast each one to ActivityInstanceForwardRow inside
                // foreach.
                return this.Rows.GetEnumerator();
            }

            public override DataTable Clone()
            {
                // The copy starts without rows. InitVars ties its column fields to its own columns
                // before it is returned.
                ActivityInstanceForwardDataTable clone = (ActivityInstanceForwardDataTable)base.Clone();
                clone.InitVars();
                return clone;
            }

            protected override DataTable CreateInstance()
            {
                // Keeps copies of the forwarding table typed.
                return new ActivityInstanceForwardDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Every row of this table is created here as an ActivityInstanceForwardRow.
                return new ActivityInstanceForwardRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(ActivityInstanceForwardRow);
            }

            private void InitClass()
            {
                // Only RECEIVEDATETIME is a value type here. The other ten columns are strings and
                // read back as null when unset.
                this.Columns.Add("FORWARDID", typeof(string));
                this.Columns.Add("FORMID", typeof(string));
                this.Columns.Add("PROCESSINSTANCEID", typeof(string));
                this.Columns.Add("ACTIVITYINSTANCEID", typeof(string));
                this.Columns.Add("SENDUSERID", typeof(string));
                this.Columns.Add("SENDUSERNAME", typeof(string));
                this.Columns.Add("RECEIVEUSERID", typeof(string));
                this.Columns.Add("RECEIVEUSERNAME", typeof(string));
                this.Columns.Add("PROCESSINSTANCENAME", typeof(string));
                this.Columns.Add("RECEIVEDATETIME", typeof(DateTime));
                this.Columns.Add("EXTENDID", typeof(string));
            }

            internal void InitVars()
            {
                // Each field looks up the column of that name from InitClass; a name that differed
                // would leave its field null.
                this.ForwardIdColumn = this.Columns["FORWARDID"];
                this.FormIdColumn = this.Columns["FORMID"];
                this.ProcessInstanceIdColumn = this.Columns["PROCESSINSTANCEID"];
                this.ActivityInstanceIdColumn = this.Columns["ACTIVITYINSTANCEID"];
                this.SendUserIdColumn = this.Columns["SENDUSERID"];
                this.SendUserNameColumn = this.Columns["SENDUSERNAME"];
                this.ReceiveUserIdColumn = this.Columns["RECEIVEUSERID"];
                this.ReceiveUserNameColumn = this.Columns["RECEIVEUSERNAME"];
                this.ProcessInstanceNameColumn = this.Columns["PROCESSINSTANCENAME"];
                this.ReceiveDateTimeColumn = this.Columns["RECEIVEDATETIME"];
                this.ExtendIdColumn = this.Columns["EXTENDID"];
            }
        }
        #endregion

        #region WorkflowProcessInstanceRow
        /// <summary>
        /// 流程实例行。
        /// </summary>
        public class WorkflowProcessInstanceRow : DataRow
        {
            /// <summary>
            /// The owning table, cast once when the row is built. The properties read its column
            /// fields on every access, so they follow a rebind by InitVars.
            /// </summary>
            private WorkflowProcessInstanceDataTable tableWorkflowProcessInstance;

            internal WorkflowProcessInstanceRow(DataRowBuilder builder) : base(builder)
            {
                // DataRow sets Table from the builder before this body runs, so the cast sees the
                // table that is creating the row.
                this.tableWorkflowProcessInstance = (WorkflowProcessInstanceDataTable)this.Table;
            }

            public string ProcessInstanceId
            {
                // Reads through the cached column object rather than the name, so no lookup
                // happens per call.
                get { return GetString(this, this.tableWorkflowProcessInstance.ProcessInstanceIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.ProcessInstanceIdColumn, value); }
            }

            public string ProcessInstanceName
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.ProcessInstanceNameColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.ProcessInstanceNameColumn, value); }
            }

            /// <summary>
            /// A null result means the column is DBNull, and IsParentProcessInstanceIdNull gives
            /// the same answer without reading.
            /// </summary>
            public string ParentProcessInstanceId
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.ParentProcessInstanceIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.ParentProcessInstanceIdColumn, value); }
            }

            /// <summary>
            /// ParentActivityInstanceId has no Is…Null helper; a null result here means DBNull.
            /// </summary>
            public string ParentActivityInstanceId
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.ParentActivityInstanceIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.ParentActivityInstanceIdColumn, value); }
            }

            public string PackageName
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.PackageNameColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.PackageNameColumn, value); }
            }

            public string ProcessId
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.ProcessIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.ProcessIdColumn, value); }
            }

            public string ProcessName
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.ProcessNameColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.ProcessNameColumn, value); }
            }

            public string FormId
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.FormIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.FormIdColumn, value); }
            }

            /// <summary>
            /// Reading throws StrongTypingException while the column is DBNull, for example on a
            /// row made by NewWorkflowProcessInstanceRow that has not been filled yet.
            /// </summary>
            public int PriorityLevel
            {
                get { return GetValue<int>(this, this.tableWorkflowProcessInstance.PriorityLevelColumn); }
                // The setter boxes the int straight into the row and cannot store DBNull. To clear
                // the column, assign DBNull.Value through the row indexer.
                set { this[this.tableWorkflowProcessInstance.PriorityLevelColumn] = value; }
            }

            /// <summary>
            /// Same rule as PriorityLevel: an int that must be set before it is read.
            /// </summary>
            public int SecretLevel
            {
                get { return GetValue<int>(this, this.tableWorkflowProcessInstance.SecretLevelColumn); }
                set { this[this.tableWorkflowProcessInstance.SecretLevelColumn] = value; }
            }

            public string CreatorId
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.CreatorIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.CreatorIdColumn, value); }
            }

            public string CreatorName
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.CreatorNameColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.CreatorNameColumn, value); }
            }

            public string CreatorOrganizationId
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.CreatorOrganizationIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.CreatorOrganizationIdColumn, value); }
            }

            public string CreatorOrganizationName
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.CreatorOrganizationNameColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.CreatorOrganizationNameColumn, value); }
            }

            /// <summary>
            /// DateTime getters follow the same rule as the int ones: an unset value gives an
            /// exception, not DateTime.MinValue.
            /// </summary>
            public DateTime StartDateTime
            {
                get { return GetValue<DateTime>(this, this.tableWorkflowProcessInstance.StartDateTimeColumn); }
                set { this[this.tableWorkflowProcessInstance.StartDateTimeColumn] = value; }
            }

            /// <summary>
            /// To test first, call IsNull on the row with the column's name, since this row's
            /// Is…Null helper covers only the parent id.
            /// </summary>
            public DateTime FinishDateTime
            {
                get { return GetValue<DateTime>(this, this.tableWorkflowProcessInstance.FinishDateTimeColumn); }
                set { this[this.tableWorkflowProcessInstance.FinishDateTimeColumn] = value; }
            }

            public string BusinessId
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.BusinessIdColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.BusinessIdColumn, value); }
            }

            public int ProcessStatus
            {
                get { return GetValue<int>(this, this.tableWorkflowProcessInstance.ProcessStatusColumn); }
                set { this[this.tableWorkflowProcessInstance.ProcessStatusColumn] = value; }
            }

            /// <summary>
            /// LastRunDate reads like the other DateTime properties and throws while the value is
            /// DBNull.
            /// </summary>
            public DateTime LastRunDate
            {
                get { return GetValue<DateTime>(this, this.tableWorkflowProcessInstance.LastRunDateColumn); }
                set { this[this.tableWorkflowProcessInstance.LastRunDateColumn] = value; }
            }

            /// <summary>
            /// Reads this table's own PROCESSMODE column, which is distinct from the column of the
            /// same name on activity rows.
            /// </summary>
            public string ProcessMode
            {
                get { return GetString(this, this.tableWorkflowProcessInstance.ProcessModeColumn); }
                set { SetString(this, this.tableWorkflowProcessInstance.ProcessModeColumn, value); }
            }

            /// <summary>
            /// Uses DataRow.IsNull on the cached column. It is true for DBNull, which is the state
            /// the string setter leaves after being given null.
            /// </summary>
            public bool IsParentProcessInstanceIdNull()
            {
                return this.IsNull(this.tableWorkflowProcessInstance.ParentProcessInstanceIdColumn);
            }
        }
        #endregion

        #region ProcessActivityInstanceRow
        /// <summary>
        /// 活动实例行。
        /// </summary>
        public class ProcessActivityInstanceRow : DataRow
        {
            /// <summary>
            /// Set once from the owning table, so property reads use that table's current column
            /// fields.
            /// </summary>
            private ProcessActivityInstanceDataTable tableProcessActivityInstance;

            internal ProcessActivityInstanceRow(DataRowBuilder builder) : base(builder)
            {
                this.tableProcessActivityInstance = (ProcessActivityInstanceDataTable)this.Table;
            }

            public string ActivityInstanceId
            {
                // The primary key value, matched by FindByActivityInstanceId, which cannot be null
                // once the row is in the table.
                get { return GetString(this, this.tableProcessActivityInstance.ActivityInstanceIdColumn); }
                // Changing it on a row already in the table rechecks the key. A duplicate throws
                // ConstraintException and null throws NoNullAllowedException.
                set { SetString(this, this.tableProcessActivityInstance.ActivityInstanceIdColumn, value); }
            }

            public string ActivitySequenceId
            {
                get { return GetString(this, this.tableProcessActivityInstance.ActivitySequenceIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ActivitySequenceIdColumn, value); }
            }

            /// <summary>
            /// Process instance id as text. No relation to the process instance table is defined in
            /// this data set, so the id is not checked against it.
            /// </summary>
            public string ProcessInstanceId
            {
                get { return GetString(this, this.tableProcessActivityInstance.ProcessInstanceIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ProcessInstanceIdColumn, value); }
            }

            /// <summary>
            /// A string column, so DBNull reads back as null; IsParentInstanceIdNull tests the same
            /// state without reading.
            /// </summary>
            public string ParentInstanceId
            {
                get { return GetString(this, this.tableProcessActivityInstance.ParentInstanceIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ParentInstanceIdColumn, value); }
            }

            public string ActivityId
            {
                get { return GetString(this, this.tableProcessActivityInstance.ActivityIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ActivityIdColumn, value); }
            }

            public string ActivityName
            {
                get { return GetString(this, this.tableProcessActivityInstance.ActivityNameColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ActivityNameColumn, value); }
            }

            public string ParticipantName
            {
                get { return GetString(this, this.tableProcessActivityInstance.ParticipantNameColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ParticipantNameColumn, value); }
            }

            /// <summary>
            /// Int column read through GetValue; reading before a status is stored throws
            /// StrongTypingException.
            /// </summary>
            public int ActivityStatus
            {
                get { return GetValue<int>(this, this.tableProcessActivityInstance.ActivityStatusColumn); }
                set { this[this.tableProcessActivityInstance.ActivityStatusColumn] = value; }
            }

            /// <summary>
            /// ActivitySetId, ActivitySetInstanceId and ActivityLevelCode each have an Is…Null
            /// helper further down.
            /// </summary>
            public string ActivitySetId
            {
                get { return GetString(this, this.tableProcessActivityInstance.ActivitySetIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ActivitySetIdColumn, value); }
            }

            public string ActivitySetInstanceId
            {
                get { return GetString(this, this.tableProcessActivityInstance.ActivitySetInstanceIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ActivitySetInstanceIdColumn, value); }
            }

            public string ActivityLevelCode
            {
                get { return GetString(this, this.tableProcessActivityInstance.ActivityLevelCodeColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ActivityLevelCodeColumn, value); }
            }

            /// <summary>
            /// The type is kept as text, so comparing it with an ActivityType member means
            /// comparing with that member's name.
            /// </summary>
            public string ActivityType
            {
                get { return GetString(this, this.tableProcessActivityInstance.ActivityTypeColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ActivityTypeColumn, value); }
            }

            /// <summary>
            /// PartId, PartName and the two part organization columns are strings and read back as
            /// null when unset.
            /// </summary>
            public string PartId
            {
                get { return GetString(this, this.tableProcessActivityInstance.PartIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.PartIdColumn, value); }
            }

            public string PartName
            {
                get { return GetString(this, this.tableProcessActivityInstance.PartNameColumn); }
                set { SetString(this, this.tableProcessActivityInstance.PartNameColumn, value); }
            }

            public string PartOrganizationId
            {
                get { return GetString(this, this.tableProcessActivityInstance.PartOrganizationIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.PartOrganizationIdColumn, value); }
            }

            public string PartOrganizationName
            {
                get { return GetString(this, this.tableProcessActivityInstance.PartOrganizationNameColumn); }
                set { SetString(this, this.tableProcessActivityInstance.PartOrganizationNameColumn, value); }
            }

            public string DeputyId
            {
                get { return GetString(this, this.tableProcessActivityInstance.DeputyIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.DeputyIdColumn, value); }
            }

            public string DeputyName
            {
                get { return GetString(this, this.tableProcessActivityInstance.DeputyNameColumn); }
                set { SetString(this, this.tableProcessActivityInstance.DeputyNameColumn, value); }
            }

            /// <summary>
            /// ReceiveDateTime, FinishDateTime and AlertDateTime have no null check, so reading any
            /// of them while DBNull throws.
            /// </summary>
            public DateTime ReceiveDateTime
            {
                get { return GetValue<DateTime>(this, this.tableProcessActivityInstance.ReceiveDateTimeColumn); }
                set { this[this.tableProcessActivityInstance.ReceiveDateTimeColumn] = value; }
            }

            public DateTime FinishDateTime
            {
                get { return GetValue<DateTime>(this, this.tableProcessActivityInstance.FinishDateTimeColumn); }
                set { this[this.tableProcessActivityInstance.FinishDateTimeColumn] = value; }
            }

            /// <summary>
            /// IsBaseOrganizationIdNull tests this column without reading it.
            /// </summary>
            public string BaseOrganizationId
            {
                get { return GetString(this, this.tableProcessActivityInstance.BaseOrganizationIdColumn); }
                set { SetString(this, this.tableProcessActivityInstance.BaseOrganizationIdColumn, value); }
            }

            public DateTime AlertDateTime
            {
                get { return GetValue<DateTime>(this, this.tableProcessActivityInstance.AlertDateTimeColumn); }
                set { this[this.tableProcessActivityInstance.AlertDateTimeColumn] = value; }
            }

            /// <summary>
            /// Guard reads with IsAlertTimesNull, the only value-type null check on this row.
            /// </summary>
            public int AlertTimes
            {
                get { return GetValue<int>(this, this.tableProcessActivityInstance.AlertTimesColumn); }
                // Stores the count as an int; this setter cannot write DBNull.
                set { this[this.tableProcessActivityInstance.AlertTimesColumn] = value; }
            }

            /// <summary>
            /// WorkTime and PreAlert unbox decimal values and throw on DBNull, like the other
            /// value-type getters.
            /// </summary>
            public decimal WorkTime
            {
                get { return GetValue<decimal>(this, this.tableProcessActivityInstance.WorkTimeColumn); }
                // Assigning a decimal boxes it as decimal, which is what GetValue<decimal> expects
                // to unbox.
                set { this[this.tableProcessActivityInstance.WorkTimeColumn] = value; }
            }

            public decimal PreAlert
            {
                get { return GetValue<decimal>(this, this.tableProcessActivityInstance.PreAlertColumn); }
                set { this[this.tableProcessActivityInstance.PreAlertColumn] = value; }
            }

            /// <summary>
            /// A plain string column; this class does not interpret any structure inside the text.
            /// </summary>
            public string ExtendedAttribute
            {
                get { return GetString(this, this.tableProcessActivityInstance.ExtendedAttributeColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ExtendedAttributeColumn, value); }
            }

            /// <summary>
            /// Reads PROCESSMODE from the activity table's own column object.
            /// </summary>
            public string ProcessMode
            {
                get { return GetString(this, this.tableProcessActivityInstance.ProcessModeColumn); }
                set { SetString(this, this.tableProcessActivityInstance.ProcessModeColumn, value); }
            }

            /// <summary>
            /// Each Is…Null method calls DataRow.IsNull on one cached column and returns true only
            /// for DBNull.
            /// </summary>
            public bool IsParentInstanceIdNull()
            {
                return this.IsNull(this.tableProcessActivityInstance.ParentInstanceIdColumn);
            }

            /// <summary>
            /// Because the getter already maps DBNull to null, this gives the same answer as
            /// comparing ActivitySetId with null.
            /// </summary>
            public bool IsActivitySetIdNull()
            {
                return this.IsNull(this.tableProcessActivityInstance.ActivitySetIdColumn);
            }

            public bool IsActivitySetInstanceIdNull()
            {
                return this.IsNull(this.tableProcessActivityInstance.ActivitySetInstanceIdColumn);
            }

            public bool IsActivityLevelCodeNull()
            {
                return this.IsNull(this.tableProcessActivityInstance.ActivityLevelCodeColumn);
            }

            public bool IsBaseOrganizationIdNull()
            {
                return this.IsNull(this.tableProcessActivityInstance.BaseOrganizationIdColumn);
            }

            /// <summary>
            /// The one helper that guards a value-type property: when it returns false, AlertTimes
            /// can be read without an exception.
            /// </summary>
            public bool IsAlertTimesNull()
            {
                return this.IsNull(this.tableProcessActivityInstance.AlertTimesColumn);
            }
        }
        #endregion

        #region ActivityInstanceForwardRow
        /// <summary>
        /// 活动转发行。
        /// </summary>
        public class ActivityInstanceForwardRow : DataRow
        {
            /// <summary>
            /// The owning table, cast once from DataRow.Table; its column fields are read on every
            /// property access.
            /// </summary>
            private ActivityInstanceForwardDataTable tableActivityInstanceForward;

            internal ActivityInstanceForwardRow(DataRowBuilder builder) : base(builder)
            {
                this.tableActivityInstanceForward = (ActivityInstanceForwardDataTable)this.Table;
            }

            public string ForwardId
            {
                // String getters here never throw on DBNull: they return null, and setting null
                // writes DBNull.
                get { return GetString(this, this.tableActivityInstanceForward.ForwardIdColumn); }
                set { SetString(this, this.tableActivityInstanceForward.ForwardIdColumn, value); }
            }

            public string FormId
            {
                get { return GetString(this, this.tableActivityInstanceForward.FormIdColumn); }
                set { SetString(this, this.tableActivityInstanceForward.FormIdColumn, value); }
            }

            public string ProcessInstanceId
            {
                get { return GetString(this, this.tableActivityInstanceForward.ProcessInstanceIdColumn); }
                set { SetString(this, this.tableActivityInstanceForward.ProcessInstanceIdColumn, value); }
            }

            /// <summary>
            /// Holds an activity instance id as text. No relation to the activity table is defined,
            /// so the id is not checked against that table.
            /// </summary>
            public string ActivityInstanceId
            {
                get { return GetString(this, this.tableActivityInstanceForward.ActivityInstanceIdColumn); }
                set { SetString(this, this.tableActivityInstanceForward.ActivityInstanceIdColumn, value); }
            }

            /// <summary>
            /// Sender and receiver ids and names are four separate string columns, and nothing
            /// keeps an id in step with its name.
            /// </summary>
            public string SendUserId
            {
                get { return GetString(this, this.tableActivityInstanceForward.SendUserIdColumn); }
                set { SetString(this, this.tableActivityInstanceForward.SendUserIdColumn, value); }
            }

            public string SendUserName
            {
                get { return GetString(this, this.tableActivityInstanceForward.SendUserNameColumn); }
                set { SetString(this, this.tableActivityInstanceForward.SendUserNameColumn, value); }
            }

            public string ReceiveUserId
            {
                get { return GetString(this, this.tableActivityInstanceForward.ReceiveUserIdColumn); }
                set { SetString(this, this.tableActivityInstanceForward.ReceiveUserIdColumn, value); }
            }

            public string ReceiveUserName
            {
                get { return GetString(this, this.tableActivityInstanceForward.ReceiveUserNameColumn); }
                set { SetString(this, this.tableActivityInstanceForward.ReceiveUserNameColumn, value); }
            }

            /// <summary>
            /// Each forwarding row stores the process instance name as its own text, apart from the
            /// process instance table.
            /// </summary>
            public string ProcessInstanceName
            {
                get { return GetString(this, this.tableActivityInstanceForward.ProcessInstanceNameColumn); }
                set { SetString(this, this.tableActivityInstanceForward.ProcessInstanceNameColumn, value); }
            }

            public DateTime ReceiveDateTime
            {
                // Throws StrongTypingException when unset; test with IsNull on the row before
                // reading if the date may be missing.
                get { return GetValue<DateTime>(this, this.tableActivityInstanceForward.ReceiveDateTimeColumn); }
                // Boxes the DateTime into the row; this setter cannot clear the value.
                set { this[this.tableActivityInstanceForward.ReceiveDateTimeColumn] = value; }
            }

            /// <summary>
            /// ExtendId is plain text, and nothing in this data set relates it to the extension
            /// table.
            /// </summary>
            public string ExtendId
            {
                get { return GetString(this, this.tableActivityInstanceForward.ExtendIdColumn); }
                set { SetString(this, this.tableActivityInstanceForward.ExtendIdColumn, value); }
            }
        }
        #endregion
    }
}
