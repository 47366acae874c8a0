using System.Web.UI;

// The client resources the 016 controls register (RegisterClientScriptResource, GetWebResourceUrl), embedded in
// Belbeto.dll under these names by Belbeto.csproj and served through WebResource.axd.
// Grids: the check column, tree grid, Ajax pager, in-row edit, row update, group bar, and the Flexigrid,
// superTable and spin.js libraries they load.
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.lightcheckfield.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.treegrid.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.dynamicgrid.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.ajaxeditgrid.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.lightpowergirdview.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.spin.min.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.groupgrid.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.flexigrid.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Style.flexigrid.pack.css", "text/css")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.jquery.superTable.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Script.superTable.js", "text/javascript")]
[assembly: WebResource("Belbeto.Portal.UI.Controls.Resources.Style.superTable.css", "text/css")]
// Charts, selectors, the content grid, the uploader and the report viewer.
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
