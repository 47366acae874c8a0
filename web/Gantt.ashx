<%@ WebHandler Language="C#" Class="GanttHandler" %>
using System;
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
