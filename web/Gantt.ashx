<%@ WebHandler Language="C#" Class="GanttHandler" %>
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Belbeto.GanttLib;
using Belbeto.GanttLib.DataConfig;

// Gantt plan (part 005) as JSON, for the signed-in user (Forms ticket name = login):
//   GET  Gantt.ashx?project=<id>[&config=Plan]                  the plan: tasks, dependencies, resources, custom fields, access
//   GET  Gantt.ashx?project=<id>&resources=<taskId>             the people that can still be assigned to the task
//   POST Gantt.ashx?project=<id>[&config=Plan]  body = the plan  saves the items marked Status Created/Updated/Deleted
//        (custom values with IsDirty) in one transaction and answers with the plan as reloaded.
// The mapping of the plan onto procedures is Config/GanttMapping.xml (ProjectConfig Name = config).
public class GanttHandler : IHttpHandler
{
    private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
    {
        Converters = { new StringEnumConverter() },
        DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
    };

    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

        if (!request.IsAuthenticated || string.IsNullOrEmpty(context.User.Identity.Name))
        {
            Fail(context, 401, "请先登录");
            return;
        }
        string userId = context.User.Identity.Name;

        Guid projectId;
        if (!Guid.TryParse(request["project"], out projectId))
        {
            Fail(context, 400, "缺少项目参数 project");
            return;
        }
        string configName = string.IsNullOrEmpty(request["config"]) ? "Plan" : request["config"];

        try
        {
            ProjectConfig pc = Archive.DataConfigs.ProjectConfigs.FirstOrDefault(p => p.Name == configName);
            if (pc == null)
            {
                Fail(context, 404, "未配置项目类型：" + configName);
                return;
            }
            DBAccess db = new DBAccess(pc);
            ContractProject plan = Load(db, pc, userId, projectId);
            if (plan == null)
            {
                Fail(context, 404, "项目不存在");
                return;
            }

            if (request.HttpMethod == "POST")
            {
                ContractProject posted;
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    posted = JsonConvert.DeserializeObject<ContractProject>(reader.ReadToEnd(), JsonSettings);
                }
                if (posted == null)
                {
                    Fail(context, 400, "没有提交计划数据");
                    return;
                }
                if (posted.Tasks == null) posted.Tasks = new List<ContractTask>();
                string error = Authorize(plan, posted, projectId);
                if (error != null)
                {
                    Fail(context, error == "403" ? 403 : 400, error == "403" ? "没有修改该计划的权限" : error);
                    return;
                }
                db.SaveData(posted);
                plan = Load(db, pc, userId, projectId);
            }
            else if (!string.IsNullOrEmpty(request["resources"]))
            {
                Guid taskId;
                if (!Guid.TryParse(request["resources"], out taskId) || !plan.Tasks.Any(t => t.ID == taskId))
                {
                    Fail(context, 404, "任务不存在");
                    return;
                }
                DataTable items = db.GetResourceItems(taskId.ToString().ToUpper(), null);
                Write(context, new DataConverter(pc, null).ConvertToResourceItems(items, null));
                return;
            }
            Write(context, plan);
        }
        catch (Exception ex)
        {
            Belbeto.Framework.LogHelper.HandleException(ex);
            Fail(context, 500, ex.GetBaseException().Message);
        }
    }

    /// <summary>The plan as the user sees it, or null when the project has no row.</summary>
    private static ContractProject Load(DBAccess db, ProjectConfig pc, string userId, Guid projectId)
    {
        DataSet ds = db.GetData(userId, projectId);
        USP projectUsp = pc.USPS.FirstOrDefault(u => u.AccessLevel == AccessLevel.Read);
        DataTable table = projectUsp == null ? null : ds.Tables[projectUsp.Name];
        if (table == null || table.Rows.Count == 0) return null;
        return new DataConverter(pc, ds).ConvertToProject();
    }

    /// <summary>
    /// Checks a posted plan against the stored one: the user's access level covers every change
    /// (Update for changes, Create for new tasks, Delete for deleted ones), and every item belongs to
    /// this project. Returns null when it may be saved, "403", or the reason it is refused.
    /// </summary>
    private static string Authorize(ContractProject plan, ContractProject posted, Guid projectId)
    {
        HashSet<Guid> known = new HashSet<Guid>(plan.Tasks.Select(t => t.ID));
        HashSet<Guid> allowed = new HashSet<Guid>(known);
        AccessLevel needed = AccessLevel.Read;
        bool changed = false;

        posted.ID = plan.ID;
        foreach (ContractTask task in posted.Tasks)
        {
            if (task.ID == Guid.Empty) return "任务缺少 ID";
            task.ProjectID = projectId;
            if (task.Status == ContractModifyStatus.Created)
            {
                if (known.Contains(task.ID)) return "任务已存在：" + task.ID;
                allowed.Add(task.ID);
                needed = Max(needed, AccessLevel.Create);
            }
            else if (task.Status != ContractModifyStatus.Unchanged)
            {
                if (!known.Contains(task.ID)) return "任务不存在：" + task.ID;
                needed = Max(needed, task.Status == ContractModifyStatus.Deleted ? AccessLevel.Delete : AccessLevel.Update);
            }
        }
        foreach (ContractTask task in posted.Tasks)
        {
            foreach (ContractDependency dep in task.Dependencies ?? new List<ContractDependency>())
            {
                if (dep.Status == ContractModifyStatus.Unchanged) continue;
                if (!allowed.Contains(dep.TaskId) || !allowed.Contains(dep.StartTaskId)) return "前置关系的任务不在该计划中";
                dep.ProjectId = projectId;
                changed = true;
            }
            foreach (ContractResource res in task.Resources ?? new List<ContractResource>())
            {
                if (res.Status == ContractModifyStatus.Unchanged) continue;
                res.TaskId = InPlan(allowed, res.TaskId);
                if (res.TaskId == null) return "资源的任务不在该计划中";
                changed = true;
            }
            foreach (Belbeto.GanttLib.ContractType.CustomFieldValue value in task.CustomFieldValues ?? new List<Belbeto.GanttLib.ContractType.CustomFieldValue>())
            {
                if (!value.IsDirty) continue;
                value.TaskId = InPlan(allowed, value.TaskId);
                if (value.TaskId == null) return "自定义字段的任务不在该计划中";
                changed = true;
            }
        }
        if (changed) needed = Max(needed, AccessLevel.Update);
        if (needed == AccessLevel.Read) needed = AccessLevel.Update;   // saving the project row itself
        return plan.AccessLevel >= needed ? null : "403";
    }

    /// <summary>The task id in its stored form (upper-case), or null when the task is not in the plan.</summary>
    private static string InPlan(HashSet<Guid> allowed, string taskId)
    {
        Guid id;
        return Guid.TryParse(taskId, out id) && allowed.Contains(id) ? id.ToString().ToUpper() : null;
    }

    private static AccessLevel Max(AccessLevel a, AccessLevel b)
    {
        return a >= b ? a : b;
    }

    private static void Write(HttpContext context, object value)
    {
        context.Response.Write(JsonConvert.SerializeObject(value, JsonSettings));
    }

    private static void Fail(HttpContext context, int status, string message)
    {
        context.Response.StatusCode = status;
        context.Response.Write(JsonConvert.SerializeObject(new { error = message }));
    }
}
