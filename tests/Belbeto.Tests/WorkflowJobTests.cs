using System;
using System.Data;
using System.Linq;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Belbeto.SqlDialect;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>A claim run through the sample package on MariaDB, as the workflow form drives the engine: for the task tests.</summary>
    public class WorkflowJobTests
    {
        private static readonly UserFactory Users = new UserFactory();

        private static DataTable Claim(int amount)
        {
            var claim = new DataTable("XFormExpense");
            claim.Columns.Add("Amount", typeof(int));
            claim.Rows.Add(amount);
            return claim;
        }

        /// <summary>Starts a claim as ZHANGSAN, in one transaction as SYS_WorkflowTransaction does.</summary>
        internal static WorkflowProcessManager Start(string businessId)
        {
            User zhangsan = Users.CreateUserById("ZHANGSAN");
            var manager = new WorkflowProcessManager("Sample.xpdl", "ExpenseClaim", businessId);
            using (var scope = new DBTransScope())
            {
                scope.BeginTrans();
                manager.GeneralTransaction = DBTransScope.DBTrans;
                manager.CreateWorkflowProcess("费用报销", "1", zhangsan);
                scope.Commit();
            }
            return manager;
        }

        /// <summary>Opens the task as its participant with the claim's data, as the form page does.</summary>
        internal static WorkflowProcessManager Open(Guid processInstanceId, Guid activityInstanceId, string login, int amount)
        {
            var manager = new WorkflowProcessManager(processInstanceId, activityInstanceId) { ConditionDataSet = Claim(amount) };
            manager.OpenWorkflowProcess();
            manager.CurrentParticipant = Users.CreateUserById(login);
            return manager;
        }

        internal static DataRow[] Activities(Guid processInstanceId)
        {
            var db = AppConfig.WorkflowDataBase;
            var cmd = db.GetSqlStringCommand("SELECT * FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID=@id ORDER BY RECEIVEDATETIME");
            db.AddInParameter(cmd, "id", DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));
            return db.ExecuteDataSet(cmd).Tables[0].Rows.Cast<DataRow>().ToArray();
        }

        /// <summary>Starts a claim of 5000 and sends it to the director; returns the director's task.</summary>
        internal static DataRow SendToDirector()
        {
            WorkflowProcessManager started = Start(Guid.NewGuid().ToString().ToUpper());
            WorkflowProcessManager manager = Open(started.ProcessInstanceId, started.ActivityInstanceId, "ZHANGSAN", 5000);
            manager.UserChoice = manager.GetNextActivities();
            manager.SetWorkflowProcessDataFields();
            new WorkflowTransaction().RunWorkflow(manager);
            return Activities(started.ProcessInstanceId).Single(r => (string)r["ACTIVITYID"] == "DirectorApprove");
        }
    }
}
