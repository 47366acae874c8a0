<%@ Page Language="C#" Inherits="Belbeto.Portal.BaseBizPage" %>
<%@ Import Namespace="Belbeto.Portal" %>
<%@ Import Namespace="Belbeto.Portal.ACL" %>
<script runat="server">
    // A business record of PORTALNOTICE (BaseBusinessPage): ?bizId=&actiontype=2 (new), 3 (edit), 1 (read).
    // Controls marked Field="…" are loaded from and saved to the row; a new row takes the page's bizId as NOTICEID.
    // Button texts come from the resource files in the browser's language (ResourceHelper).
    // Without ?secid the page answers its own security object (PORTALPAGES 业务数据).
    public override Guid ObjectId { get { return base.ObjectId == Guid.Empty ? new Guid("2A000000-0000-4000-8000-000000000002") : base.ObjectId; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        BusinessObjectData["PORTALNOTICE"] = "SELECT * FROM PORTALNOTICE WHERE NOTICEID='" + BusinessObjectId.Replace("'", "''") + "'";
        SavingData += (table, row) => { if (ActionType == AccessLevel.Create) row["NOTICEID"] = BusinessObjectId; };
        btnSave.Text = Convert.ToString(this.GetRes("保存"));
        btnDelete.Text = Convert.ToString(this.GetRes("删除"));
        if (!IsPostBack && ActionType != AccessLevel.Create) LoadData();
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        SaveData();
        TransferToModify(true);
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        DeleteData(true);
        Response.Redirect("NoticeList.aspx?secid=2A000000-0000-4000-8000-000000000006", false);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scriptManager" runat="server" />
        <asp:TextBox ID="txtTitle" runat="server" Field="TITLE" Req="1" AccessLevel="2" />
        <asp:TextBox ID="txtContent" runat="server" TextMode="MultiLine" Field="CONTENT" AccessLevel="2" />
        <asp:CheckBox ID="chkTop" runat="server" Field="ISTOP" AccessLevel="2" />
        <asp:Label ID="lblCreator" runat="server" Field="CREATEUSERNAME" Enabled="false" />
        <asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" AccessLevel="2" />
        <asp:Button ID="btnDelete" runat="server" OnClick="btnDelete_Click" AccessLevel="4" />
    </form>
</body>
</html>
