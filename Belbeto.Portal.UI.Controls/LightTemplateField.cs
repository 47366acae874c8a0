/*
 * Template field for a data grid whose data cells get a hidden input beside each DropDownList that
 * sits directly in the cell. When a list carries a "field" attribute, the hidden input is filled
 * at data-binding time with that property of the row's data item. A non-empty DataType is copied
 * onto each data cell as an attribute, and DisplayStatus is kept in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Reflection;
using System.ComponentModel;
using System.Web.UI.HtmlControls;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:LightTemplateField runat=server></{0}:LightTemplateField>")]
    public class LightTemplateField : TemplateField, IDisplayStatus
    {
        /// <summary>
        /// Null when unset; a non-empty value becomes a DataType attribute on every data cell.
        /// </summary>
        public string DataType
        {
            get 
            {
                if (this.ViewState["DataType"] == null)
                    return null;
                return Convert.ToString(this.ViewState["DataType"]);
            }
            set { this.ViewState["DataType"] = value; }
        }
        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            // Running the base first instantiates the template, so the scan below sees the
            // template's controls.
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            // The field is replaced on every call, so dataCell_DataBinding reads the inputs
            // created by the latest InitializeCell.
            list = new List<HtmlInputHidden>();

            if (cellType == DataControlCellType.DataCell)
            {
                // Only direct children of the cell are scanned. A list with ID "ddlType" gets a
                // hidden input with ID "ddlType_hidden".
                foreach (Control ctl in cell.Controls)
                {
                    if (ctl is DropDownList)
                    {
                        DropDownList dropControl=ctl as DropDownList;
                        HtmlInputHidden hidden = new HtmlInputHidden() {ID=ctl.ID+"_hidden"  };
                        string field = dropControl.Attributes["field"];
                        if (!string.IsNullOrEmpty(field))
                        {
                            hidden.Attributes.Add("field", field);
                        }
                        list.Add(hidden);
                    }
                }

                if (list.Count > 0)
                {
                    // The inputs are added after the scan, so the loop above sees only the
                    // template's own controls.
                    foreach (HtmlInputHidden hidden in list)
                    {
                        cell.Controls.Add(hidden);
                    }

                    cell.DataBinding += new EventHandler(dataCell_DataBinding);
                }
                if (!string.IsNullOrEmpty(DataType))
                {
                    cell.Attributes.Add("DataType", DataType);
                }
            }
        }

        private List<HtmlInputHidden> list = null;

        private void dataCell_DataBinding(object sender, EventArgs e)
        {
            Control cell = (Control)sender;
            Control gridViewRow = cell.NamingContainer;
            object dataItem = null;
            // The cell's naming container is the row, whose data item supplies the values.
            dataItem = DataBinder.GetDataItem(gridViewRow);
            foreach (HtmlInputHidden hid in list)
            {
                string info = hid.Attributes["field"];
                if (!string.IsNullOrEmpty(info))
                {
                    // The property lookup ignores case, and Convert.ToString turns a null value
                    // into an empty string.
                    PropertyDescriptor property = TypeDescriptor.GetProperties(dataItem).Find(info, true);
                    hid.Value = Convert.ToString(property.GetValue(dataItem));
                }

            }

        }

        public string DisplayStatus { get { return this.ViewState["DisplayStatus"] as string; } set { this.ViewState["DisplayStatus"] = value; } }
    }
}
