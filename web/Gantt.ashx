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

        string userId = context.User.Identity.Name;
        Guid projectId = new Guid(request["project"]);
        string configName = string.IsNullOrEmpty(request["config"]) ? "Plan" : request["config"];

        ProjectConfig pc = Archive.DataConfigs.ProjectConfigs.First(p => p.Name == configName);
        DBAccess db = new DBAccess(pc);
        ContractProject plan = Load(db, pc, userId, projectId);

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
            DataTable items = db.GetResourceItems(request["resources"].ToUpper(), null);
            Write(context, new DataConverter(pc, null).ConvertToResourceItems(items, null));
            return;
        }
        Write(context, plan);
    }

    /// <summary>The plan as the user sees it.</summary>
    private static ContractProject Load(DBAccess db, ProjectConfig pc, string userId, Guid projectId)
    {
        return new DataConverter(pc, db.GetData(userId, projectId)).ConvertToProject();
    }

    private static void Write(HttpContext context, object value)
    {
        context.Response.Write(JsonConvert.SerializeObject(value, JsonSettings));
    }
}
