/*
 * Fills ASP.NET list controls with the text and value columns of one database table. Each method
 * builds a SELECT of the two columns, appends the optional filter, runs it through XFormDB, names
 * the first result table after the source table and binds the control to its default view. Only
 * the drop-down list gets a leading placeholder item.
 */
namespace Belbeto
{
    using System.Data;
    using System.Web.UI.WebControls;
    using Belbeto.XFormControls;
    using static Belbeto.XFormControls.XFormControlDataBase;

    public class CommonDataAccess
    {
        public static void FillDropDownList(DropDownList ddlObject, string strTable, string strTextField, string strValueField, string strFilter)
        {
            DataSet set = new DataSet();
            // strFilter is a condition without a leading AND; e.g. "State=1" gives "SELECT Name,Id
            // FROM Dept where 1=1  AND State=1", and a null or empty filter returns every row.
            if (!string.IsNullOrEmpty(strFilter))
            {
                strFilter = " AND " + strFilter;
            }
            string cmdText = string.Format("SELECT {0},{1} FROM {2} where 1=1 {3} ", new object[] { strTextField, strValueField, strTable, strFilter });
            set = XFormDB.ExecuteDataSet(CommandType.Text, cmdText);
            // The table is renamed so that the lookup by name on the next line finds the table the
            // query returned.
            set.Tables[0].TableName = strTable;
            ddlObject.DataSource = set.Tables[strTable].DefaultView;
            ddlObject.DataTextField = strTextField;
            ddlObject.DataValueField = strValueField;
            ddlObject.DataBind();
            // The placeholder is inserted after DataBind, which replaces the items, so binding
            // does not clear it; its empty value marks that nothing was chosen.
            ddlObject.Items.Insert(0, "请选择");
            ddlObject.Items[0].Value = "";
        }

        public static void FillRadioButtonList(RadioButtonList rblObject, string strTable, string strTextField, string strValueField, string strFilter)
        {
            DataSet set = new DataSet();
            if (!string.IsNullOrEmpty(strFilter))
            {
                strFilter = " AND " + strFilter;
            }
            string cmdText = string.Format("SELECT {0},{1} FROM {2} where 1=1 {3} ", new object[] { strTextField, strValueField, strTable, strFilter });
            set = XFormDB.ExecuteDataSet(CommandType.Text, cmdText);
            set.Tables[0].TableName = strTable;
            rblObject.DataSource = set.Tables[strTable].DefaultView;
            rblObject.DataTextField = strTextField;
            rblObject.DataValueField = strValueField;
            rblObject.DataBind();
        }

        public static void FillCheckBoxList(CheckBoxList cblObject, string strTable, string strTextField, string strValueField, string strFilter)
        {
            DataSet set = new DataSet();
            if (!string.IsNullOrEmpty(strFilter))
            {
                strFilter = " AND " + strFilter;
            }
            string cmdText = string.Format("SELECT {0},{1} FROM {2} where 1=1 {3} ", new object[] { strTextField, strValueField, strTable, strFilter });
            set = XFormDB.ExecuteDataSet(CommandType.Text, cmdText);
            set.Tables[0].TableName = strTable;
            cblObject.DataSource = set.Tables[strTable].DefaultView;
            cblObject.DataTextField = strTextField;
            cblObject.DataValueField = strValueField;
            cblObject.DataBind();
        }
    }
}
