<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="Belbeto" %>
<script runat="server">
    // Renders an XForm from its XML definition: ?form=Expense&mode=design, or the live form bound to ?id=.
    protected void Page_Load(object sender, EventArgs e)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Server.MapPath("~/App_Data/XForm/" + System.IO.Path.GetFileName(Request["form"] ?? "Expense") + ".xml"));
        XmlNodeList forms = doc.SelectNodes("/xform/form");
        XFormType formType = Request["mode"] == "design" ? XFormType.FormDesign : XFormType.DataDesign;

        DataRow row = null;
        Hashtable dataList = new Hashtable();
        if (formType == XFormType.DataDesign)
        {
            string id = Request["id"] ?? string.Empty;
            var db = Belbeto.XFormControls.XFormControlDataBase.XFormDB;
            var cmd = db.GetSqlStringCommand("SELECT * FROM XFormExpense WHERE ExpenseId=@id");
            db.AddInParameter(cmd, "id", DbType.String, id);
            DataTable table = db.ExecuteDataSet(cmd).Tables[0];
            row = table.Rows.Count > 0 ? table.Rows[0] : table.NewRow();
            dataList["KeyFieldValue"] = id;
        }
        foreach (Control control in ClientUIXForm.ClientUIForm(forms, formType, row, dataList))
        {
            formHolder.Controls.Add(control);
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>XForm</title></head>
<body>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="formHolder" runat="server" />
    </form>
</body>
</html>
