/*
 * Sends workflow notifications through one message plugin and keeps a table of portal
 * notifications for each receiver. InitMessagePlugin has to run first: it registers the plugin and
 * stores its instance in the shared static PluginInst, and each internal sender returns without
 * sending while that field is null. The public Send methods pack their arguments into an object
 * array and pass it to an internal method through a delegate's BeginInvoke, so the caller does not
 * wait for delivery. PushMsg builds reply messages and inserts them into PortalNotifications.
 * GetNotifications reads rows whose Flag is 1, SetMsgFlag switches that flag, and DeleteMsg
 * removes rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbeto.Configuration;
using Belbeto.Framework;
using Belbeto.Organization.Standard;
using Belbeto.SqlDialect;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;

namespace Belbeto.SOA
{
    /// <summary>
    /// 通知管理器类
    /// </summary>
    public class NotificationMgr
    {
        #region Public methods
        static NotificationMgr()
        {
        }
        #endregion

        #region 事件推送

        #region 静态方法
        /// <summary>
        /// 初始化消息插件
        /// </summary>
        public static void InitMessagePlugin()
        {
            // The Contains checks make repeated calls harmless, because the plugin is added to
            // each list at most once.
            var msgPlugin = MessagePluginInfo.Instance;
            if (!PluginFactory.AllPlugins.Contains(msgPlugin))
            {
                PluginFactory.AllPlugins.Add(msgPlugin);
            }
            if (!PluginFactory.GlobalPlugins.Contains(msgPlugin))
            {
                PluginFactory.GlobalPlugins.Add(msgPlugin);
            }

            // If creating the instance fails, the error is logged and not thrown, so PluginInst
            // keeps its previous value. The as cast also leaves PluginInst null when the created
            // object is not an IMessagePlugin.
            try
            {
                PluginInst = PluginFactory.GetInstance(MessagePluginInfo.Instance.Id) as IMessagePlugin;
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex);
            }
        }

        /// <summary>
        /// 设置消息是否删除
        /// </summary>
        /// <param name="msgId">消息ID</param>
        /// <param name="enable">enable</param>
        public static void SetMsgFlag(string msgId, bool enable)
        {
            //update 
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("Update PortalNotifications Set Flag={0} Where msgId={1}", new string[] { "flag", "id" });
            // GetNotifications reads only Flag 1, so passing false (flag 2) hides the message from
            // that query without deleting its row.
            var flag = enable ? 1 : 2;
            SqlDialectDapper.Execute(SqlDialectFactory.DBDialectInstance, sql, new { flag = flag, id = msgId });
        }

        /// <summary>
        /// 删除个人推送消息
        /// </summary>
        /// <param name="msgId"></param>
        public static void DeleteMsg(string msgId)
        {
            //delete 
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("Delete From PortalNotifications Where msgId={0}", new string[] { "id" });
            // Removes every row with this msgId; an id that matches no row changes nothing.
            SqlDialectDapper.Execute(SqlDialectFactory.DBDialectInstance, sql, new { id = msgId });
        }
        #endregion
        /// <summary>
        /// Only WF_RESPONSE does any work: it builds the reply message and inserts it into
        /// PortalNotifications. WF_LOAD, WF_SAVE, WF_ACT_DONE and any other event type leave the
        /// method with no effect.
        /// </summary>
        public static void PushMsg(NotificationEventContext cxt)
        {
            switch (cxt.Type)
            {
                /**  表单暂存完成  **/
                case NotifyEventType.WF_LOAD:
                    break;

                /**  表单保存完成  **/
                case NotifyEventType.WF_SAVE:
                    break;

                /**  回复事项完成，主要通知第一环节同事回复处理  **/
                case NotifyEventType.WF_RESPONSE:
                    var respMsgs = BuildResponseMsg(cxt);
                    AddNotifications(cxt, respMsgs);
                    break;

                /**  新增环节办理完成  **/
                case NotifyEventType.WF_ACT_DONE:
                    break;
            }
        }

        /// <summary>
        /// Builds a to-do message but neither stores nor sends it. MsgId reuses actInstId, which
        /// ties the message id to the activity instance. Flag 1 makes the message visible to
        /// GetNotifications once it is stored, and CreateDate is the local time as text in
        /// yyyy-MM-dd HH:mm:ss form.
        /// </summary>
        public static Message BuildToDoMsg(string title, string content, string receiveId, string senderId, string srcBizId, string senderName, string actName, string prcInstId, string actInstId, string formId)
        {
            var msg = new Message
            {
                Content = content,
                MsgId = actInstId,
                Receiver = receiveId,
                Title = title,
                Sender = senderId,
                Source = srcBizId,
                ExtendedProperties = new Dictionary<string, object>() {
                    { "SenderName", senderName},
                    {"ActName", actName },
                    { "PrcInstId", prcInstId },
                    { "ActInstId", actInstId },
                    { "FormId", formId }
                },
                Flag = 1,
                CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                EventFlag = NotifyEventType.WF_TODO.ToString()
            };
            return msg;
        }

        /// <summary>
        /// 构建事项回复消息
        /// </summary>
        /// <param name="cxt"></param>
        /// <returns></returns>
        private static List<Message> BuildResponseMsg(NotificationEventContext cxt)
        {
            var returnMsgs = new List<Message>();

            // The reply goes back to the participant of the activity the item came from
            // (FromActInst), and the responder is the sender. Both lookups must contain the keys
            // read here. Each call gets a new GUID-based MsgId.
            var rspMsg = new Message
            {
                Content = cxt.PrcInstName,
                MsgId = SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()),
                Receiver = cxt.FromActInst["PartId"],
                Title = "事项回复",
                Sender = cxt.ResponseActInst["PartId"],
                Source = cxt.ResponseActInst["ActivityInstanceId"],
                ExtendedProperties = new Dictionary<string, object>() {
                    { "SenderName", cxt.ResponseActInst["PartName"] },//回复者
                    { "ActName", cxt.ResponseActInst["ActivityName"] },//回复环节
                    { "PrcInstId", cxt.FromActInst["ProcessInstanceId"] },//回复流程
                    { "ActInstId", cxt.FromActInst["ActivityInstanceId"] },//回复环节
                    { "FormId", cxt.FormId }
                },
                Flag = 1,
                CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                EventFlag = NotifyEventType.WF_RESPONSE.ToString()
            };
            returnMsgs.Add(rspMsg);
            return returnMsgs;
        }

        /// <summary>
        /// 写通知表
        /// </summary>
        /// <param name="cxt"></param>
        /// <param name="msgs"></param>
        private static void AddNotifications(NotificationEventContext cxt, List<Message> msgs)
        {
            // FormatSql fills placeholders 0 to 10 with the names in the array, in order. Each
            // insert passes the Message itself as the parameter object, so these names have to
            // match members of Message.
            var sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"Insert Into PortalNotifications (msgId,title,content,sender,receiver,source,prilevel,flag,ExtendedProps,CreateDate,EventFlag) 
                                                                     Values ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10})",
            new string[] { "msgId", "title", "content", "sender", "receiver", "source", "priLevel", "flag", "ExtendedProps", "createdate", "EventFlag" });
            // Runs one insert per message. An exception from any insert stops the loop, and the
            // remaining messages are not inserted.
            foreach (var msg in msgs)
            {
                AppConfig.PortalDataBase.Execute(sql, msg);
            }
        }

        /// <summary>
        /// 通过UserId获取个人推送消息。
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="number">条数 大于0有效</param>
        public static List<Message> GetNotifications(string userId, int number = -1)
        {
            // The default query returns the receiver's rows with Flag 1, oldest first, with no row
            // limit.
            var sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM PortalNotifications WHERE RECEIVER={0} AND FLAG=1 Order By CreateDate Asc", new string[] { "id" });
            // A number of 0 or less means no limit. For example, number 5 on SQL Server gives
            // "SELECT TOP 5 * ...", and on MySql it gives the same query ending in "LIMIT 5".
            // Because number is an int, only digits are concatenated into the SQL.
            if (number > 0)
            {
                // Only SQL Server and MySql get a row limit; on other dialects number is ignored and all
                // rows come back.
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SQLSERVER)
                {
                    sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT TOP " + number + " * FROM PortalNotifications WHERE RECEIVER={0} AND FLAG=1 Order By CreateDate Asc", new string[] { "id" });
                }
                else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM PortalNotifications WHERE RECEIVER={0} AND FLAG=1 Order By CreateDate Asc LIMIT " + number, new string[] { "id" });
                }
            }
            // The userId is upper-cased before binding, so receivers are matched against its
            // upper-case form.
            return AppConfig.PortalDataBase.Query<Message>(sql, new { id = userId.ToUpper() }).ToList();
        }
        #endregion

        #region 消息通知
        /// <summary>
        /// Returns at once. The arguments go into the positions InternalSendMessage reads, from 0
        /// (sender) to 4 (message type). throwEx is false, so send failures for individual users
        /// are swallowed on the background thread.
        /// </summary>
        public void SendMessage(User sender, string title, string content, Users users, MessageType msgType)
        {
            Action<object, bool> sendMsgHandler = new Action<object, bool>(InternalSendMessage);
            sendMsgHandler.BeginInvoke(new object[] { sender, title, content, users, msgType }, false, null, null);
        }

        [Obsolete("测试消息发送方法，禁止测试用途外使用。")]
        public void MessageTest(User sender, string title, string content, Users users, MessageType msgType)
        {
            // Runs on the caller's thread with throwEx set to true, so the first failing user
            // stops the loop and the exception reaches the caller.
            InternalSendMessage(new object[] { sender, title, content, users, msgType }, true);
        }

        private static void InternalSendMessage(object msgParams, bool throwEx)
        {
            // Nothing is sent until InitMessagePlugin has stored a plugin.
            if (PluginInst == null) return;
            var instance = ((object[])msgParams)[0];
            var title = Convert.ToString(((object[])msgParams)[1]);
            var content = Convert.ToString(((object[])msgParams)[2]);
            var users = ((object[])msgParams)[3] as Users;
            var messageType = (MessageType)((object[])msgParams)[4];
            // Each user gets a separate Message. The try sits inside the loop, so one failed
            // receiver does not stop the others unless throwEx is set.
            foreach (var user in users)
            {
                try
                {
                    PluginInst.SendMessage(new Message
                    {
                        Title = title,
                        Content = content,
                        Source = null,
                        Sender = instance,
                        Receiver = user
                    }, messageType);
                }
                catch (Exception ex)
                {
                    if (throwEx) throw ex;
                }
            }
        }

        /// <summary>
        /// Works like SendMessage but adds the list of extended-property dictionaries at position
        /// 5. The internal method sends one message per dictionary, not one per user.
        /// </summary>
        public void SendForwardAlert(User sender, string title, string content, Users users, MessageType msgType, List<Dictionary<string, object>> extendedProps)
        {
            Action<object, bool> sendMsgHandler = new Action<object, bool>(InternalForwardAlert);
            sendMsgHandler.BeginInvoke(new object[] { sender, title, content, users, msgType, extendedProps }, false, null, null);
        }

        private static void InternalForwardAlert(object msgParams, bool throwEx)
        {
            if (PluginInst == null) return;
            var instance = ((object[])msgParams)[0];
            var title = Convert.ToString(((object[])msgParams)[1]);
            var content = Convert.ToString(((object[])msgParams)[2]);
            var users = ((object[])msgParams)[3] as Users;
            var messageType = (MessageType)((object[])msgParams)[4];
            var props = ((object[])msgParams)[5] as List<Dictionary<string, object>>;
            // Each dictionary must hold ReceiveUserId, ActivityInstId, ProcessInstId, FormId and
            // ForwardId. A missing key throws inside the try, so when throwEx is false that entry
            // is skipped and the loop goes on.
            foreach (Dictionary<string, object> prop in props)
            {
                try
                {
                    // The receiver is picked from users by comparing UserId with ReceiveUserId,
                    // ignoring case.
                    User user = users.Find(p => (string.Compare(p.UserId, prop["ReceiveUserId"].ToString(), true) == 0));
                    Message msg = new Message();
                    msg.Title = title;
                    msg.Content = content;
                    msg.Source = null;
                    msg.Sender = instance;
                    msg.Receiver = user;
                    msg.EventFlag = NotifyEventType.WF_FORWARD.ToString();
                    msg.ExtendedProperties = new Dictionary<string, object>();
                    msg.ExtendedProperties.Add("ActivityInstId", prop["ActivityInstId"]);
                    msg.ExtendedProperties.Add("ProcessInstId", prop["ProcessInstId"]);
                    msg.ExtendedProperties.Add("FormId", prop["FormId"]);
                    msg.ExtendedProperties.Add("ForwardId", prop["ForwardId"]);
                    PluginInst.SendMessage(msg, messageType);
                }
                catch (Exception ex)
                {
                    if (throwEx) throw ex;
                }
            }
        }

        /// <summary>
        /// 发送流转待办事宜消息提醒
        /// </summary>
        /// <param name="prcInstName">流程实例名称</param>
        /// <param name="sender">发送流程</param>
        /// <param name="startActivity">环节</param>
        /// <param name="participant">接收者</param>
        /// <param name="formId">表单ID</param>
        public void SendActivityAlert(string prcInstName, WorkflowProcess sender, Activity startActivity, Participant participant, string formId)
        {
            // Fire-and-forget like the other senders, but the internal method has no throwEx flag,
            // and its empty catch swallows every send failure.
            Action<object> sendMsgHandler = new Action<object>(InternalSendActivityAlert);
            sendMsgHandler.BeginInvoke(new object[] { prcInstName, sender, startActivity, participant, formId }, null, null);
        }

        private static void InternalSendActivityAlert(object state)
        {
            if (PluginInst == null) return;
            object[] objArr = (object[])state;
            string prcInstName = Convert.ToString(objArr[0]);
            WorkflowProcess sender = objArr[1] as WorkflowProcess;
            Activity startAct = objArr[2] as Activity;
            Participant participant = objArr[3] as Participant;
            Guid parId = Guid.Empty;
            // If the participant id is not a GUID, the method ends silently before any user
            // lookup.
            if (!Guid.TryParse(participant.Id, out parId)) return;
            string formId = objArr[4] as string;
            var userFact = new UserFactory();
            User target = userFact.CreateUserById(new Guid(participant.Id));
            {
                try
                {
                    // The to-do alert always goes out as SMS. The workflow process is the Source
                    // and its current participant is the Sender. The activity id, activity
                    // instance id, activity name, process instance id and form id travel in
                    // ExtendedProperties.
                    PluginInst.SendMessage(new Message
                    {
                        Title = prcInstName,
                        Content = prcInstName,
                        Source = sender,
                        Sender = sender.CurrentParticipant,
                        Receiver = target,
                        EventFlag = NotifyEventType.WF_TODO.ToString(),
                        ExtendedProperties = new Dictionary<string, object>()
                        {
                            { "ActivityId", startAct.Id },
                            { "ActivityInstId", startAct.ActivityInstanceId},
                            { "ActivityName", startAct.Name},
                            { "ProcessInstId", sender.ProcessInstanceId},
                            { "FormId", formId }
                        }
                    }, XPDL.Common.MessageType.SMS);
                }
                catch
                {
                }
            }
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Shared by all instances and all static methods. InitMessagePlugin is the only code that
        /// writes it.
        /// </summary>
        private static IMessagePlugin PluginInst;
        #endregion
    }
}
