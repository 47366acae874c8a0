using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J09-J12, J14 through the workflow form page (BaseFormPage + BaseWorkflowForm) and the task list page.</summary>
    public class WorkflowPageTests
    {
        private const string NewClaim = "Sys/Workflow/FormDetail.aspx?formid=1&actiontype=2";
        private const string TaskList = "Sys/Workflow/TaskList.aspx";
        private const string Lisi = "0C000000-0000-4000-8000-000000000003";

        /// <summary>Posts the page's form (its hidden state and the given fields); returns the page reached and its address.</summary>
        private static string Post(HttpClient client, string path, out string address, params string[] fields)
        {
            using (HttpResponseMessage response = PortalDb.PostBack(client, path, PortalDb.Get(client, path), fields))
            {
                address = response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/');
                return Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().Result);
            }
        }

        /// <summary>Starts a claim from the new form; returns the address of the applicant's task it opens on.</summary>
        private static string Start(HttpClient client, int amount)
        {
            Post(client, NewClaim, out string task,
                "wfForm$txtTitle", "出差", "wfForm$ddlCategory", "TRAVEL", "wfForm$txtAmount", amount.ToString(), "btnStart", "启动");
            return task;
        }

        private static string Query(string address, string key)
        {
            // (System.Web's HttpUtility would switch the tests' configuration to the web one under Mono.)
            Match m = Regex.Match(address, "[?&]" + key + "=([^&]*)", RegexOptions.IgnoreCase);
            return m.Success ? Uri.UnescapeDataString(m.Groups[1].Value) : null;
        }

        /// <summary>The send panel's data as BaseFormPage writes it: the next activities and their participants.</summary>
        private static (JArray acts, JArray parts) SendPanel(string page)
        {
            Match m = Regex.Match(page, "var xpdlActs=(.*?);var xpdlParts=(.*?);var xpdlCur=");
            Assert.True(m.Success, "no send panel");
            return (JArray.Parse(m.Groups[1].Value), JArray.Parse(m.Groups[2].Value));
        }

        /// <summary>All offered steps and participants, as workflow.js posts them when every box stays checked.</summary>
        private static string Choice(string page)
        {
            var (acts, parts) = SendPanel(page);
            var xml = new StringBuilder("<c>");
            for (int i = 0; i < acts.Count; i++)
            {
                JToken a = acts[i];
                xml.AppendFormat("<a id=\"{0}\" name=\"{1}\" o=\"{2}\" cm=\"{3}\" pn=\"{4}\" per=\"{5}\">", a["Id"], a["Name"], a["Orientation"], a["ChoiceMode"], a["PartName"], a["Performer"]);
                foreach (JToken p in parts[i])
                    xml.AppendFormat("<p id=\"{0}\" name=\"{1}\" oid=\"{2}\" oname=\"{3}\" gcode=\"{4}\" t=\"{5}\" punitid=\"{6}\" r=\"{7}\" />",
                        p["Id"], p["Name"], p["OrgId"], p["OrgName"], p["GroupCode"], p["Type"], p["PosUnitId"], p["Role"]);
                xml.Append("</a>");
            }
            return Uri.EscapeDataString(xml.Append("</c>").ToString());
        }

        /// <summary>Saves the opinion, then sends the task to every offered step.</summary>
        private static void Send(HttpClient client, string task, string opinion)
        {
            string page = PortalDb.Get(client, task);
            Post(client, task, out _, "txtOpinionTitle", "同意", "txtOpinion", opinion, "btnSave", "保存");
            Post(client, task, out _, "txtOpinionTitle", "同意", "txtOpinion", opinion, "xpdlChoice", Choice(page), "btnSend", "发送");
        }

        private static string Open(HttpClient client, string prc)
        {
            return PortalDb.Get(client, "Sys/Workflow/TransferForm.aspx?formid=1&prcinstid=" + prc);
        }

        private static bool Lists(string taskList, string table, string prc)
        {
            string rows = Regex.Match(taskList, "<table id=\"" + table + "\">(.*?)</table>", RegexOptions.Singleline).Groups[1].Value;
            return rows.IndexOf("data-prc=\"" + prc + "\"", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static int Status(string prc, string activityId)
        {
            return Convert.ToInt32(PortalDb.Scalar("SELECT ACTIVITYSTATUS FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID=@p0 AND ACTIVITYID=@p1", prc.ToUpper(), activityId));
        }

        [Fact]
        public void J09_NewFormStartsTheProcessOnTheSavedClaim()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                string prc = Query(task, "prcinstid").ToUpper();
                Assert.Equal("3", Query(task, "actiontype"));
                Assert.Equal(Query(task, "bizId"), PortalDb.Scalar("SELECT BUSINESSID FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0 AND FORMID='1' AND CREATORNAME='张三'", prc));
                Assert.Equal(5000, Convert.ToInt32(PortalDb.Scalar("SELECT AMOUNT FROM XFormExpense WHERE EXPENSEID=@p0", Query(task, "bizId"))));
                Assert.Equal(1, Status(prc, "Apply"));
                Assert.True(Lists(PortalDb.Get(zhangsan, TaskList), "todo", prc));
            }
        }

        [Fact]
        public void J10_TaskOpensWithTheClaimAndTheNextStepsParticipants()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string page = PortalDb.Get(zhangsan, Start(zhangsan, 5000));
                Assert.Contains("value=\"5000\" name=\"wfForm$txtAmount\"", page);
                var (acts, parts) = SendPanel(page);
                Assert.Equal("DirectorApprove", (string)acts.Single()["Id"]);
                JToken lisi = parts.Single().Single();
                Assert.Equal("李四", (string)lisi["Name"]);
                Assert.StartsWith(Lisi + "|", (string)lisi["Id"]);
            }
        }

        [Fact]
        public void J11_SendGoesToTheDirectorWithTheOpinion()
        {
            string prc;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                prc = Query(task, "prcinstid");
                Send(zhangsan, task, "请总监审批");
            }
            Assert.Equal(7, Status(prc, "Apply"));
            Assert.Equal("请总监审批", PortalDb.Scalar("SELECT E.OPINIONCONTENT FROM ACTIVITYINSTANCEEXTEND E JOIN PROCESSACTIVITYINSTANCE P ON P.ACTIVITYINSTANCEID=E.ACTIVITYINSTANCEID WHERE P.PROCESSINSTANCEID=@p0 AND P.ACTIVITYID='Apply'", prc.ToUpper()));
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                Assert.True(Lists(PortalDb.Get(lisi, TaskList), "todo", prc));
                string page = Open(lisi, prc);
                Assert.Contains("总监审批", page);
                Assert.Equal(new[] { "Consult", "End" }, SendPanel(page).acts.Select(a => (string)a["Id"]).OrderBy(id => id));
            }
        }

        [Fact]
        public void J11_SmallClaimIsOfferedOnlyTheEndAndFinishes()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 800);
                Assert.Equal("End", (string)SendPanel(PortalDb.Get(zhangsan, task)).acts.Single()["Id"]);
                Send(zhangsan, task, "小额报销");
                Assert.Equal(7, Convert.ToInt32(PortalDb.Scalar("SELECT PROCESSSTATUS FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0", Query(task, "prcinstid").ToUpper())));
            }
        }

        [Fact]
        public void J12_TaskListsShowToDoAndDone()
        {
            string prc;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                prc = Query(task, "prcinstid");
                Send(zhangsan, task, "请审批");
                string lists = PortalDb.Get(zhangsan, TaskList);
                Assert.False(Lists(lists, "todo", prc));
                Assert.True(Lists(lists, "done", prc));
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                string lists = PortalDb.Get(lisi, TaskList);
                Assert.True(Lists(lists, "todo", prc));
                Assert.Contains("TransferForm.aspx?formid=1&prcinstid=" + prc.ToUpper(), lists);
            }
        }

        [Fact]
        public void J14_ForwardForceFinishAndWithdrawFromTheFormPage()
        {
            string prc, task;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                task = Start(zhangsan, 5000);
                prc = Query(task, "prcinstid");
                Send(zhangsan, task, "请审批");
                // The sender withdraws the unread task from the read-only form, and has the claim back.
                string done = AddressOf(zhangsan, prc);
                Assert.Equal("1", Query(done, "actiontype"));
                Post(zhangsan, done, out string back, "btnWithdraw", "撤回");
                Assert.Equal("3", Query(back, "actiontype"));
                Assert.Equal(3, Status(prc, "DirectorApprove"));
                Send(zhangsan, back, "再次提交");
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                string mine = AddressOf(lisi, prc);
                Assert.Contains("已转发：王五", Post(lisi, mine, out _, "txtForwardTo", "wangwu", "btnForward", "转发"));
                using (var wangwu = PortalDb.SignIn("wangwu", "wangwu"))
                    Assert.True(Lists(PortalDb.Get(wangwu, TaskList), "forward", prc));

                Post(lisi, mine, out _, "btnFinish", "强制结束");
                Assert.Equal(7, Convert.ToInt32(PortalDb.Scalar("SELECT PROCESSSTATUS FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0", prc.ToUpper())));
                Assert.False(Lists(PortalDb.Get(lisi, TaskList), "todo", prc));
            }
        }

        /// <summary>The form address TransferForm.aspx sends the user to for the instance.</summary>
        private static string AddressOf(HttpClient client, string prc)
        {
            using (HttpResponseMessage response = client.GetAsync("Sys/Workflow/TransferForm.aspx?formid=1&prcinstid=" + prc).Result)
                return response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/');
        }
    }
}
