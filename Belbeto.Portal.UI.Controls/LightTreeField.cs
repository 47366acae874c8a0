/*
 * Template field whose data cells take their content from the owning TreeGridView. At each data
 * binding, the cell text is set to what CreateHeader returns for the row's data item. Under any
 * other owning control, the cell keeps what the template produced.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:LightTreeField runat=server></{0}:LightTreeField>")]
    public class LightTreeField : TemplateField , IDisplayStatus
    {
        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            if (cellType == DataControlCellType.DataCell)
            {
                // Only data cells get the handler; header and footer cells keep their normal
                // content.
                cell.DataBinding += new EventHandler(cell_DataBinding);
            }
        }

        private void cell_DataBinding(object sender, EventArgs e)
        {
            DataControlFieldCell cell = (DataControlFieldCell)sender;
            Control gridViewRow = cell.NamingContainer;
            object dataItem = null;

            dataItem = DataBinder.GetDataItem(gridViewRow);
            // Control is the data-bound control that owns this field; the cast yields null for any
            // other kind.
            TreeGridView treeView = this.Control as TreeGridView;
            if (treeView != null)
            {

                cell.Text = treeView.CreateHeader(dataItem);
            }
        }

        public string DisplayStatus { get { return this.ViewState["DisplayStatus"] as string; } set { this.ViewState["DisplayStatus"] = value; } }
    }
}
