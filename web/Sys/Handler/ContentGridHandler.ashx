<%@ WebHandler Language="C#" Class="ContentGridHandler" %>
using System;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.Script.Serialization;

/// <summary>
/// The server end of ContentGrid (016): Method names the grid's BindMethod as "~/page.aspx/Name", a public static
/// page method taking (int pageIndex, int pageSize, string otherParam)
/// and returning {count, datas}; PageIndex, PageSize and OtherParam come from the grid's options. Answers that
/// result as JSON.
/// </summary>
public class ContentGridHandler : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest req = context.Request;
        string method = req["Method"];
        int slash = method.LastIndexOf('/');
        Type page = BuildManager.GetCompiledType(method.Substring(0, slash));
        MethodInfo bind = page.GetMethod(method.Substring(slash + 1), BindingFlags.Public | BindingFlags.Static, null,
            new[] { typeof(int), typeof(int), typeof(string) }, null);
        object result = bind.Invoke(null, new object[] { int.Parse(req["PageIndex"]), int.Parse(req["PageSize"]), req["OtherParam"] ?? string.Empty });
        context.Response.ContentType = "application/json";
        context.Response.Write(new JavaScriptSerializer().Serialize(result));
    }
}
