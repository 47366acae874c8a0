/*
 * Works out who will take part in a workflow activity that is about to be entered, and adds them
 * to the Participants list of a given participant definition. The constructor stores the target
 * activity, the definition, a business id and the event parameters. Resolve then picks a strategy
 * from the definition's participant type. Depending on the type, it reads extended attributes, the
 * process instance table, database queries, organization and user factories, or a plugin. An end
 * activity gets one system participant instead, any failure inside the type switch is rethrown as
 * ParticipantFoundError, and an empty result raises ParticipantNotFoundException. The two static
 * helpers use no instance state: one reads the performers of an already finished activity, the
 * other expands organization-role choices into users.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Belbeto.XPDL.Standard;
using Belbeto.Organization.Standard;
using Belbeto.XPDL.Common;
using static Belbeto.XPDL.Common.WorkflowData;
using System.Linq;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace Belbeto.SOA
{
    public class ParticipantsResolver
    {
        /// <summary>
        /// Participant definition whose Participants list receives the results; Resolve only
        /// appends, so entries already in the list stay, count toward the final emptiness check and
        /// are matched against in the UnitId duplicate test.
        /// </summary>
        private Participant result;
        /// <summary>
        /// Activity about to be entered; its Owner supplies the process and instance data, and its
        /// Name is the key for the process's base-organization map.
        /// </summary>
        private Activity activity;
        /// <summary>
        ///  由流程事件接口输入的参数
        /// </summary>
        private Dictionary<string, object> Parameter;

        /// <summary>
        /// 业务编号，当指定部门指定角色时，该属性用来扩展判断部门指定角色的条件
        /// </summary>
        private string businessId;

        /// <summary>
        /// Only stores the references without checking them, so null arguments surface later inside
        /// Resolve, where most failures are rethrown as ParticipantFoundError.
        /// </summary>
        public ParticipantsResolver(Activity readyEnterActivity, Participant resultParticipants, string businessId, Dictionary<string, object> inputParameter)
        {
            this.activity = readyEnterActivity;
            this.result = resultParticipants;
            this.Parameter = inputParameter;
            this.businessId = businessId;
        }

        /// <summary>
        /// currentUser supplies the unit for non-base RoleOrgType values and the plugin context,
        /// baseOrgId is the unit used when RoleOrgType is Base, and currentActivity drives the
        /// start-of-block lookup when no activity is running. Each call appends, so calling it
        /// twice on the same result adds everything twice.
        /// </summary>
        public void Resolve(User currentUser, string baseOrgId, Activity currentActivity)
        {
            WorkflowProcess _process = activity.Owner;
            UserFactory ufactory = null;
            string businessKey = null;
            Dictionary<string, string> baseOrgs = null;
            // businessKey and baseOrgs are loaded only when the process has data fields; otherwise
            // they stay null, new Guid(businessKey) in the OTHER_PARTICIPANT queries throws, and
            // the base-organization map is skipped.
            if (_process.DataFields != null && _process.DataFields.Count > 0)
            {
                businessKey = _process.WorkflowProcessInstance.WorkflowProcessInstance[0].BusinessId;
                baseOrgs = _process.BaseOrganizations;
            }

            OrganizationUnit baseOrg = null;
            ExtendedAttributes extendes = null;

            // A top-level activity is checked against the process's end activities, and one inside
            // an activity set is checked against that set's ends by id.
            if ((activity.ActivitySetOwner == null && activity.Owner.IsEndActivity(activity)) ||
                (activity.ActivitySetOwner != null && activity.ActivitySetOwner.IsEndActivity(activity.Id))) // 结束活动
            {
                // This branch lies outside the try block and the emptiness check, so an end
                // activity never raises a not-found error.
                result.Participants.Add(new Participant("SystemParticipant", "SystemParticipant"));
            }
            else
            {
                try
                {
                    switch (result.ParticipantType.Type)
                    {
                        case ParticipantTypeType.VIRTUAL_PARTICIPANT:
                            Participant virtualParticipant = null;
                            // The start-of-workflow attribute makes the process creator the
                            // participant: the first instance row whose PartId equals the creator
                            // is copied, and if no row matches, rows[0] throws and the error is
                            // rethrown as ParticipantFoundError.
                            if (_process.CheckParticipantByAttr(result.Id, null, "JaWE_GRAPH_START_OF_WORKFLOW"))
                            {
                                //表示所指定的参与者将是启动流程的人
                                ProcessActivityInstanceRow[] rows = (ProcessActivityInstanceRow[])_process.WorkflowProcessInstance
                                    .ProcessActivityInstance.Select("PartId='" + _process.WorkflowProcessCreator + "'");
                                virtualParticipant = new Participant();
                                virtualParticipant.Id = rows[0].PartId;
                                virtualParticipant.Name = rows[0].PartName;
                                virtualParticipant.OwnerOrgId = rows[0].PartOrganizationId;
                                virtualParticipant.OwnerOrgName = rows[0].PartOrganizationName;
                                result.Participants.Add(virtualParticipant);
                            }
                            else if (activity.ActivitySetOwner != null &&
                                _process.CheckParticipantByAttr(result.Id, activity.ActivitySetOwner.Id, "JaWE_GRAPH_START_OF_BLOCK"))
                            {
                                //表示所指定的参与者将是前一个活动块实例执行结束的活动实例的执行者
                                ProcessActivityInstanceRow[] actInstanceRows = null;
                                // With no running activity the previous block is located from
                                // currentActivity's level code and set instance; otherwise the
                                // running activity is used. Either way that activity must belong
                                // to an activity set, or ActivitySetOwner is null here.
                                if (_process.RunningActivity == null)//RunningActivity为null表示流程尚未过滚转事件处理
                                {
                                    actInstanceRows = (ProcessActivityInstanceRow[])_process
                                        .WorkflowProcessInstance.ProcessActivityInstance.Select
                                        ("ActivityLevelCode='" + currentActivity.LevelCode + "' And ActivitySetInstanceId='"
                                        + currentActivity.ActivitySetOwner.ActivitySetInstanceId.ToString() + "'");
                                }
                                else
                                {
                                    actInstanceRows = (ProcessActivityInstanceRow[])_process
                                           .WorkflowProcessInstance.ProcessActivityInstance.Select
                                        ("ActivityLevelCode='" + _process.RunningActivity.LevelCode + "' And ActivitySetInstanceId='"
                                        + _process.RunningActivity.ActivitySetOwner.ActivitySetInstanceId.ToString() + "'");
                                }
                                // When the lookup finds nothing, nothing is added and Resolve ends
                                // with ParticipantNotFoundException.
                                if (actInstanceRows.Length > 0)
                                {
                                    // Only the last row the Select returns is used; its sequence
                                    // id then picks out every ActivityStatus 7 row of that same
                                    // step, and each such row becomes one participant.
                                    string sequence = actInstanceRows[actInstanceRows.Length - 1].ActivitySequenceId;
                                    ProcessActivityInstanceRow[] rows = (ProcessActivityInstanceRow[])_process
                                        .WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityStatus=7 And ActivitySequenceId='"
                                        + sequence + "'");

                                    foreach (ProcessActivityInstanceRow row in rows)
                                    {
                                        virtualParticipant = new Participant();
                                        virtualParticipant.Id = row.PartId;
                                        virtualParticipant.Name = row.PartName;
                                        virtualParticipant.OwnerOrgId = row.PartOrganizationId;
                                        virtualParticipant.OwnerOrgName = row.PartOrganizationName;
                                        result.Participants.Add(virtualParticipant);
                                    }
                                }
                            }
                            else
                            {
                                //表示所指定的参与者将是一个或多个的人员所执行的人
                                extendes = result.ExtendedAttributes.GetExtendedAttributeByName("ParticipantHuman");
                                // Each ParticipantHuman attribute holds one user id as a Guid
                                // string; a malformed value makes new Guid throw, and having no
                                // such attributes leaves the list empty.
                                if (extendes.Count > 0)
                                {
                                    List<Guid> ids = new List<Guid>();
                                    foreach (Belbeto.XPDL.Standard.ExtendedAttribute extendAttr in extendes)
                                    {
                                        ids.Add(new Guid(extendAttr.Value));
                                    }
                                    ufactory = new UserFactory();
                                    result.Participants.AddRange(ufactory.CreateUsers<Guid>(ids));
                                }
                            }
                            break;
                        case ParticipantTypeType.ORG_ROLE:
                            #region
                            //根据岗位，指定部门类型属性，查找最靠近岗位设置的指定类型部门的同类型岗位
                            object roleId = result.GetExtendedAttributeValue("RoleName");
                            // When UnitLevel is set, all organization units of that numeric level
                            // are created and stamped with the RoleName value and the ORG_ROLE
                            // type, so a later step can turn each unit into the holders of that
                            // role.
                            string unitLevel = result.GetExtendedAttributeValue("UnitLevel");
                            OrganizationFactory orgFactory = new OrganizationFactory();
                            if (!String.IsNullOrEmpty(unitLevel))
                            {
                                List<OrganizationUnit> orgUnits = orgFactory.CreateOrgUnit<Int32>(new Int32[1] { Convert.ToInt32(unitLevel) });
                                foreach (Participant p in orgUnits)
                                {
                                    p.SetProperty("RoleName", roleId);
                                    p.ParticipantType = new ParticipantType();
                                    p.ParticipantType.Type = ParticipantTypeType.ORG_ROLE;
                                }
                                result.Participants.AddRange(orgUnits);
                            }
                            //根据岗位和部门的关系，设置的部门类型的id，查找符合的岗位
                            extendes = result.ExtendedAttributes.GetExtendedAttributeByName("UnitId");
                            // Empty UnitId values are skipped, but a non-empty value that is not a
                            // Guid throws.
                            List<Guid> findUnits = new List<Guid>();
                            foreach (ExtendedAttribute unit in extendes)
                            {
                                string unitId = unit.Value;
                                if (!String.IsNullOrEmpty(unitId))
                                    findUnits.Add(new Guid(unitId));
                            }
                            if (findUnits.Count > 0)
                            {
                                List<OrganizationUnit> orgUnits = orgFactory.CreateOrgUnit<Guid>(findUnits.ToArray());
                                // Units found by id are compared against every entry already in
                                // the list, including the UnitLevel units above, and added only
                                // when no entry has the same Id, with the same role stamping.
                                foreach (Participant item in orgUnits)
                                {
                                    bool contain = false;
                                    foreach (Participant existUnit in result.Participants)
                                    {
                                        if (existUnit.Id == item.Id)
                                        {
                                            contain = true;
                                            break;
                                        }
                                    }
                                    if (!contain)
                                    {
                                        item.SetProperty("RoleName", roleId);
                                        item.ParticipantType = new ParticipantType();
                                        item.ParticipantType.Type = ParticipantTypeType.ORG_ROLE;
                                        result.Participants.Add(item);
                                    }
                                }
                            }
                            #endregion
                            break;
                        case ParticipantTypeType.OTHER_PARTICIPANT:
                            List<Guid> userIds = new List<Guid>();
                            string dataBase = String.Empty;
                            // Template of column list, table and key column; the key value is
                            // bound as a parameter using the dialect's placeholder, and that value
                            // is the business key converted by ConvertGuidToId.
                            string normalSql = "SELECT {0} FROM {1} WHERE {2}=" + SqlDialectFactory.DBDialectInstance.ParameterIdFlag;
                            extendes = result.ExtendedAttributes.GetExtendedAttributeByName("TableResource");
                            if (extendes.Count > 0)
                            {
                                for (Int32 p = 0; p < extendes.Count; p++)
                                {
                                    ExtendedAttribute extAttr = extendes[p];
                                    // The attribute Value is "table;keyColumn" and Text[0] is the
                                    // select list; for example, Value "Orders;OrderId" with Text
                                    // "ApproverIds" gives SELECT ApproverIds FROM Orders WHERE
                                    // OrderId= followed by the placeholder. A Value without a
                                    // semicolon makes txts[1] throw.
                                    string[] txts = extAttr.Value.Split(new char[] { ';' });
                                    string tableName = txts[0];
                                    string keyField = txts[1];
                                    String normalSqlCode = String.Format(normalSql, extAttr.Text[0], tableName, keyField);
                                    DbCommand normalSqlCommand = AppConfig.WorkflowDataBase.GetSqlStringCommand(normalSqlCode);
                                    AppConfig.WorkflowDataBase.AddInParameter(normalSqlCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                                        DbType.String, SqlDialectFactory.ConvertGuidToId(new Guid(businessKey)));
                                    using (DataSet ds = AppConfig.WorkflowDataBase.ExecuteDataSet(normalSqlCommand))
                                    {
                                        foreach (DataTable table in ds.Tables)
                                        {
                                            foreach (DataRow row in table.Rows)
                                            {
                                                for (Int32 i = 0; i < table.Columns.Count; i++)
                                                {
                                                    // Every non-null cell of every returned column is
                                                    // split on commas, and each piece must parse as a
                                                    // Guid; for example, a cell "id1,id2" adds two ids.
                                                    // Ids are not de-duplicated across rows or queries.
                                                    object value = row[table.Columns[i].ColumnName];
                                                    if (value != DBNull.Value)
                                                    {
                                                        string[] ids = value.ToString().Split(new char[] { ',' });
                                                        foreach (string uid in ids)
                                                        {
                                                            userIds.Add(new Guid(uid));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }//end using
                                }//end for
                            }
                            extendes = result.ExtendedAttributes.GetExtendedAttributeByName("ComplexTable");
                            if (extendes.Count > 0)
                            {
                                // Only the first ComplexTable attribute is used. Its Text[0] is a
                                // complete SQL statement in which @keyValue is replaced by the
                                // dialect's parameter placeholder and then bound to the business
                                // key.
                                string complexSqlCode = extendes[0].Text[0].Replace("@keyValue",
                                    SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                                DbCommand complexCommand = AppConfig.WorkflowDataBase.GetSqlStringCommand(complexSqlCode);
                                AppConfig.WorkflowDataBase.AddInParameter(complexCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                                    DbType.String, SqlDialectFactory.ConvertGuidToId(new Guid(businessKey)));
                                // Only the first table of the result set is read, with the same
                                // comma-splitting rule as above.
                                using (DataTable table = AppConfig.WorkflowDataBase.ExecuteDataSet(complexCommand).Tables[0])
                                {
                                    foreach (DataRow row in table.Rows)
                                    {
                                        for (Int32 i = 0; i < table.Columns.Count; i++)
                                        {
                                            object value = row[table.Columns[i].ColumnName];
                                            if (value != DBNull.Value)
                                            {
                                                string[] ids = value.ToString().Split(new char[] { ',' });
                                                foreach (string uid in ids)
                                                {
                                                    userIds.Add(new Guid(uid));
                                                }
                                            }
                                        }
                                    }
                                }//end using
                            }
                            // Ids from both sources are resolved in one call; if neither attribute
                            // exists, the list is empty and Resolve ends with
                            // ParticipantNotFoundException.
                            ufactory = new UserFactory();
                            result.Participants.AddRange(ufactory.CreateUsers<Guid>(userIds));
                            break;
                        // TOOL adds nothing, so it always reaches the not-found exception after
                        // the switch.
                        case ParticipantTypeType.TOOL:

                            break;
                        //部门指定角色人员
                        case ParticipantTypeType.DEPARTMENT_ASSIGN_POST:
                            // Each UnitName attribute has the Value "roleType;unitId;level" and a
                            // Text[0] of semicolon-separated role names, giving one map entry from
                            // unit id to its roles, and all entries are resolved in one
                            // GetUnitRoles call.
                            extendes = result.ExtendedAttributes.GetExtendedAttributeByName("UnitName");
                            Users participants = null;
                            if (extendes.Count > 0)
                            {
                                Dictionary<String, List<string>> UnitRoles = new Dictionary<string, List<string>>(extendes.Count);
                                for (Int32 p = 0; p < extendes.Count; p++)
                                {
                                    ExtendedAttribute ex = extendes[p];
                                    string unitId = null;
                                    List<string> roleNames = null;
                                    try
                                    {
                                        string[] uId_roleType = ex.Value.Split(';');
                                        //部门标识串格式为：“角色类型（部门经理、协管）;部门标识;部门等级”，因此以分号分割后，需取第1位的部门标识，而不是0
                                        unitId = ex.Value.Split(';')[1];
                                        roleNames = new List<string>(ex.Text[0].Split(';'));
                                    }
                                    catch (Exception ex1)
                                    { throw new XPDLExtendedFormatException("指定部门指定角色的格式错误!", ex1); }
                                    // A repeated unit id makes Dictionary.Add throw outside the
                                    // inner try, so it ends up as ParticipantFoundError rather
                                    // than XPDLExtendedFormatException.
                                    UnitRoles.Add(unitId, roleNames);
                                }
                                participants = OrganizationUnit.GetUnitRoles(UnitRoles);
                            }
                            else
                            {
                                // The role list starts with the participant's own Name, and
                                // RoleName text is appended with empty pieces dropped; for
                                // example, Name "Manager" with Text "Deputy;;Clerk" gives Manager,
                                // Deputy and Clerk.
                                List<String> roleNames = new List<String>() { result.Name };
                                extendes = result.ExtendedAttributes.GetExtendedAttributeByName("RoleName");
                                if (extendes != null && extendes.Count > 0)
                                {
                                    string[] roleNameTxts = extendes[0].Text[0].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                    roleNames.AddRange(roleNameTxts);
                                }
                                else
                                {
                                    extendes = result.ExtendedAttributes.GetExtendedAttributeByName("ProjectRoleName");
                                    if (extendes != null && extendes.Count > 0)
                                    {
                                        string[] roleNameTxts = extendes[0].Text[0].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                        //扩展属性ProjectRoleName的值不会为空，首先滤去分隔符
                                        roleNames = roleNameTxts.ToList();
                                        ProjectUserFactory puFactory = new ProjectUserFactory();
                                        participants = puFactory.GetProjectRoleUsers(roleNames, Parameter);
                                        result.Participants.AddRange(participants);
                                        // This break leaves the switch directly, so project-role
                                        // users skip the base-unit choice below and the AddRange
                                        // after it.
                                        break;
                                    }
                                }
                                //确定单位级别
                                if (baseOrgs != null && baseOrgs.ContainsKey(activity.Name))
                                {
                                    baseOrg = new OrganizationUnit(baseOrgs[activity.Name]);
                                }
                                else
                                {
                                    extendes = result.ExtendedAttributes.GetExtendedAttributeByName("RoleOrgType");
                                    UnitType unitType = UnitType.Base;
                                    if (extendes != null && extendes.Count > 0)
                                    {
                                        string typeTxt = extendes[0].Value;
                                        if (!string.IsNullOrEmpty(typeTxt))
                                        {
                                            // If parsing fails, TryParse sets unitType to the
                                            // enum's zero value rather than keeping Base.
                                            Enum.TryParse<UnitType>(typeTxt, out unitType);
                                        }
                                    }
                                    if (unitType == UnitType.Base)
                                    {
                                        baseOrg = new OrganizationUnit(baseOrgId);
                                    }
                                    else
                                    {
                                        // For a non-base type the unit is the current user's unit
                                        // of that type; an empty id leaves baseOrg null.
                                        string deptId = currentUser.GetOganiztionId(unitType);
                                        if (!string.IsNullOrEmpty(deptId))
                                        {
                                            baseOrg = new OrganizationUnit(deptId);
                                        }
                                    }

                                }
                                // If no base unit was found, participants stays null when it
                                // reaches the AddRange below.
                                if (baseOrg != null)
                                {
                                    Dictionary<String, List<string>> UnitRoles = new Dictionary<string, List<string>>(1);
                                    UnitRoles.Add(Convert.ToString(baseOrg.UnitId), roleNames);
                                    participants = OrganizationUnit.GetUnitRoles(UnitRoles);
                                }
                            }
                            result.Participants.AddRange(participants);
                            break;
                        // If an AssignedParticipant attribute is present, a participant-event
                        // plugin decides, keyed by process id and participant id and given the
                        // current and target activity names, business id, parameters and user.
                        // Otherwise, the performers of the named relative activity are copied.
                        case ParticipantTypeType.INSTANCE_PARTICOPIANT:
                            extendes = result.ExtendedAttributes.GetExtendedAttributeByName("AssignedParticipant");
                            if (extendes.Count > 0)
                            {
                                string[] relativeInfo = new string[]{_process.Id, result.Id};
                                ParticipantEventContext ctxt = new ParticipantEventContext();
                                ctxt.CurActName = currentActivity == null ? null : currentActivity.Name;
                                ctxt.BusinessId = businessId;
                                ctxt.TarActName = activity.Name;
                                ctxt.Params = Parameter;
                                ctxt.User = currentUser;
                                object parts = PluginFactory.ExecutePlugin(relativeInfo, EventRuleType.ParticipantEvent, result, ctxt);
                                // A null plugin result adds nothing, which leads to
                                // ParticipantNotFoundException; a non-null result is cast to
                                // Participants.
                                if (parts != null)
                                {
                                    result.Participants.AddRange((Participants)parts);
                                }
                            }
                            else if (!String.IsNullOrEmpty(activity.RelativeActivity))
                            {
                                // The target activity's level code is passed so that the relative
                                // activity's instances at the same level are matched.
                                List<Participant> parts = ResolveRelativeActivity(activity.RelativeActivity, activity.LevelCode, _process);
                                result.Participants.AddRange(parts);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Every exception from the switch, including XPDLExtendedFormatException,
                    // reaches callers as ParticipantFoundError with the original as the inner
                    // exception.
                    throw new ParticipantFoundError("查找参与人时，出现错误。", e);
                }

                // The count includes entries that were present before Resolve ran, so a pre-filled
                // list never triggers this exception.
                if (result.Participants.Count == 0)
                {
                    throw new ParticipantNotFoundException("参与人没有找到。");
                }
            }
        }

        /// <summary>
        /// 根据相对活动解释参与人
        /// </summary>
        /// <param name="relativeActId">相对活动ID</param>
        /// <param name="actLevelCode">活动排序码</param>
        /// <returns>该活动参与人</returns>
        /// <remarks>查询参与人是某个活动的实际参与人，该活动已经执行</remarks>
        public static List<Participant> ResolveRelativeActivity(string relativeActId, string actLevelCode, WorkflowProcess process)
        {
            ProcessActivityInstanceRow[] instances = null;
            // Without a level code, every ActivityStatus 7 instance of the activity matches; with
            // one, only instances at that level code match.
            if (String.IsNullOrEmpty(actLevelCode))
            {
                instances = (ProcessActivityInstanceRow[])process
                    .WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityStatus=7 And ActivityId='" + relativeActId + "'");
            }
            else
            {
                instances = (ProcessActivityInstanceRow[])process
                     .WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityStatus=7 And ActivityId='" + relativeActId + "' And ActivityLevelCode='" + actLevelCode + "'");
            }
            // Only the first matching instance's sequence id is used, and when nothing matches,
            // instances[0] throws.
            string sequence = instances[0]["ActivitySequenceId"].ToString();
            // All ActivityStatus 7 rows sharing that sequence id are the performers of that one
            // step, and each becomes a participant.
            DataRow[] participantsInstance = process
                .WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityStatus=7 And ActivitySequenceId='" + sequence + "'");
            List<Participant> participants = new List<Participant>();
            foreach (ProcessActivityInstanceRow row in participantsInstance)
            {
                Participant p = new Participant();
                p.Id = row.PartId;
                p.Name = row.PartName;
                p.OwnerOrgId = row.PartOrganizationId;
                p.OwnerOrgName = row.PartOrganizationName;
                // Unlike the virtual-participant copies in Resolve, these participants also carry
                // the row's base organization as PosUnitId.
                p.PosUnitId = row.BaseOrganizationId;
                participants.Add(p);
            }
            return participants;
        }

        /// <summary>
        /// Returns a new choice with the same activities: non-ORG_ROLE participants are copied as
        /// they are, while ORG_ROLE entries are collected per activity as unit id to RoleName and
        /// replaced by the users returned from GetUnitRoles.
        /// </summary>
        public static ParticipantChoice ExtractParticipantChoice(ParticipantChoice rawChoice)
        {
            ParticipantChoice choice = new ParticipantChoice(rawChoice.Count);
            foreach (KeyValuePair<Activity, Participants> rawParts in rawChoice)
            {
                Participants parts = new Participants();
                // The list is added before it is filled; because the same Participants object is
                // filled afterwards, the choice sees the later additions.
                choice.Add(rawParts.Key, parts);
                Dictionary<string, List<string>> rolesChoice = new Dictionary<string, List<string>>();
                foreach (Participant p in rawParts.Value)
                {
                    //如果参与者类型是组织角色类型
                    if (p.Type == (int)ParticipantTypeType.ORG_ROLE)
                    {
                        // Two ORG_ROLE entries with the same Id under one activity make
                        // Dictionary.Add throw.
                        rolesChoice.Add(p.Id, new List<string>() { p.GetExtendedAttributeValue("RoleName") });
                    }
                    else
                    {
                        parts.Add(p);
                    }
                }
                //如果组织角色类型的参与人不为空
                if (rolesChoice.Count > 0)
                {
                    Users users = OrganizationUnit.GetUnitRoles(rolesChoice);
                    // The check applies only to activities that had role entries; any such
                    // activity whose roles give no users aborts the whole call, while activities
                    // with other participants are never checked for emptiness.
                    if (users.Count == 0)
                        throw new ParticipantNotFoundException("参与人没有找到");
                    parts.AddRange(users);
                }
            }
            return choice;
        }
    }
}
