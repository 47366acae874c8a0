/*
 * Runs the expense-claim workflow end to end through the portal's pages, using signed-in HTTP
 * sessions for zhangsan, lisi and wangwu, and checks the returned HTML and the workflow tables
 * directly. The helpers form a pipeline. Start posts the new-claim form and yields the task
 * address. Query pulls prcinstid and bizId out of an address. SendPanel and Choice turn the page's
 * embedded next-step JSON into the XML that the send button posts, and Send saves an opinion and
 * then sends. AddressOf resolves TransferForm.aspx to the form a given user lands on, and Action
 * decrypts its action type. Each test that needs a process starts its own claim.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Belbeto.Portal;
using Belbeto.Portal.ACL;
using Belbeto.SOA;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J09-J14 through the workflow form page (BaseFormPage + BaseWorkflowForm) and the task list page.</summary>
    public class WorkflowPageTests
    {
        /// <summary>
        /// The new-claim address carries a plain actiontype; task addresses reached later carry it
        /// encrypted, which Action decodes.
        /// </summary>
        private const string NewClaim = "Sys/Workflow/FormDetail.aspx?formid=1&actiontype=2";
        private const string TaskList = "Sys/Workflow/TaskList.aspx";
        /// <summary>
        /// User ids that Action decrypts task addresses with; a participant id in the send panel
        /// begins with one of them followed by '|'.
        /// </summary>
        private const string Lisi = "0C000000-0000-4000-8000-000000000003";
        private const string Zhangsan = "0C000000-0000-4000-8000-000000000002";

        /// <summary>Posts the page's form (its hidden state and the given fields); returns the page reached and its address.</summary>
        private static string Post(HttpClient client, string path, out string address, params string[] fields)
        {
            // The page is fetched first so the post carries its current hidden state; fields are
            // alternating names and values laid over it.
            using (HttpResponseMessage response = PortalDb.PostBack(client, path, PortalDb.Get(client, path), fields))
            {
                // Read from the response's request, so the address is the page finally reached
                // rather than the one posted to.
                address = response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/');
                // The body is decoded as UTF-8 from raw bytes, whatever charset the response
                // declares.
                return Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().Result);
            }
        }

        /// <summary>Starts a claim from the new form; returns the address of the applicant's task it opens on.</summary>
        private static string Start(HttpClient client, int amount)
        {
            // btnStart saves the claim and starts the process; the page reached is the applicant's
            // task, whose address carries prcinstid and bizId.
            Post(client, NewClaim, out string task,
                "wfForm$txtTitle", "出差", "wfForm$ddlCategory", "TRAVEL", "wfForm$txtAmount", amount.ToString(), "btnStart", "启动");
            return task;
        }

        private static string Query(string address, string key)
        {
            // (System.Web's HttpUtility would switch the tests' configuration to the web one under Mono.)
            Match m = Regex.Match(address, "[?&]" + key + "=([^&]*)", RegexOptions.IgnoreCase);
            // The key matches case-insensitively after '?' or '&', and its value runs up to the
            // next '&'. For "x?prcinstid=AB%2D1&bizId=7", key "bizid" gives "7" and "prcinstid"
            // gives "AB-1". A missing key gives null.
            return m.Success ? Uri.UnescapeDataString(m.Groups[1].Value) : null;
        }

        /// <summary>The action type of a form address, encrypted for the task's participant (AppConfig.WfFormEncryptOn).</summary>
        private static AccessLevel Action(string address, string participant)
        {
            // The decryption key is the participant's id, so a consignee's address is still
            // decrypted with the original participant's id.
            return QueryHelper.DecryptActionTypeParam(Query(address, "actiontype"), participant);
        }

        /// <summary>The send panel's data as BaseFormPage writes it: the next activities and their participants.</summary>
        private static (JArray acts, JArray parts) SendPanel(string page)
        {
            // The non-greedy groups stop at the first ";var xpdlParts=" and ";var xpdlCur=", so
            // each group holds one JSON array literal.
            Match m = Regex.Match(page, "var xpdlActs=(.*?);var xpdlParts=(.*?);var xpdlCur=");
            Assert.True(m.Success, "no send panel");
            // The arrays run in parallel: parts[i] lists the participants of acts[i].
            return (JArray.Parse(m.Groups[1].Value), JArray.Parse(m.Groups[2].Value));
        }

        /// <summary>The offered steps (or the one given) and their participants, as workflow.js posts them.</summary>
        private static string Choice(string page, string only = null)
        {
            var (acts, parts) = SendPanel(page);
            var xml = new StringBuilder("<c>");
            for (int i = 0; i < acts.Count; i++)
            {
                JToken a = acts[i];
                // With only set, every other activity is skipped, so the send goes to that one
                // step.
                if (only != null && (string)a["Id"] != only) continue;
                // Each offered activity becomes an <a> element, with attributes copied from its
                // JSON, holding one <p> element per participant.
                xml.AppendFormat("<a id=\"{0}\" name=\"{1}\" o=\"{2}\" cm=\"{3}\" pn=\"{4}\" per=\"{5}\">", a["Id"], a["Name"], a["Orientation"], a["ChoiceMode"], a["PartName"], a["Performer"]);
                foreach (JToken p in parts[i])
                    xml.AppendFormat("<p id=\"{0}\" name=\"{1}\" oid=\"{2}\" oname=\"{3}\" gcode=\"{4}\" t=\"{5}\" punitid=\"{6}\" r=\"{7}\" />",
                        p["Id"], p["Name"], p["OrgId"], p["OrgName"], p["GroupCode"], p["Type"], p["PosUnitId"], p["Role"]);
                xml.Append("</a>");
            }
            // Percent-escaped because the XML travels as a form field value.
            return Uri.EscapeDataString(xml.Append("</c>").ToString());
        }

        /// <summary>Saves the opinion, then sends the task to every offered step.</summary>
        private static void Send(HttpClient client, string task, string opinion)
        {
            // Saving only the opinion leaves the route unchanged, so a choice built from the page
            // as it stood before the save is still accepted by the send.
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
            // Singleline lets '.' cross line breaks, so the whole table body is captured; a
            // missing table gives an empty string and therefore false.
            string rows = Regex.Match(taskList, "<table id=\"" + table + "\">(.*?)</table>", RegexOptions.Singleline).Groups[1].Value;
            // The match ignores case, so callers may pass prc in either case.
            return rows.IndexOf("data-prc=\"" + prc + "\"", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static int Status(string prc, string activityId)
        {
            // The instance id is upper-cased to match how the query compares it; the activity is
            // named by its XPDL id.
            return Convert.ToInt32(PortalDb.Scalar("SELECT ACTIVITYSTATUS FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID=@p0 AND ACTIVITYID=@p1", prc.ToUpper(), activityId));
        }

        [Fact]
        public void J09_NewFormStartsTheProcessOnTheSavedClaim()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                // Upper-cased once because the direct WORKFLOWPROCESSINSTANCE query below compares
                // the id without converting it.
                string prc = Query(task, "prcinstid").ToUpper();
                Assert.Equal(AccessLevel.ReadWrite, Action(task, Zhangsan));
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
                // At 5000 only DirectorApprove is offered; Single fails if End is offered as well.
                Assert.Equal("DirectorApprove", (string)acts.Single()["Id"]);
                JToken lisi = parts.Single().Single();
                Assert.Equal("李四", (string)lisi["Name"]);
                Assert.StartsWith(Lisi + "|", (string)lisi["Id"]);
            }
        }

        [Fact]
        public void J11_SendGoesToTheDirectorWithTheOpinion()
        {
            // Declared outside the session so that the checks after it, and lisi's session, can
            // use the instance id.
            string prc;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                prc = Query(task, "prcinstid");
                Send(zhangsan, task, "请总监审批");
            }
            // After the send, Apply reads 7, and the opinion is stored in the extension row joined
            // to Apply's activity instance.
            Assert.Equal(7, Status(prc, "Apply"));
            Assert.Equal("请总监审批", PortalDb.Scalar("SELECT E.OPINIONCONTENT FROM ACTIVITYINSTANCEEXTEND E JOIN PROCESSACTIVITYINSTANCE P ON P.ACTIVITYINSTANCEID=E.ACTIVITYINSTANCEID WHERE P.PROCESSINSTANCEID=@p0 AND P.ACTIVITYID='Apply'", prc.ToUpper()));
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                Assert.True(Lists(PortalDb.Get(lisi, TaskList), "todo", prc));
                string page = Open(lisi, prc);
                Assert.Contains("总监审批", page);
                // Sorted so the check does not depend on the order in which the panel lists the
                // director's two next steps.
                Assert.Equal(new[] { "Consult", "End" }, SendPanel(page).acts.Select(a => (string)a["Id"]).OrderBy(id => id));
            }
        }

        /// <summary>The seeded rule mapped to Apply_End offers the End (through the form's ConditionEval); on entering End
        /// the seeded trigger forwards the claim to its rule's reader (王五), and the form's WorkflowEnd flags the claim.</summary>
        [Fact]
        public void J11_J15_SmallClaimEndsByTheMappedRuleAndRunsTheTrigger()
        {
            string prc;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 800);
                prc = Query(task, "prcinstid").ToUpper();
                // For 800 the panel offers End alone, where 5000 in the previous test offered the
                // director.
                Assert.Equal("End", (string)SendPanel(PortalDb.Get(zhangsan, task)).acts.Single()["Id"]);
                Send(zhangsan, task, "小额报销");
                // After the send the process reads 7 and the claim's FLAG reads 1; the forward is
                // then checked in wangwu's own list.
                Assert.Equal(7, Convert.ToInt32(PortalDb.Scalar("SELECT PROCESSSTATUS FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0", prc)));
                Assert.Equal(1, Convert.ToInt32(PortalDb.Scalar("SELECT FLAG FROM XFormExpense WHERE EXPENSEID=@p0", Query(task, "bizId"))));
            }
            using (var wangwu = PortalDb.SignIn("wangwu", "wangwu"))
                Assert.True(Lists(PortalDb.Get(wangwu, TaskList), "forward", prc));
        }

        [Fact]
        public void J11_SendAfterSavingTakesTheRouteOfTheSavedAmount()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 4200);
                // The page read before saving offers the director for 4200; its choice is kept so
                // that it can be posted stale.
                string first = PortalDb.Get(zhangsan, task);
                // Saving 600 changes the route, and the page returned offers End alone.
                string saved = Post(zhangsan, task, out _, "wfForm$txtAmount", "600", "btnSave", "保存");
                Assert.Equal("End", (string)SendPanel(saved).acts.Single()["Id"]);
                // The director, chosen on the claim of 4200, is no longer a next step.
                Assert.Contains("请重新选择", Post(zhangsan, task, out _, "xpdlChoice", Choice(first), "btnSend", "发送"));
                // The choice rebuilt from the saved page is accepted and ends the process.
                Post(zhangsan, task, out _, "xpdlChoice", Choice(saved), "btnSend", "发送");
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
                // In the sender's list the claim has moved from the to-do table to the done table.
                string lists = PortalDb.Get(zhangsan, TaskList);
                Assert.False(Lists(lists, "todo", prc));
                Assert.True(Lists(lists, "done", prc));
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                string lists = PortalDb.Get(lisi, TaskList);
                Assert.True(Lists(lists, "todo", prc));
                // The director's to-do links to TransferForm with the instance id upper-cased, so
                // the link is compared in upper case.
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
                Assert.Equal(AccessLevel.ReadOnly, Action(done, Zhangsan));
                Post(zhangsan, done, out string back, "btnWithdraw", "撤回");
                Assert.Equal(AccessLevel.ReadWrite, Action(back, Zhangsan));
                // After the withdraw, DirectorApprove reads 3, and the address returned is used to
                // send again, so that lisi holds a task for the steps below.
                Assert.Equal(3, Status(prc, "DirectorApprove"));
                Send(zhangsan, back, "再次提交");
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                string mine = AddressOf(lisi, prc);
                // An unknown login is refused with a message naming it; a known login reports the
                // forward and puts the claim in wangwu's forward table.
                Assert.Contains("用户不存在：nobody", Post(lisi, mine, out _, "txtForwardTo", "nobody", "btnForward", "转发"));
                Assert.Contains("已转发：王五", Post(lisi, mine, out _, "txtForwardTo", "wangwu", "btnForward", "转发"));
                using (var wangwu = PortalDb.SignIn("wangwu", "wangwu"))
                    Assert.True(Lists(PortalDb.Get(wangwu, TaskList), "forward", prc));

                // Force-finishing from the director's form sets the process to 7 and takes the
                // claim out of lisi's to-do.
                Post(lisi, mine, out _, "btnFinish", "强制结束");
                Assert.Equal(7, Convert.ToInt32(PortalDb.Scalar("SELECT PROCESSSTATUS FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0", prc.ToUpper())));
                Assert.False(Lists(PortalDb.Get(lisi, TaskList), "todo", prc));
            }
        }

        [Fact]
        public void J14_TheConsultedAnswersAndTheDirectorsTaskShowsTheReply()
        {
            string prc, director;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                prc = Query(task, "prcinstid");
                Send(zhangsan, task, "请审批");
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                director = AddressOf(lisi, prc);
                // The director sends only to Consult; the consultation lands with zhangsan, who
                // answers from his own task address without posting a choice.
                Post(lisi, director, out _, "xpdlChoice", Choice(PortalDb.Get(lisi, director), "Consult"), "btnSend", "发送");
            }
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
                Post(zhangsan, AddressOf(zhangsan, prc), out _, "txtOpinion", "票据齐全", "btnSend", "发送");
            // Once the consultation is answered, Consult reads 7 while DirectorApprove reads 1
            // again, and the director's form shows the reply after the replier's name.
            Assert.Equal(7, Status(prc, "Consult"));
            Assert.Equal(1, Status(prc, "DirectorApprove"));
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
                Assert.Contains("张三：票据齐全", PortalDb.Get(lisi, director));
        }

        /// <summary>The sender presses the director; the director's own task can't be deleted, the consultation it asks for can, and the director delivers the task.</summary>
        [Fact]
        public void J14_PressDeleteTaskAndDeliverFromTheFormPage()
        {
            string prc, director;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                prc = Query(task, "prcinstid");
                Send(zhangsan, task, "请审批");
                // Pressing from the sender's read-only form reports the pressed step together with
                // its performer.
                Assert.Contains("已催办：总监审批(李四)", Post(zhangsan, AddressOf(zhangsan, prc), out _, "btnPress", "催办"));
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                director = AddressOf(lisi, prc);
                // The director's own task refuses deletion, while the consultation it creates next
                // can be deleted by zhangsan.
                Assert.Contains("此任务不能删除", Post(lisi, director, out _, "btnDeleteTask", "删除任务"));
                Post(lisi, director, out _, "xpdlChoice", Choice(PortalDb.Get(lisi, director), "Consult"), "btnSend", "发送");
            }
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                // Deleting the consultation task redirects to the task list and leaves no Consult
                // activity rows for the instance.
                Post(zhangsan, AddressOf(zhangsan, prc), out string list, "btnDeleteTask", "删除任务");
                Assert.Equal(TaskList, list);
                Assert.Equal(0, Convert.ToInt32(PortalDb.Scalar("SELECT COUNT(*) FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID=@p0 AND ACTIVITYID='Consult'", prc.ToUpper())));
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
                Post(lisi, director, out _, "txtDeliverTo", "wangwu", "btnDeliver", "派发");
            using (var wangwu = PortalDb.SignIn("wangwu", "wangwu"))
                Assert.True(Lists(PortalDb.Get(wangwu, TaskList), "todo", prc));
            // The sender's read-only form deletes the process too.
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
                Assert.True(Lists(Post(zhangsan, AddressOf(zhangsan, prc), out _, "btnDeleteProcess", "删除流程"), "recycle", prc.ToUpper()));
        }

        [Fact]
        public void J13_ConsigneeHandlesTheTaskFromTheirOwnList()
        {
            // Clears any consignment lisi still holds, so the one posted below is the only
            // consignment in force.
            new WorkflowTaskManager().DeleteUserWorkConsign(new Guid(Lisi));
            string prc;
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                prc = Query(task, "prcinstid");
                Send(zhangsan, task, "请审批");
            }
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            using (var wangwu = PortalDb.SignIn("wangwu", "wangwu"))
            {
                // Another's task, with the action type typed into its address, opens read only.
                Assert.DoesNotContain("btnSend", PortalDb.Get(wangwu, Regex.Replace(AddressOf(lisi, prc), "actiontype=[^&]*", "actiontype=3")));
                // Consigns form 1 to wangwu from today to tomorrow, with dates written as
                // yyyy-MM-dd.
                Post(lisi, TaskList, out _, "ddlConsignForm", "1", "txtConsignTo", "wangwu", "txtConsignStart", DateTime.Today.ToString("yyyy-MM-dd"), "txtConsignEnd", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), "btnConsign", "委托");
                Assert.True(Lists(PortalDb.Get(wangwu, TaskList), "todo", prc));
                string task = AddressOf(wangwu, prc);
                // wangwu's address is encrypted for lisi, the task's participant, so it decrypts
                // to ReadWrite with lisi's id.
                Assert.Equal(AccessLevel.ReadWrite, Action(task, Lisi));
                Post(wangwu, task, out _, "xpdlChoice", Choice(PortalDb.Get(wangwu, task), "End"), "btnSend", "发送");
                // Sending as consignee records wangwu as deputy on the director step.
                Assert.Equal("王五", PortalDb.Scalar("SELECT DEPUTYNAME FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID=@p0 AND ACTIVITYID='DirectorApprove'", prc.ToUpper()));

                // The consignment's delete value is scraped from lisi's list; posting it removes
                // the consignment, so the page no longer has a delConsign field.
                string flag = Regex.Match(PortalDb.Get(lisi, TaskList), "name=\"delConsign\" value=\"([^\"]+)\"").Groups[1].Value;
                Assert.DoesNotContain("delConsign", Post(lisi, TaskList, out _, "delConsign", flag));
            }
        }

        /// <summary>The form lists the process's followers; a process deleted from it stays in the user's recycle list, tracked, until restored.</summary>
        [Fact]
        public void J12_J16_DeletedProcessIsRecycledUntilRestored()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string task = Start(zhangsan, 5000);
                string prc = Query(task, "prcinstid").ToUpper();
                // The follow mapping is inserted directly, so the form's follower span lists
                // zhangsan.
                PortalDb.Scalar("INSERT INTO WorkflowAttentionMapping (ProcessInstanceId, UserId, CreateDate) VALUES (@p0, @p1, NOW())", prc, Zhangsan);
                Assert.Contains("<span id=\"attention\">张三 </span>", PortalDb.Get(zhangsan, task));

                // Deleting the process lands on a page whose recycle table lists the claim, with
                // process status 3; restoring it by recycleId takes it off that list.
                Assert.True(Lists(Post(zhangsan, task, out _, "btnDeleteProcess", "删除流程"), "recycle", prc));
                Assert.Equal(3, Convert.ToInt32(PortalDb.Scalar("SELECT PROCESSSTATUS FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0", prc)));
                string list = Post(zhangsan, TaskList, out _, "recycleId", prc, "btnRestore", "移出回收站");
                Assert.False(Lists(list, "recycle", prc));
            }
        }

        /// <summary>The admin page links the sample form to the seeded scope of a module, and sets an alert, read from the cache until it is reset.</summary>
        [Fact]
        public void J08_AdminPageLinksTheFormToAScopeAndSetsAnAlert()
        {
            const string admin = "Sys/Workflow/Admin.aspx?secid=2A000000-0000-4000-8000-000000000011";
            // A fresh activity id per run keeps this alert row apart from any other; the finally
            // block deletes it.
            string activity = "A" + Guid.NewGuid().ToString("N");
            // The sample form's fields; the same array with an empty module and empty scopes
            // unlinks the form again in the finally block.
            string[] form = { "formObjId", "5E0C2A71-3B8D-4F16-A2C4-7D9E1B0F0001", "formName", "费用报销", "formCode", "EXPENSE",
                "packageName", "Sample.xpdl", "xpdlId", "ExpenseClaim", "formUri", "XForm.aspx?form=Expense", "saveForm", "1" };
            string[] alert = { "alertProcess", "ExpenseClaim", "alertForm", "1", "alertActivity", activity, "workTime", "8", "preAlert", "2" };
            using (var client = PortalDb.SignIn("admin", "admin"))
            {
                try
                {
                    // Linking a module and a scope shows the scope beside the process, and a
                    // module line naming the workflow scope.
                    string page = Post(client, admin, out _, form.Concat(new[] { "moduleId", "1A000000-0000-4000-8000-000000000002", "scopeIds", "5F000000-0000-4000-8000-000000000001" }).ToArray());
                    Assert.Matches("<td>ExpenseClaim</td>\\s*<td>费用类 </td>", page);
                    Assert.Matches("1A000000-0000-4000-8000-000000000002 Workflow:\\s*费用类", page);
                    // setAlert stores the alert, but the page reads alerts from a cache. The
                    // activity is absent until resetAlert reloads the cache, after which its hours
                    // are listed as 8.00 and 2.00.
                    Assert.DoesNotContain(activity, Post(client, admin, out _, alert.Concat(new[] { "setAlert", "1" }).ToArray()));
                    Assert.Contains("<td>" + activity + "</td><td>8.00</td><td>2.00</td>", Post(client, admin, out _, alert.Concat(new[] { "resetAlert", "1" }).ToArray()));
                }
                finally
                {
                    // Runs even on failure: unlinks the form from the module and scope, and
                    // deletes the alert row.
                    Post(client, admin, out _, form.Concat(new[] { "moduleId", "", "scopeIds", "" }).ToArray());
                    PortalDb.Scalar("DELETE FROM ActivityExCfg WHERE ActivityId=@p0", activity);
                }
            }
        }

        /// <summary>The form address TransferForm.aspx sends the user to for the instance.</summary>
        private static string AddressOf(HttpClient client, string prc)
        {
            // The address is read from the final request, so it depends on who asks: after a send,
            // the sender gets a read-only form and the current performer a task form.
            using (HttpResponseMessage response = client.GetAsync("Sys/Workflow/TransferForm.aspx?formid=1&prcinstid=" + prc).Result)
                return response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/');
        }
    }
}
