<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePortalPage" %>
<%@ Import Namespace="Belbeto.Portal" %>
<%@ Import Namespace="Belbeto.Portal.Metro" %>
<%@ Import Namespace="System.Collections.Generic" %>
<script runat="server">
    // The portal home of the signed-in user: the ribbon groups and the metro tiles the user may see.
    protected RibbonBar Ribbon = new RibbonBar { Groups = RibbonHelper.AllGroups };

    protected IEnumerable<MetroTile> Tiles(MetroAcl metroAcl)
    {
        MetroView view = MetroHelper.GetBaseMetroView(metroAcl.MetroId);
        foreach (GroupAcl groupAcl in metroAcl.GroupAcl)
        {
            MetroGroup group = view.Groups.Find(g => string.Compare(g.GroupId, groupAcl.GroupId, true) == 0);
            foreach (TileAcl tileAcl in groupAcl.TileAcl)
            {
                MetroTile tile = group.Tiles.Find(t => string.Compare(t.TileId, tileAcl.TileID, true) == 0);
                if (tile != null) yield return tile;
            }
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <h1 id="portalTitle"><%= HttpUtility.HtmlEncode(AppConfig.Instance.PortalTitle) %></h1>
        <p id="user"><%= HttpUtility.HtmlEncode(KPMSUser.UserName) %> (<%= KPMSUser.LoginId %>)</p>
        <ul id="ribbon">
            <% foreach (RibbonGroup tab in Ribbon.Groups.FindAll(g => g.ParentId == Guid.Empty)) { %>
            <li><%= HttpUtility.HtmlEncode(tab.Label) %>
                <ul><% foreach (RibbonGroup group in Ribbon.Groups.FindAll(g => g.ParentId == tab.Id)) { %><li><%= HttpUtility.HtmlEncode(group.Label) %></li><% } %></ul>
            </li>
            <% } %>
        </ul>
        <% foreach (MetroAcl metro in MetroHelper.GetMetroData(KPMSUser.Id, 1, KPMSUser.IsAdmin)) { %>
        <div class="metro" id="metro-<%= metro.MetroId %>">
            <% foreach (MetroTile tile in Tiles(metro)) { %>
            <a class="tile" href="<%= ResolveUrl(tile.Url) %>" target="<%= tile.Target %>"><%= HttpUtility.HtmlEncode(tile.TileName) %></a>
            <% } %>
        </div>
        <% } %>
        <p id="pageSize"><%= UserProfiles.GetPageSize(Context) %></p>
    </form>
</body>
</html>
