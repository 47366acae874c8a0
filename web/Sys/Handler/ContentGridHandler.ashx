<%@ WebHandler Language="C#" Class="ContentGridHandler" %>
using System;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.Script.Serialization;
using System.Web.Services;

/// <summary>
/// The server end of ContentGrid (016): Method names the grid's BindMethod as "~/page.aspx/Name", a public static
/// page method marked [WebMethod] (as ASP.NET page methods are) taking (int pageIndex, int pageSize, string otherParam)
/// and returning {count, datas}; PageIndex, PageSize and OtherParam come from the grid's options. Answers that
/// result as JSON.
/// </summary>
public class ContentGridHandler : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest req = context.Request;
        string method = req["Method"] ?? string.Empty;
        int slash = method.LastIndexOf('/');
        if (!method.StartsWith("~/") || slash < 0 || !method.Substring(0, slash).EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
        {
            context.Response.StatusCode = 400;
            return;
        }
        Type page = BuildManager.GetCompiledType(method.Substring(0, slash));
        MethodInfo bind = page.GetMethod(method.Substring(slash + 1), BindingFlags.Public | BindingFlags.Static, null,
            new[] { typeof(int), typeof(int), typeof(string) }, null);
        if (bind == null || !Attribute.IsDefined(bind, typeof(WebMethodAttribute)))
        {
            context.Response.StatusCode = 404;
            return;
        }
        int pageIndex, pageSize;
        if (!int.TryParse(req["PageIndex"], out pageIndex) || pageIndex < 0) pageIndex = 0;
        if (!int.TryParse(req["PageSize"], out pageSize) || pageSize <= 0) pageSize = 20;
        object result = bind.Invoke(null, new object[] { pageIndex, pageSize, req["OtherParam"] ?? string.Empty });
        context.Response.ContentType = "application/json";
        context.Response.Write(new JavaScriptSerializer().Serialize(result));
    }
}
