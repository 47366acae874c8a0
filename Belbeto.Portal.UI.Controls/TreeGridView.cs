/*
 * Extends the grid to show hierarchical rows as an indented, collapsible tree. Assigning
 * DataSource orders the items depth-first from each root and gives every row an outline number
 * such as 1.2.1, a row ID such as 1_2_1, a depth and a has-children flag. The flattened result is
 * then handed to the base grid. CreateHeader turns one such row into the markup for its tree cell,
 * with indentation, a toggle image and the number. OnPreRender registers the client script and the
 * icon-path variables it uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Belbeto.Framework;
using System.ComponentModel;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:TreeGridView runat=server></{0}:TreeGridView>")]
    [ToolboxBitmap(typeof(LightPowerGridView), "Resources.logo.bmp")]
    public class TreeGridView : LightPowerGridView
    {
        /// <summary>
        /// Names of the columns added to a DataTable source; they mirror the IHierarchy members
        /// filled for list sources.
        /// </summary>
        private const string HeaderShowLevel = "HeaderLevel";
        private const string RowIdLevel = "RowLevel";
        private const string HasChildRow = "HasChild";
        private const string LevelIndex = "Level";
        protected const string HeaderColumnId = "HeaderLabel";

        /// <summary>
        /// 处理TreeGrid图标
        /// </summary>
        protected readonly string JSVarPlus = "var treeGridPlus='{0}';";
        protected readonly string JSVarMinus = "var treeGridMinus='{0}';";

        #region Public Properties

        [Bindable(true)]
        [Category("自定义类别")]
        [DefaultValue("ParentId")]
        [Localizable(true)]
        [Description("数据表中的分层列")]
        public string ParentIdColumn
        {
            get
            {
                // Names the column holding each row's parent ID; in a DataTable source, rows with
                // null in it are roots.
                string id = (string)ViewState["ParentColumn"];
                return id == null ? String.Empty : id;
            }
            set
            {
                ViewState["ParentColumn"] = value;
                // Once the control is initialized, changing the column requests a rebind so the
                // tree is rebuilt with the new key.
                if (Initialized)
                {
                    RequiresDataBinding = true;
                }
            }
        }

        private bool IsAddedHeader
        {
            get
            {
                object obj = ViewState["AddHeader"];
                if (obj == null) return false;
                else
                {
                    return bool.Parse(ViewState["AddHeader"].ToString());
                }
            }
            set
            {
                ViewState["AddHeader"] = value;
            }
        }

        [Bindable(true)]
        [Category("自定义类别")]
        [DefaultValue("ItemId")]
        [Localizable(true)]
        [Description("数据表中Id列")]
        public string SelfIdColumn
        {
            get
            {
                string id = (string)ViewState["ItemId"];
                return id == null ? String.Empty : id;
            }
            set
            {
                ViewState["ItemId"] = value;
                if (Initialized)
                {
                    RequiresDataBinding = true;
                }
            }
        }

        public int IndentSize
        {
            get
            {
                if (ViewState["IndentSize"] != null)
                {
                    // Pixels of left padding per tree level; 20 when unset.
                    return Convert.ToInt32(ViewState["IndentSize"]);
                }
                else return 20;
            }
            set
            {
                ViewState["IndentSize"] = value;
            }
        }

        /// <summary>
        /// 显示树形列表序号
        /// </summary>
        public bool IsShowSerialNo
        {
            get
            {
                if (ViewState["IsShowSerialNo"] != null)
                {
                    // Decides whether CreateHeader prints the outline number; on by default.
                    return (bool)ViewState["IsShowSerialNo"];
                }
                else return true;
            }
            set
            {
                ViewState["IsShowSerialNo"] = value;
            }
        }
        #endregion

        protected override bool IsTreeGrid
        {
            get {
                return true;
            }
        }

        /// <summary>
        /// 设置数据源
        /// </summary>
        public override object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                if (value == null)
                {
                    base.DataSource = null;
                    return;
                }
                // Root counter: the nth root gets outline number n.
                int num = 1;
                if (value is System.Collections.ICollection)
                {
                    // A collection value must also be an IList whose items all implement
                    // IHierarchy, or the cast throws when the items are enumerated.
                    IEnumerable<IHierarchy> trees = ((System.Collections.IList)value).Cast<IHierarchy>();
                    // Roots are items with a null or empty parent ID; an item whose parent is
                    // missing from the list is never reached and drops out of the result.
                    IEnumerable<IHierarchy> rootTrees = trees.Where(tree => string.IsNullOrEmpty(tree.ParentColumnId));
                    List<IHierarchy> orderTrees = new List<IHierarchy>();

                    foreach (IHierarchy item in rootTrees)
                    {
                        // Roots use the same plain number for display and for the row ID, such as
                        // 3 for the third root.
                        item.HeaderLevel = num.ToString();
                        item.RowLevel = num.ToString();
                        item.Level = 0;
                        orderTrees.Add(item);
                        Recursive(orderTrees, trees, item, num.ToString(), 0);
                        num++;
                    }

                    base.DataSource = orderTrees;
                }
                else
                {
                    // Any value that is not a collection must be a DataTable.
                    DataTable dt = (DataTable)value;
                    // Clone copies only the schema; rows are added below in tree order.
                    DataTable newdt = dt.Clone();
                    newdt.Columns.Add(HeaderShowLevel, typeof(string));
                    newdt.Columns.Add(RowIdLevel, typeof(string));
                    newdt.Columns.Add(HasChildRow, typeof(bool));
                    newdt.Columns.Add(LevelIndex, typeof(int));
                    // Only rows with a null parent are roots here; an empty-string parent is
                    // treated as a child key, unlike the list branch.
                    DataRow[] rows = dt.Select(ParentIdColumn + " Is Null");

                    foreach (DataRow row in rows)
                    {
                        // ItemArray carries the original column values; the added columns are
                        // filled afterwards.
                        DataRow newrow = newdt.Rows.Add(row.ItemArray);
                        newrow[HeaderShowLevel] = num.ToString();
                        newrow[RowIdLevel] = num.ToString();
                        newrow[LevelIndex] = 0;
                        Recursive(newdt, row, newrow, num.ToString(), 0);
                        num++;
                    }

                    base.DataSource = newdt;
                }
            }
        }

        protected virtual void Recursive(List<IHierarchy> orderItems, IEnumerable<IHierarchy> treeItems, IHierarchy item, string parentLevel, int level)
        {
            // Children keep their order from the source list and are numbered from 1 under their
            // parent.
            IEnumerable<IHierarchy> childtrees = treeItems.Where(tree => tree.ParentColumnId == item.SelfColumnId);
            // HasChild is set here for every visited item, roots included, because the callers do
            // not set it.
            if (childtrees.Count() > 0) item.HasChild = true;
            else item.HasChild = false;
            level++;
            int num = 1;
            foreach (IHierarchy tree in childtrees)
            {
                // The second child of root 1 gets 1.2 as its display number and 1_2 as its row ID,
                // at level 1 below a root at level 0.
                string tempLevel = parentLevel + "." + num.ToString();
                tree.HeaderLevel = tempLevel;
                tree.RowLevel = tempLevel.Replace(".", "_");
                tree.Level = level;
                orderItems.Add(tree);

                // Recursing before the next sibling writes each subtree right after its parent,
                // which gives the depth-first order.
                Recursive(orderItems, treeItems, tree, tempLevel, level);
                num++;
            }
        }

        /// <summary>
        /// 递归获取行记录
        /// </summary>
        /// <param name="sortedTable"></param>
        /// <param name="parentRow"></param>
        protected virtual void Recursive(DataTable sortedTable, DataRow parentRow, DataRow soredRow, string parentLevel, int level)
        {
            DataTable dt = parentRow.Table;
            // Single quotes in the ID are doubled so the value stays one literal in the Select
            // filter: O'Neil becomes 'O''Neil'.
            DataRow[] rows = dt.Select(ParentIdColumn + "='" + parentRow[SelfIdColumn].ToString().Replace("'", "''") + "'");
            if (rows.Length != 0) soredRow[HasChildRow] = true; else soredRow[HasChildRow] = false;
            level++;
            int num = 1;
            foreach (DataRow row in rows)
            {
                string tempLevel = parentLevel + "." + num.ToString();
                DataRow newrow = sortedTable.Rows.Add(row.ItemArray);
                newrow[HeaderShowLevel] = tempLevel;
                newrow[RowIdLevel] = tempLevel.Replace(".", "_");
                newrow[LevelIndex] = level;
                Recursive(sortedTable, row, newrow, tempLevel, level);
                num++;
            }
        }

        /// <summary>
        /// Toggle image; sid carries the row's element ID and TreeId the grid's client ID, which
        /// tell rows and grids apart.
        /// </summary>
        protected static readonly string treeImageFormat = "<img bc='t' sid='{1}' class='TreeGrid_btn' src='{0}' TreeId='{2}'/>";
        public string CreateHeader(Object dataItem)
        {
            bool childbool = false;
            int level = 0;
            string buttonid = string.Empty;
            string showlevel = string.Empty;
            // Placeholders: {0} is the toggle image, {1} the left padding, {2} the element ID and
            // {3} the depth; the number text is appended before formatting.
            string format = "<div id=\"{2}\" level=\"{3}\" cb=''" + " style=\"padding-left:{1}px;\">{0}";

            if (dataItem is IHierarchy)
            {
                IHierarchy tree = dataItem as IHierarchy;
                childbool = tree.HasChild;
                level = tree.Level;
                buttonid = tree.RowLevel;
                showlevel = tree.HeaderLevel;           
            }
            else
            {
                // Any item that is not an IHierarchy is treated as a DataRowView that carries the
                // columns added by the DataSource setter.
                DataRowView drv = dataItem as DataRowView;
                childbool = bool.Parse(drv[HasChildRow].ToString());
                level = int.Parse(drv[LevelIndex].ToString());
                buttonid = drv[RowIdLevel].ToString();
                showlevel = drv[HeaderShowLevel].ToString();             
            }

            string container = IsShowSerialNo ? showlevel : string.Empty;
            format = format + container + "</div>";
            // A grid with ID grid and row ID 1_2 yields grid_1_2, used both for the div and for
            // the image's sid.
            string buttonId = this.ID + "_" + buttonid;
            // Rows start with the collapse icon, that is, expanded.
            string addstr = string.Format(treeImageFormat, ResolveUrl("~/Themes/Images/TreeImages/minus.gif"), buttonId, this.ClientID);
            if (childbool)
            {
                // A parent at level 2 with the default indent gets 40px of padding before its
                // toggle image.
                return string.Format(format, addstr, (level * IndentSize).ToString(), buttonId,level.ToString());
            }
            else
            {
                // Leaves get no toggle image and one extra indent step instead: 60px at level 2
                // with the default indent.
                return string.Format(format,string.Empty , (level * IndentSize + IndentSize).ToString(), buttonId, level.ToString());
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptResource(typeof(TreeGridView), "Belbeto.Portal.UI.Controls.Resources.Script.treegrid.js");
            // Keyed on the Page type and a fixed name, the icon variables are declared once per
            // page even when there are several tree grids.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "TreeGridBtn", string.Format(this.JSVarPlus, this.ResolveUrl("~/Themes/Images/TreeImages/plus.gif")) + string.Format(this.JSVarMinus, this.ResolveUrl("~/Themes/Images/TreeImages/minus.gif")), true);
            // Registered under a fixed key, so the initTreeGrid call is emitted once per page
            // rather than once per grid.
            ScriptManager.RegisterStartupScript(this, GetType(), "initTreeGrid", "initTreeGrid();", true);
        }
    }
}
