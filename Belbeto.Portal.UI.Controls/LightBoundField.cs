/*
 * Grid column that renders a bound value, optionally wrapped in a div that adds a tooltip, a
 * client click handler built from row fields, or dictionary-link attributes. It can also
 * round-trip its settings through XML. During data binding, OnDataBindField stores the current
 * row's data item in the component field before calling the base method. FormatDataValue then
 * produces the cell text and reads parameter fields from that same row. InitializeCell tags data
 * cells with a DataType attribute. WriteXml and ReadXml share one element order, and equality is a
 * case-insensitive match on DispCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Web;
using System.Xml;
using Belbeto.Framework;
using System.Xml.Schema;
using System.ComponentModel;
using System.Web.UI;
using System.Data;

namespace Belbeto.Portal.UI.Controls
{   
    /// <summary>
    /// 轻量绑定域
    /// </summary>
    public class LightBoundField : BoundField, ILightField, IXmlSerializable, IEquatable<LightBoundField>, IDisplayStatus
    {
        /// <summary>
        /// CSS class added to the wrapping div whenever it carries a click handler or a dictionary
        /// link.
        /// </summary>
        private const string CSS_LINK_DIV = "list-linkdiv";
        /// <summary>
        /// Extra class added only for dictionary links, together with CSS_LINK_DIV.
        /// </summary>
        private const string CSS_DICT_LINK = "list-dict-link";

        /// <summary>
        /// Backing value for ShowToolTip. FormatDataValue sets it to true when MaxLength is
        /// positive, and it then stays true for every later row this instance formats.
        /// </summary>
        private bool showToolTip = false;
        /// <summary>
        /// Backing value for DialogMode, defaulting to NewWindow. FormatDataValue only tells
        /// ModalDialog apart from every other mode.
        /// </summary>
        private DialogMode dialogMode = DialogMode.NewWindow;
        //EditItemClick专用，存储临时对象，减少代码逻辑的不统一性
        object component = null;

        public LightBoundField()
        {
            // Columns start draggable and 100 pixels wide. Width writes through to
            // HeaderStyle.Width, so this sets the header width.
            IsDrag = true;
            Width = 100;
        }
        #region LightField

        /// <summary>
        /// 是否动态列,用于选择列表中表示是否为列表设计器选择的列进行标识，默认为True,小量字段不需要用户选择,写代码时赋false或不赋值,
        /// 这里赋值主要用于列表设计器XML反序列化读取默认选择列表标识用
        /// </summary>
        public bool IsDynamicField
        {
            get
            {
                // Returns true until a value is stored, so only an explicit false clears the flag.
                // ReadXml always stores a value.
                if (this.ViewState["isDyField"] != null)
                    return Convert.ToBoolean(this.ViewState["isDyField"]);
                return true;
            }
            set
            {
                this.ViewState["isDyField"] = value;
            }
        }
        /// <summary>
        /// Plain auto-property, not kept in ViewState. ReadXml sets it only when the optional
        /// IsFromDataSet element is present.
        /// </summary>
        public bool IsFromDataSet { get; set; }

        /// <summary>
        /// 数据展示码
        /// </summary>
        public string DispCode
        {
            get
            {
                // Null until set. Equals compares fields by this value.
                return this.ViewState["DispCode"] as string;
            }
            set
            {
                this.ViewState["DispCode"] = value;
            }
        }

        /// <summary>
        /// 列类型
        /// </summary>
        public string Type { get; set; }

        public bool IsDrag { get; set; }


        public int AggregateType { get; set; }

        /// <summary>
        /// 是否显示提示信息(使用title)，在指定MaxLength属性值(大于0)后会启用工具提示
        /// </summary>
        public bool ShowToolTip
        {
            get { return showToolTip; }
            set { showToolTip = value; }
        }

        /// <summary>
        /// 对话框弹出方式，如DIV或Modal或Open等, 只对链接明细页地址有效
        /// </summary>
        public DialogMode DialogMode
        {
            get { return dialogMode; }
            set { dialogMode = value; }
        }

        /// <summary>
        /// 字典代码
        /// </summary>
        public string DictCode
        {
            get;
            set;
        }

        public string EditItemClick
        {
            // Convert.ToString turns an unset entry into an empty string. A non-empty value makes
            // OnDataBindField capture the row item and makes FormatDataValue emit an onclick that
            // calls the named function.
            get { return Convert.ToString(this.ViewState["EditClick"]); }
            set { this.ViewState["EditClick"] = value; }
        }

        #endregion LightField

        public Unit Width
        {
            // Width is only a view of HeaderStyle.Width, so the header cell carries the column
            // width and both names change together.
            get { return this.HeaderStyle.Width; }
            set { this.HeaderStyle.Width = value; }
        }

        /// <summary>
        /// 字符最大长度，默认为0
        /// </summary>
        public int MaxLength
        {
            set { this.ViewState["MaxLength"] = value; }
            // Convert.ToInt32 of an unset (null) entry gives 0, which leaves the tooltip path to
            // ShowToolTip alone.
            get { return Convert.ToInt32(this.ViewState["MaxLength"]); }
        }

        /// <summary>
        /// 指定数据绑定参数表对应字段名称,如DataParamFields='ID,PROJ_ID,TASK_ID'
        /// </summary>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DataParamFields
        {
            set
            {
                this.ViewState["ParamFields"] = value;
            }
            get
            {
                // Null when unset; FormatDataValue then calls the EditItemClick function with no
                // arguments.
                return this.ViewState["ParamFields"] as string[];
            }
        }

        /// <summary>
        /// 数据导出生成单元格周期数据类型
        /// </summary>
        [Description("用于数据导出时excel单元格类型判断:Boolean=0,Number=1,Error=2,SharedString=3,String=4,InlineString=5,Date=6")]
        public string DataType
        {
            get
            {
                // Returns null rather than an empty string when unset, so InitializeCell adds no
                // DataType attribute.
                return ViewState["DataType"] == null ? null : Convert.ToString(ViewState["DataType"]);
            }
            set
            {
                this.ViewState["DataType"] = value;
            }
        }

        protected override void OnDataBindField(object sender, EventArgs e)
        {
            // The row's data item is only needed to read DataParamFields for the click handler, so
            // it is captured only when EditItemClick is set.
            if (!string.IsNullOrEmpty(EditItemClick))
            {
                DataControlFieldCell cell = sender as DataControlFieldCell;
                Control gridRow = ((Control)sender).NamingContainer;
                // Stored in the shared component field and overwritten for each row. The base call
                // below formats this row's value while the field still holds this row's item.
                component = DataBinder.GetDataItem(gridRow);
            }
            base.OnDataBindField(sender, e);
        }

        public override void InitializeCell(DataControlFieldCell cell, System.Web.UI.WebControls.DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            // Only data cells get the attribute; header and footer cells stay as the base builds
            // them.
            if (cellType == DataControlCellType.DataCell)
            {
                //列表导出
                if (!string.IsNullOrEmpty(DataType))
                {
                    cell.Attributes.Add("DataType", DataType);
                }
            }
        }

        /// <summary>
        /// 格式化数据绑定值
        /// </summary>
        /// <param name="dataValue"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        protected override string FormatDataValue(object dataValue, bool encode)
        {
            // text is the value that goes inside the div. toolTip formats the value again without
            // encoding and then HTML-encodes it for the title attribute.
            string text = base.FormatDataValue(dataValue, encode);
            List<string> divAttrs = new List<string>();
            List<string> cssClasses = new List<string>();
            string toolTip = HttpUtility.HtmlEncode(base.FormatDataValue(dataValue, false));
            #region 设置值过长后产生省略效果
            // A positive MaxLength only switches on the tooltip path. No characters are cut here;
            // the value is wrapped with the autoskip class, a title and a fixed width.
            if (MaxLength > 0)
            {
                ShowToolTip = true;
            }
            #region 提示信息
            if (ShowToolTip)
            {

                cssClasses.Add("autoskip");
                divAttrs.Add(string.Format("title='{0}'", toolTip));
                // The style width comes from the header width, e.g. style='width:100px' with the
                // constructor's default.
                Unit width = HeaderStyle.Width.Value == 0 ? Width : HeaderStyle.Width;
                divAttrs.Add(string.Format("style='width:{0}'", width.ToString()));
            }
            #endregion
            #endregion
            #region 链接对话框
            // EditItemClick takes precedence: when it is set, DictCode is ignored because the
            // dictionary branch below is an else.
            if (!string.IsNullOrEmpty(EditItemClick))
            {
                List<object> dataValues = new List<object>();
                if (DataParamFields != null)
                {
                    foreach (string dc in DataParamFields)
                    {
                        // Finds each parameter field by name, ignoring case, on the row item that
                        // OnDataBindField captured.
                        PropertyDescriptor pi = TypeDescriptor.GetProperties(component).Find(dc, true);
                        dataValues.Add(pi.GetValue(component));
                    }
                }
                string dataValuesStr = string.Empty;
                foreach (object dc in dataValues)
                {
                    // Each value is JavaScript-string encoded for its quoted argument, then
                    // HTML-attribute encoded because it sits inside the double-quoted onclick
                    // attribute.
                    dataValuesStr += "'" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(dc))) + "',";
                }
                cssClasses.Add(CSS_LINK_DIV);
                dataValuesStr = dataValuesStr.TrimEnd(',');
                // Example: EditItemClick openItem with DataParamFields ID and NAME valued 5 and x
                // gives openItem('5','x'); with no parameter fields it gives openItem();.
                string callback = string.Format("{0}({1});", EditItemClick, dataValuesStr);
                divAttrs.Add(string.Format("onclick=\"{0}\"", callback));
            }
            #endregion
            #region 链接字典对话框
            else if (!string.IsNullOrEmpty(DictCode))
            {
                cssClasses.Add(CSS_LINK_DIV);
                cssClasses.Add(CSS_DICT_LINK);
                divAttrs.Add(string.Format("dictcode='{0}'", DictCode));
                // modaldialog is written as True or False, depending on whether DialogMode is
                // ModalDialog.
                divAttrs.Add(
                    string.Format("modaldialog='{0}'",
                    DialogMode == DialogMode.ModalDialog).ToString());
            }
            #endregion
            #region 生成html代码
            // With no CSS class, the formatted text is returned unwrapped, exactly like a plain
            // BoundField. Attributes keep their insertion order with class last. Example: tooltip
            // only, header width 100px and value abc give <div title='abc' style='width:100px'
            // class='autoskip'>abc</div>.
            if (cssClasses.Count > 0)
            {
                divAttrs.Add(string.Format("class='{0}'", string.Join(" ", cssClasses.ToArray())));
                return string.Format("<div {1}>{0}</div>", text, string.Join(" ", divAttrs.ToArray()));
            }
            else
                return text;
            #endregion
        }
        #region IXmlSerializable

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // No schema is supplied; ReadXml and WriteXml define the format directly.
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Expects to be positioned on a LightBoundField element. WriteXml writes only the
            // child elements, so the enclosing element comes from whatever drives the
            // serialization.
            reader.ReadStartElement("LightBoundField");
            // IsFromDataSet is optional: it is read only if it is the next element, so input
            // without it still reads.
            if (reader.Name == "IsFromDataSet")
            {
                // Booleans match True ignoring case; any other text, including empty, reads as
                // false.
                IsFromDataSet = string.Compare(
               reader.ReadElementString("IsFromDataSet"), bool.TrueString, true) == 0 ? true : false;
            }
            DispCode = reader.ReadElementString("DispCode");
            DataField = reader.ReadElementString("DataField");
            HeaderText = reader.ReadElementString("HeaderText");
            Type = reader.ReadElementString("Type");
            IsDrag = string.Compare(
               reader.ReadElementString("IsDrag"), bool.TrueString, true) == 0 ? true : false;
            // An empty Width leaves the constructor's 100 pixel default in place.
            string width = reader.ReadElementString("Width");
            if (!string.IsNullOrEmpty(width))
                Width = new Unit(width);
            IsDynamicField = string.Compare(
               reader.ReadElementString("IsDynamicField"), bool.TrueString, true) == 0 ? true : false;
            Visible = string.Compare(
               reader.ReadElementString("Visible"), bool.TrueString, true) == 0 ? true : false;
            string align = reader.ReadElementString("Align");
            // An Align value that does not parse is ignored, leaving the item alignment unchanged.
            try
            {
                ItemStyle.HorizontalAlign = (HorizontalAlign)Enum.Parse(typeof(HorizontalAlign), align, true);
            }
            catch { }
            this.DataFormatString = reader.ReadElementString("DataFormatString");
            this.SortExpression = reader.ReadElementString("SortExpression");
            // AggregateType and MaxLength are optional trailing elements, each read only when it
            // is next. AggregateType is parsed as Int16, so its value must fit that range.
            if (reader.Name == "AggregateType")
            {
                this.AggregateType = Convert.ToInt16(reader.ReadElementString("AggregateType"));
            }
            if (reader.Name == "MaxLength")
            {
                this.MaxLength = Convert.ToInt32(reader.ReadElementString("MaxLength"));
            }
            // Consumes the closing LightBoundField tag, which must follow the last element read.
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Writes every element, including the optional ones, in the order ReadXml reads them.
            // ReadXml reads its required elements by position, so the two orders must stay in
            // step.
            writer.WriteElementString("IsFromDataSet", Convert.ToString(IsFromDataSet));
            writer.WriteElementString("DispCode", DispCode);
            writer.WriteElementString("DataField", DataField);
            writer.WriteElementString("HeaderText", HeaderText);
            writer.WriteElementString("Type", Type);
            writer.WriteElementString("IsDrag", Convert.ToString(IsDrag));
            // Unit's string form, e.g. 100px, is what ReadXml parses back with new Unit.
            writer.WriteElementString("Width", Convert.ToString(Width));
            writer.WriteElementString("IsDynamicField", Convert.ToString(IsDynamicField));
            writer.WriteElementString("Visible", Convert.ToString(Visible));
            writer.WriteElementString("Align", ItemStyle.HorizontalAlign.ToString());
            writer.WriteElementString("DataFormatString", DataFormatString);
            writer.WriteElementString("SortExpression", SortExpression);
            writer.WriteElementString("AggregateType", Convert.ToString(AggregateType));
            writer.WriteElementString("MaxLength", Convert.ToString(MaxLength));
        }

        #endregion IXmlSerializable

        #region IEquatable<LightBoundField> 成员

        public bool Equals(LightBoundField other)
        {
            // Case-insensitive comparison of DispCode only; string.Compare treats two null
            // DispCodes as equal.
            return string.Compare(DispCode, other.DispCode, true) == 0 ? true : false;
        }

        #endregion

        #region IDisplayStatus 成员

        /// <summary>
        /// 显示状态
        /// </summary>
        public string DisplayStatus
        {
            get
            {
                return this.ViewState["DisplayStatus"] as string;
            }
            set
            {
                this.ViewState["DisplayStatus"] = value;
            }
        }

        #endregion
    }

}
