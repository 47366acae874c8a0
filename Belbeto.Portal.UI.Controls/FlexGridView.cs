/*
 * Turns a DynamicGridView into a table that the client-side flexigrid script can resize and drag,
 * with an optional grouping mode. Render writes the flexigrid start-up script and a hidden field
 * that holds the column list as XML. RenderChildren draws a drop area whose hidden input posts
 * back a comma-separated list of group column names. On that postback the hidden group button sets
 * GridShowMode to Group and rebinds. The DataSource setter then sorts the table by those columns
 * and marks where each group starts, and OnRowDataBound writes each row's group header into the
 * first cell. Fields, the column model, is carried in view state as XML and copied back into
 * Columns by BuildGridColumns before each paging pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 一个带拖拽分栏功能的GRIDVIEW。
    /// </summary>
    [ToolboxData("<{0}:FlexGridView runat=server></{0}:FlexGridView>")]//控件定义
    [ToolboxBitmap(typeof(LightPowerGridView), "Resources.logo.bmp")]//控件使用初始图片
    public class FlexGridView : DynamicGridView
    {
        /// <summary>
        /// 表头单元格是否可拖动的属性名
        /// </summary>
        protected const string CanDragFlag = "CanDrag";
        /// <summary>
        /// In this format {0} is the grid's client id and {1} is a number or 'auto'. {2} is a
        /// lowercase boolean, and {3} to {5} are optional fragments that each start with a comma or
        /// are empty. Doubled braces come out as literal braces after string.Format.
        /// </summary>
        private const string LoadScriptFormat =
@"<script>$('#{0}').flexigrid({{height:{1},showToggleBtn:{2},dataType:'html'{3}{4}{5}}});</script>";
        /// <summary>
        /// 控件样式字符串
        /// </summary>
        protected const string FlexFlag = "FlexGridView";
        /// <summary>
        /// 分类控件样式字符串
        /// </summary>
        protected const string GroupFlag = "GroupGridView";
        /// <summary>
        /// 分栏列名隐藏控件
        /// </summary>
        protected const string HiGroupFlag = "_HiGroup";
        /// <summary>
        /// 拖动目标DIV
        /// </summary>
        protected const string DragToIdFlag = "_DragToId";
        /// <summary>
        /// 
        /// 列隐藏控件
        /// </summary>
        protected const string HiFieldsXmlFlag = "_HiFieldsXml";

        /// <summary>
        /// 分类列标题栏文字
        /// </summary>
        protected const string GroupHeaderText = "分类";

        /// <summary>
        /// 分类组头显示文本列名
        /// </summary>
        private const string HeaderShowGroup = "FlexGridHeaderShowGroup";
        /// <summary>
        /// 分类组编号列名
        /// </summary>
        private const string GroupId = "FlexGridGroupId";


        /// <summary>
        ///构造函数
        /// </summary>
        public FlexGridView()
        {
            // Starts with an empty array so that OnRowCreated can loop over it even before
            // BuildGridColumns has filled it.
            DisableDragColumnName = new string[] { };
        }
        /// <summary>
        /// 拖动列时触发的JS方法
        /// </summary>
        public string OnDragCol
        {
            // The value is pasted raw into the flexigrid options after "onDragCol:", so it must be
            // a valid JavaScript expression such as a function name.
            set;
            get;
        }
        /// <summary>
        /// 列宽发生变化时触发的JS方法
        /// </summary>
        public string OnChangeSize
        {
            set;
            get;
        }

        /// <summary>
        /// Zero means unset: Render then passes 'auto' as the flexigrid height.
        /// </summary>
        private int flexHeight = 0;
        /// <summary>
        /// 控件高度
        /// </summary>
        public int FlexHeight
        {
            set
            {
                flexHeight = value;
            }
            get
            {
                return flexHeight;
            }
        }
        /// <summary>
        /// Render writes this value lowercased as showToggleBtn. Only the private setter can change
        /// it.
        /// </summary>
        private bool showColumnBtn = false;
        /// <summary>
        /// 是否显示灰色加减按钮
        /// </summary>
        private bool ShowColumnBtn
        {
            set
            {
                showColumnBtn = value;
            }
            get
            {
                return showColumnBtn;
            }
        }
        /// <summary>
        /// 拖动至对象
        /// </summary>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DragToId
        {
            get
            {
                // Every call returns a new one-element array holding ClientID + "_DragToId". That
                // id is both the drop-area div written by RenderChildren and the first target
                // passed to flexigrid.
                return new string[] { ClientID + DragToIdFlag };

            }
        }

        /// <summary>
        /// 拖动至对象触发的JS方法
        /// </summary>
        public string OnDragTo
        {
            set;
            get;
        }

        /// <summary>
        /// 禁用拖拽的列名
        /// </summary>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DisableDragColumnName
        {
            get;
            set;
        }
        /// <summary>
        /// 为拖放容器指定的HIDDEN控件来保存列名的客户端ID
        /// </summary>
        public string HiGroupColumnName
        {
            get
            {
                // This is the id and name of the hidden input in the drop area. Its posted value
                // is what GroupColumns reads back.
                return this.ClientID + HiGroupFlag;
            }
        }

        /// <summary>
        /// 获取分类的列名
        /// </summary>
        public string GroupColumns
        {
            get
            {
                // The value comes straight from the request, so it is null on a first request. On
                // a postback it is the comma-separated DataField names the user dropped, for
                // example "Dept,Year".
                return this.Page.Request[HiGroupColumnName];
            }

        }

        /// <summary>
        /// {0} is the image URL and {1} is the sid, built as the control ID plus the group number.
        /// {2} is the grid's ClientID. CreateGroupHeader fills all three.
        /// </summary>
        protected static readonly string groupImageFormat = @"<img bc='t' sid='{1}' class='GroupGrid_btn' src='{0}' GroupId='{2}'/>";

        /// <summary>
        /// 显示模式
        /// </summary>
        public enum ShowMode
        {
            /// <summary>
            /// 一般模式
            /// </summary>
            General,
            /// <summary>
            /// 分组模式
            /// </summary>
            Group
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            // Rows are only rewritten while grouping is on, the mode is Group and group columns
            // were posted. Only data rows change, and the first cell is replaced, which is the
            // "分类" column that BuildGridColumns puts at index 0.
            if (ShowGroup && GridShowMode == ShowMode.Group && !string.IsNullOrEmpty(GroupColumns))
                if (e.Row.RowType == DataControlRowType.DataRow)
                {

                    System.Data.DataRowView drv = e.Row.DataItem as System.Data.DataRowView;
                    e.Row.Cells[0].Text = CreateGroupHeader(e.Row.DataItem);
                }
            base.OnRowDataBound(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // When grouping is on and the page has a server-side head, this adds the grouping
            // stylesheet to the head.
            if (ShowGroup && this.Page.Header != null)
            {
                System.Web.UI.HtmlControls.HtmlLink cssLink1 = new System.Web.UI.HtmlControls.HtmlLink();
                cssLink1.Attributes.Add("type", "text/css");
                cssLink1.Attributes.Add("rel", "stylesheet");
                cssLink1.Attributes.Add("href", "~/Themes/Styles/objfilter.css");
                this.Page.Header.Controls.Add(cssLink1);
            }


            // ClientScriptManager keys these registrations by type and resource name, so several
            // grids on one page emit each script once.
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.flexigrid.js");
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.groupgrid.js");

            if (this.Page.Header != null)
            {
                // Looks for a head control whose ID is FlexFlag. The first grid adds the flexigrid
                // stylesheet with that ID, and any later grid on the page sees it and skips adding
                // it again.
                bool isAddFlex = false;
                foreach (System.Web.UI.Control cl in this.Page.Header.Controls)
                {
                    if (cl.ID == FlexFlag)
                    {
                        isAddFlex = true;
                    }
                }
                if (!isAddFlex)
                {
                    string csspath = this.Page.ClientScript.GetWebResourceUrl(this.GetType(),
              "Belbeto.Portal.UI.Controls.Resources.Style.flexigrid.pack.css");
                    System.Web.UI.HtmlControls.HtmlLink cssLink = new System.Web.UI.HtmlControls.HtmlLink();
                    cssLink.Attributes.Add("type", "text/css");
                    cssLink.Attributes.Add("rel", "stylesheet");
                    cssLink.Href = csspath;
                    cssLink.ID = FlexFlag;
                    this.Page.Header.Controls.Add(cssLink);
                }

            }
            if (ShowGroup)
            {
                // Uses a fixed key, so the call to initGroupGrid is registered once per page. The
                // true argument makes ScriptManager add the script tags.
                ScriptManager.RegisterStartupScript(this, this.GetType(),
                 "initGroupGrid", "initGroupGrid();", true);
            }
        }

        /// <summary>
        /// 绘制控件
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The table is rendered first so that the start-up script written after it can find
            // the element by id.
            base.Render(writer);
            // No flexigrid script is emitted when there are no records, so an empty grid stays a
            // plain table.
            if (RecordsCount > 0)
            {
                string onDragCol = string.Empty;
                if (!string.IsNullOrEmpty(OnDragCol))
                {
                    // For example, OnDragCol "colMoved" yields ",onDragCol:colMoved".
                    onDragCol = ",onDragCol:" + OnDragCol;
                }
                string onChangeSize = string.Empty;
                if (!string.IsNullOrEmpty(OnChangeSize))
                {
                    onChangeSize = ",onChangeSize:" + OnChangeSize;
                }
                string dragOption = string.Empty;
                // DragToId always has one element, so in practice dragtoId is added exactly when
                // OnDragTo is set. For ClientID "g1" and OnDragTo "dropped" the option text is
                // ",dragtoId:['g1_DragToId'],onDragto:dropped".
                if (DragToId != null && DragToId.Length > 0)
                {
                    if (!string.IsNullOrEmpty(OnDragTo))
                    {
                        dragOption += ",dragtoId:[";
                        string dragids = string.Empty;

                        for (int i = 0; i < DragToId.Length; i++)
                        {
                            dragids += "'" + DragToId[i] + "',";

                        }
                        // Drops the comma left after the last quoted id.
                        dragids = dragids.TrimEnd(new char[] { ',' });
                        dragOption += dragids + "]";

                        dragOption += ",onDragto:" + OnDragTo;
                    }
                }
                // For example, ClientID "g1", FlexHeight 0 and no handlers give
                // "<script>$('#g1').flexigrid({height:'auto',showToggleBtn:false,dataType:'html'});</script>".
                string loadScript = string.Format(LoadScriptFormat, this.ClientID,
                    FlexHeight == 0 ? "'auto'" : FlexHeight.ToString(), ShowColumnBtn.ToString().ToLower(), onDragCol, onChangeSize, dragOption);
                // With a ScriptManager on the page the script is registered as a start-up script
                // keyed by ClientID. False is passed because loadScript already carries its own
                // script tags. Without a ScriptManager it is written inline right after the table.
                if (ScriptManager.GetCurrent(this.Page) != null)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), this.ClientID,
                        loadScript, false);
                }
                else
                {
                    writer.Write(loadScript);
                }
            }
            if (Fields != null)
            {

                // The column XML goes into a hidden field named ClientID + "_HiFieldsXml", which
                // ColsFieldsXml reads back from the request.
                ScriptManager.RegisterHiddenField(this.Page, ColsFieldsClientName, this.GetFieldsXml());
            }

            // Publishes the three id suffixes as global JavaScript variables under one fixed key,
            // so they are emitted once per page however many grids it holds.
            ScriptManager.RegisterStartupScript(
                this.Page,
                this.GetType(),
                "flexgridPostFixFlag", string.Format("<script> $hiFieldsXmlFlag='{0}';$groupFilterFlag='{1}';$hiGroupFlag='{2}'</script>", HiFieldsXmlFlag, DragToIdFlag, HiGroupFlag), false);
        }
        /// <summary>
        /// 绘制分类设置区域及子控件
        /// </summary>
        /// <param name="writer"></param>
        protected override void RenderChildren(HtmlTextWriter writer)
        {

            //render group set
            if (ShowGroup && !ExportingExcel && !ExportingWord)
            {
                // Builds one block for each posted group column that matches a Field's DataField.
                // Names with no matching Field are skipped. The label width is estimated as
                // (characters + 1) * 10 px, so a two-character header gets 30px.
                string groupColumns = string.Empty;
                if (!string.IsNullOrEmpty(GroupColumns) && Fields != null)
                {
                    string[] cols = GroupColumns.Split(new char[] { ',' });
                    for (int i = 0; i < cols.Length; i++)
                    {

                        string code = cols[i];
                        List<LightBoundField> fs = Fields.Where(s => s.DataField == code).ToList();
                        if (fs.Count > 0)
                        {
                            string name = fs[0].HeaderText;
                            groupColumns += "<span class='group-block'>" +
                                "<span style='text-align:left;width:" + (name.Length + 1) * 10 + "px'>" +
                                name + "</span>" +

                                "<span>" +
                                "<input type='hidden'  name='" + System.Web.HttpUtility.HtmlAttributeEncode(code) + "' value='" + System.Web.HttpUtility.HtmlAttributeEncode(code) + "' />" +
                                "</span>" +
                                "<span class='ui-icon ui-icon-close' onclick=\"removeGroup('" + System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(code)) + "','" + DragToId[0] + "','" + HiGroupColumnName + "')\">" +

                                "</span>" +
                                    "</span>";
                        }
                    }
                }
                // {0} is the drop div and {1} the hidden input that holds the comma list. {2} is a
                // postback reference to btnGroup, so clicking the link raises its Click on the
                // server. {4} writes the current list back into the input, so the selection
                // survives each round trip.
                writer.Write(
                    string.Format(@"<div><table>
                                <tr>
                                    <td>
                                        分类：
                                    </td>
                                    <td>
                                        <div id='{0}' name='{0}' title='分类类别' class='div-container'>
                                         {3}
                                        </div>
                                    </td>
                                    <td>
                                        <input name='{1}' type='hidden' id='{1}' value='{4}' />
                                        <a  href=""javascript:{2}"" class='btn-link'><span>按分类显示</span></a>
                                    </td>
                                </tr>
                            </table></div>
                ", DragToId[0], HiGroupColumnName, Page.ClientScript.GetPostBackEventReference(btnGroup, ""), groupColumns, System.Web.HttpUtility.HtmlAttributeEncode(GroupColumns)));
            }

            base.RenderChildren(writer);


        }

        /// <summary>
        /// Unpacks the same three-slot array SaveViewState builds: base state, the names of columns
        /// that cannot be dragged, and the Fields XML. The slot order must stay the same in both
        /// methods. Once Fields is restored here, BuildGridColumns finds it non-null and does not
        /// rebuild it from Columns.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] os = (object[])savedState;
                base.LoadViewState(os[0]);
                DisableDragColumnName = (string[])os[1];
                if (os[2] != null)
                {
                    this.Fields = GetFields((string)os[2]);
                }
            }
        }
        protected override object SaveViewState()
        {
            object[] os = new object[3];
            os[0] = base.SaveViewState();
            os[1] = DisableDragColumnName;
            // A null Fields is saved as null, and LoadViewState then leaves Fields unset.
            os[2] = Fields == null ? null : GetFieldsXml();
            return os;
        }
        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            base.OnRowCreated(e);
            // Every header cell gets a CanDrag attribute of "true" or "false". Matching against
            // DisableDragColumnName compares HeaderText case-insensitively, so "Name" also
            // disables "name".
            if (e.Row.RowType == DataControlRowType.Header)
            {
                foreach (DataControlFieldHeaderCell hc in e.Row.Cells)
                {
                    bool enabelDrop = true;
                    foreach (string ss in DisableDragColumnName)
                    {
                        if (string.Compare(hc.ContainingField.HeaderText, ss, true) == 0)
                        {
                            enabelDrop = false;
                            break;
                        }
                    }

                    if (!enabelDrop)
                    {
                        hc.Attributes.Add(CanDragFlag, false.ToString().ToLower());

                    }
                    else
                    {
                        hc.Attributes.Add(CanDragFlag, true.ToString().ToLower());
                    }

                }
            }

        }

        /// <summary>
        /// 隐藏事件触发按钮
        /// </summary>
        private LinkButton btnGroupNull;
        /// <summary>
        /// Created on first use, with an ID built from ClientID. The same instance serves both the
        /// postback reference in RenderChildren and the control added to the pager.
        /// </summary>
        private LinkButton btnGroup
        {
            get
            {
                if (btnGroupNull == null)
                {
                    btnGroupNull = new LinkButton();
                    btnGroupNull.ID = ClientID + "_btnGroup";
                }
                return btnGroupNull;
            }
        }

        private void btnGroup_Click(object sender, EventArgs e)
        {
            // The mode only switches when group columns were posted. A rebind through
            // ReflectBindGridView happens only when BindGridViewMethod is set, and it sends the
            // data back through the DataSource setter, which now groups it.
            if (!string.IsNullOrEmpty(GroupColumns))
            {
                GridShowMode = FlexGridView.ShowMode.Group;
                if (!string.IsNullOrEmpty(BindGridViewMethod))
                {
                    ReflectBindGridView();
                }
            }
        }

        protected override void CreatePagerRow(TableCell pagerCell)
        {

            if (ShowGroup)
            {

                // The button is added to the pager cell but hidden. It has to be in the control
                // tree on postback for its Click to be raised, and the handler is attached each
                // time the pager row is created.
                btnGroup.Style.Add(HtmlTextWriterStyle.Display, "none");
                btnGroup.Click += new EventHandler(btnGroup_Click);
                pagerCell.Controls.Add(btnGroup);
            }
            base.CreatePagerRow(pagerCell);
        }

        #region dynminc th

        /// <summary>
        /// HIDDEN控件ID
        /// </summary>
        public string ColsFieldsClientName
        {
            get
            {
                return this.ClientID + HiFieldsXmlFlag;
            }
        }

        /// <summary>
        /// 客户端状态值
        /// </summary>
        public string ColsFieldsXml
        {
            get
            {
                // The value comes from the posted hidden field registered in Render, so it is null
                // on a first request.
                return this.Page.Request[ColsFieldsClientName];
            }
        }
        /// <summary>
        ///列集合
        /// </summary>
        public List<LightBoundField> Fields
        {
            get;
            set;
        }

        /// <summary>
        /// 建立gridview列
        /// </summary>
        public void BuildGridColumns()
        {
            // On the first call Fields is built from Columns. LightBoundFields are added as they
            // are, while button fields and any other field become non-dynamic LightBoundFields
            // that carry only the header, visibility and, for buttons, the alignment.
            if (Fields == null)
            {
                Fields = new List<LightBoundField>();

                foreach (DataControlField dcf in this.Columns)
                {
                    if (dcf is LightBoundField)
                    {
                        LightBoundField lc = dcf as LightBoundField;
                        Fields.Add(lc);
                    }
                    else if (dcf is LightButtonField)
                    {
                        LightButtonField lbf = dcf as LightButtonField;
                        var lc = new LightBoundField();
                        lc.HeaderText = lbf.HeaderText;
                        lc.IsDynamicField = false;
                        lc.Visible = lbf.Visible;
                        lc.ItemStyle.HorizontalAlign = lbf.ItemStyle.HorizontalAlign;
                        Fields.Add(lc);

                    }
                    else
                    {
                        LightBoundField lc = new LightBoundField();
                        lc.IsDynamicField = false;
                        lc.HeaderText = dcf.HeaderText;
                        lc.Visible = dcf.Visible;
                        Fields.Add(lc);
                    }

                }
            }
            if (ShowGroup)
            {
                // The group column is inserted only when the list is empty or its first field has
                // a DataField. Because the group column itself has no DataField, a Fields list
                // restored from view state does not get a second one.
                if (Fields.Count == 0 || !string.IsNullOrEmpty(Fields[0].DataField))
                {
                    LightBoundField lc = new LightBoundField();
                    lc.HeaderText = GroupHeaderText;
                    lc.IsDrag = false;
                    Fields.Insert(0, lc);
                }
            }
            if (Fields != null)
            {
                List<string> disableDragNames = new List<string>(Fields.Count);
                // Dynamic columns are collected first and removed afterwards, because removing
                // them while enumerating Columns would break the loop.
                DataControlFieldCollection dynmicColumns = new DataControlFieldCollection();
                foreach (DataControlField dcf in this.Columns)
                {
                    ILightField ild = dcf as ILightField;
                    if (ild is LightBoundField)
                    {
                        if (ild.IsDynamicField)
                        {
                            dynmicColumns.Add(dcf);
                        }
                    }
                }
                foreach (DataControlField dcf in dynmicColumns)
                {
                    this.Columns.Remove(dcf);
                }
               
                // Each dynamic field is inserted at its own index in Fields, so the dynamic
                // columns follow the order of Fields while non-dynamic columns stay where they are
                // in Columns. Every non-dynamic field, and every dynamic field with IsDrag false
                // such as the group column, ends up in DisableDragColumnName.
                for (int i = 0; i < Fields.Count; i++)
                {
                    if (Fields[i].IsDynamicField)
                    {
                        LightBoundField lc = Fields[i];
                        this.Columns.Insert(i, lc);

                        if (!Fields[i].IsDrag)
                        {
                            disableDragNames.Add(Fields[i].HeaderText);
                        }
                    }
                    else
                    {
                        disableDragNames.Add(Fields[i].HeaderText);
                    }


                }
                DisableDragColumnName = disableDragNames.ToArray();
            }
        }
        public override void PagingData()
        {
            // Rebuilding first makes the column set match Fields before the base class pages and
            // binds the data.
            BuildGridColumns();
            base.PagingData();
        }

        /// <summary>
        /// 获取列集合XML字符串
        /// </summary>
        /// <returns></returns>
        public string GetFieldsXml()
        {
            // DataContractSerializer writes the list to the stream as UTF-8 bytes, which are then
            // decoded into the string that is kept in view state and in the hidden field.
            System.Runtime.Serialization.DataContractSerializer ser = new System.Runtime.Serialization.DataContractSerializer(typeof(List<LightBoundField>));
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                ser.WriteObject(ms, Fields);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
        /// <summary>
        /// 返回list
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static List<LightBoundField> GetFields(string xml)
        {
            // This reverses GetFieldsXml. The reader rejects DTDs and has no resolver, so the XML
            // cannot pull in external resources. The as-cast returns null if the root is not a
            // list of LightBoundField.
            System.Runtime.Serialization.DataContractSerializer ser = new System.Runtime.Serialization.DataContractSerializer(typeof(List<LightBoundField>));
            using (System.IO.StringReader sr = new System.IO.StringReader(xml))
            {
                using (System.Xml.XmlTextReader xr = new System.Xml.XmlTextReader(sr))
                {
                    xr.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                    xr.XmlResolver = null;
                    object cs = ser.ReadObject(xr);
                    return cs as List<LightBoundField>;
                }
            }
        }
        #endregion
        /// <summary>
        /// 是否进行分类显示
        /// </summary>
        public bool ShowGroup
        {
            get
            {
                // When nothing has been stored yet the value is false.
                if (ViewState["ShowGroup"] != null) return Convert.ToBoolean(ViewState["ShowGroup"]);
                return false;
            }
            set
            {
                ViewState["ShowGroup"] = value;
            }
        }
        /// <summary>
        /// gridview显示的类别，分组或是一般模式
        /// </summary>
        public ShowMode GridShowMode
        {
            get
            {
                // Convert.ToString turns a stored enum into its name. Anything else, including an
                // unset entry (which gives an empty string), reads as General.
                string mode = Convert.ToString(ViewState["GridShowMode"]);
                if (mode == ShowMode.Group.ToString())
                {
                    return ShowMode.Group;
                }
                else { return ShowMode.General; }
            }
            set
            {
                ViewState["GridShowMode"] = value;
            }
        }

        /// <summary>
        /// 复位分栏显示
        /// </summary>
        public void ResetGroup()
        {
            // Besides setting General mode, registers a script that empties the drop area and the
            // hidden input, so the next postback carries no group columns. The key is per
            // ClientID, so several grids can reset on one request.
            this.GridShowMode = ShowMode.General;
            ScriptManager.RegisterStartupScript(
                this,
                this.GetType(),
                this.ClientID + "_resetGroup", string.Format("<script> $('#{0}').html('');$('#{1}').val('');</script>", DragToId[0], HiGroupColumnName), false);
        }



        /// <summary>
        /// 对DataSource属性进行重写，如果是分类显示则建立分类数据系列表
        /// </summary>
        public override object DataSource
        {
            get
            {

                return base.DataSource;
            }
            set
            {
                // Every assigned value passes through GetGroupTable, so grouping applies to any
                // data bound while GridShowMode is Group and group columns are posted.
                base.DataSource = GetGroupTable(value);
            }
        }

        /// <summary>
        /// 建立分类数据系列表
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public object GetGroupTable(object value)
        {
            object newval;

            if (GridShowMode == ShowMode.Group && !string.IsNullOrEmpty(GroupColumns))
            {
                // In group mode the value must be a DataTable, or this cast throws. The table is
                // copied so the caller's table keeps its row order. The comma list works directly
                // as a DataView sort expression, and ToTable returns the rows in that sorted
                // order.
                System.Data.DataTable vl = (System.Data.DataTable)value;
                string[] cols = GroupColumns.Split(new char[] { ',' });


                using (System.Data.DataView dvv = vl.Copy().DefaultView)
                {
                    dvv.Sort = GroupColumns;

                    System.Data.DataTable dt = dvv.ToTable();
                    if (!dt.Columns.Contains(HeaderShowGroup)) dt.Columns.Add(HeaderShowGroup, typeof(string));
                    if (!dt.Columns.Contains(GroupId)) dt.Columns.Add(GroupId, typeof(string));
                    // Because the rows are sorted, rows with the same key are next to each other.
                    // The key joins each group value followed by ":", for example "HR:2020:".
                    // lastRow is the first row of the current group, and it receives the key plus
                    // the group's row count when the group ends.
                    int groupid = 1;
                    int rowindex = 1;
                    System.Data.DataRow lastRow = null;
                    string tl24 = string.Empty;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        dt.Rows[i][HeaderShowGroup] = System.DBNull.Value;
                        dt.Rows[i][GroupId] = System.DBNull.Value;
                        string tl = string.Empty;
                        foreach (string col in cols)
                        {
                            tl += dt.Rows[i][col] + ":";
                        }
                        if (i == 0)
                        {
                            //建立新的一组
                            tl24 = tl;
                            lastRow = dt.Rows[i];

                        }
                        else
                        {
                            // For example, the keys A, A, B give row 0 the header "A:2", give row
                            // 2 the header "B:1" (at the last-row check), and leave row 1 as
                            // DBNull. GroupId numbers the groups 1, 2, ….
                            if (tl24 == tl)
                            {
                                rowindex++;
                            }
                            else
                            {


                                //建立新的一组
                                lastRow[HeaderShowGroup] = tl24 + rowindex.ToString();
                                tl24 = tl;
                                lastRow = dt.Rows[i];
                                rowindex = 1;
                                groupid++;
                            }
                            // The last row closes the open group. This check sits in the else
                            // branch, so a table with a single row is handled after the loop
                            // instead.
                            if (i == dt.Rows.Count - 1)
                                lastRow[HeaderShowGroup] = tl24 + rowindex.ToString();
                        }
                        dt.Rows[i][GroupId] = groupid.ToString();

                    }
                    // An empty table never enters the loop and lastRow stays null, but this branch
                    // only runs when there is exactly one row, so the null is never used.
                    if (dt.Rows.Count == 1)
                        lastRow[HeaderShowGroup] = tl24 + rowindex.ToString();
                    newval = dt;

                }
            }
            else
            {
                newval = value;
            }
            return newval;

        }

        /// <summary>
        /// In General mode this returns an empty string. The first row of a group gets a span with
        /// an empty pid, the minus image with sid "ID_groupId", and the encoded header text, for
        /// example "HR:2". The other rows get a span whose pid is that same "ID_groupId" and whose
        /// text is empty, because a DBNull header turns into an empty string. ctrId uses ID rather
        /// than ClientID.
        /// </summary>
        public string CreateGroupHeader(object dataItem)
        {
            if (GridShowMode == ShowMode.Group)
            {
                System.Data.DataRowView dr = dataItem as System.Data.DataRowView;
                string groupID = dr[GroupId].ToString();
                string htmlFormat = "<span pid=\"{1}\">{0}{2}</span>";
                string headerText = System.Web.HttpUtility.HtmlEncode(dr[HeaderShowGroup].ToString());
                string ctrId = this.ID + "_" + groupID;

                string images = string.Format(groupImageFormat, ResolveUrl("~/Themes/Images/TreeImages/minus.gif"), ctrId,
                    ClientID);
                if (!(dr[HeaderShowGroup] == DBNull.Value))
                {
                    return string.Format(htmlFormat, images, string.Empty, headerText);
                }
                else
                {
                    return string.Format(htmlFormat, string.Empty, ctrId, headerText);
                }
            }
            else
                return string.Empty;
        }
       


    }
}
