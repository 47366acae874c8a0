using System.Web.UI;

// The client resources the 016 controls register (RegisterClientScriptResource, GetWebResourceUrl), embedded by
// Belbeto.csproj under these names.
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.esl.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.echarts.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.echartshandlers.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.echartpage.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.Theme.dark.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.contentgrid.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.dropdownchklist.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.dropdownselector.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.lightobjectselector.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.lightfileuploader.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.lightreportgridview.js", "text/javascript")]
