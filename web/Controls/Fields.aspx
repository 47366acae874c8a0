<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" EnableEventValidation="false" %>
<%@ Import Namespace="System.ComponentModel" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Data.Common" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Web.UI.HtmlControls" %>
<%@ Import Namespace="System.Xml.Serialization" %>
<%@ Import Namespace="Belbeto.Framework" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<%@ Import Namespace="Belbeto.Portal.UI.Controls" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="light" %>
<script runat="server">
    // Form fields of 016 on the seeded claim (?id=, default the first XFormExpense row): the claim in a PropertyGrid
    // (Save writes it back to XFormExpense), a number box and category lists (LightTextBox, LightDropDownList, a
    // disabled copy of each), the designer controls (XHtmlTable, XLabel, XHtmlInputText bound to XFormExpense.Title,
    // with the text box's designer XML), the claim's key fields (HiddenFieldContainer) and an upload link.
    [Serializable]
    public class ExpenseClaim
    {
        [Category("报销单"), DisplayName("单号"), ReadOnly(true)]
        public string ExpenseId { get; set; }
        [Category("报销单"), DisplayName("标题")]
        public string Title { get; set; }
        [Category("报销单"), DisplayName("金额"), TextBox(DataType = RegexType.Number)]
        public int Amount { get; set; }
        [Category("报销单"), DisplayName("类别")]
        public string Category { get; set; }
    }

    static SqlDialectBase Db { get { return SqlDialectFactory.DBDialectInstance; } }

    DataRow claim;

    protected void Page_Load(object sender, EventArgs e)
    {
        DbCommand cmd = Db.GetSqlStringCommand("SELECT ExpenseId, Title, Category, Amount FROM XFormExpense WHERE ExpenseId=@id OR @id='' ORDER BY ExpenseId LIMIT 1");
        Db.AddInParameter(cmd, "id", DbType.String, Request.QueryString["id"] ?? string.Empty);
        DataTable rows = Db.ExecuteDataSet(cmd).Tables[0];
        if (rows.Rows.Count == 0) { Response.StatusCode = 404; Response.End(); }
        claim = rows.Rows[0];

        XLabel label = new XLabel { ID = "lblTitle", XField = "Title", XTableName = "XFormExpense", InnerText = "标题" };
        cellLabel.Controls.Add(label);
        txtTitle.XField = "Title";
        txtTitle.XTableName = "XFormExpense";
        txtTitle.Value = Convert.ToString(claim["Title"]);
        using (StringWriter xml = new StringWriter())
        {
            new XmlSerializer(typeof(XHtmlInputText)).Serialize(xml, txtTitle);
            designXml.InnerText = xml.ToString();
        }
        hiddenKeys.Fields.Clear();
        hiddenKeys.Fields.Add(new Belbeto.Portal.UI.Controls.HiddenField { DataField = "ExpenseId", TableName = "XFormExpense", Value = Convert.ToString(claim["ExpenseId"]) });
        uploader.FileSourceId = Convert.ToString(claim["ExpenseId"]);

        if (IsPostBack) return;
        gridClaim.SourceObject = new ExpenseClaim { ExpenseId = (string)claim["ExpenseId"], Title = Convert.ToString(claim["Title"]), Amount = Convert.ToInt32(claim["Amount"]), Category = Convert.ToString(claim["Category"]) };
        gridClaim.DataBind();
        txtAmount.Text = txtAmountRead.Text = Convert.ToString(claim["Amount"]);
        DataTable categories = Db.ExecuteDataSet(Db.GetSqlStringCommand("SELECT CategoryCode, CategoryName FROM XFormCategory WHERE Flag=1 ORDER BY CategoryCode")).Tables[0];
        foreach (LightDropDownList list in new[] { ddlCategory, ddlCategoryRead })
        {
            list.DataSource = categories;
            list.DataTextField = "CategoryName";
            list.DataValueField = "CategoryCode";
            list.DataBind();
            list.SelectedValue = Convert.ToString(claim["Category"]);
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        ExpenseClaim edited = (ExpenseClaim)gridClaim.GetViewObject();
        DbCommand cmd = Db.GetSqlStringCommand("UPDATE XFormExpense SET Title=@title, Amount=@amount, Category=@category WHERE ExpenseId=@id");
        Db.AddInParameter(cmd, "title", DbType.String, edited.Title);
        Db.AddInParameter(cmd, "amount", DbType.Int32, edited.Amount);
        Db.AddInParameter(cmd, "category", DbType.String, edited.Category);
        Db.AddInParameter(cmd, "id", DbType.String, edited.ExpenseId);
        saved.Text = "已保存 " + Db.ExecuteNonQuery(cmd);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>表单控件</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm" runat="server" />
        <light:PropertyGrid ID="gridClaim" runat="server" CategoryClass="category" />
        <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /> <asp:Label ID="saved" runat="server" />
        <p>
            <light:LightTextBox ID="txtAmount" runat="server" DataType="Number" />
            <light:LightTextBox ID="txtAmountRead" runat="server" DataType="Number" Enabled="false" />
            <light:LightDropDownList ID="ddlCategory" runat="server" />
            <light:LightDropDownList ID="ddlCategoryRead" runat="server" Enabled="false" />
        </p>
        <light:XHtmlTable ID="designTable" runat="server">
            <tr><td id="cellLabel" runat="server"></td><td><light:XHtmlInputText ID="txtTitle" runat="server" /></td></tr>
        </light:XHtmlTable>
        <pre id="designXml" runat="server"></pre>
        <light:HiddenFieldContainer ID="hiddenKeys" runat="server" />
        <light:LightFileUploader ID="uploader" runat="server" Text="上传附件" />
    </form>
</body>
</html>
