/*
 * Builds an editable two-column table from the public properties of SourceObject and writes edited
 * values back onto that object. CreateGrid reads the property descriptors and groups browsable
 * properties under category header rows. BuildProperty chooses a label, check box, drop-down list,
 * object selector or text box for each property from its type converter and attributes. Each value
 * control carries the property name in a PropertyInfo attribute, and GetViewObject uses it to find
 * the property and convert the control's text back to the property's type. The grid is rebuilt on
 * DataBind and again after view state loads, so the input controls exist again before
 * GetViewObject reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Belbeto.Framework;
using System.Reflection;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:PropertyGrid runat=server></{0}:PropertyGrid>")]
    public class PropertyGrid : Table
    {
        /// <summary>
        /// Line separator for multi-value text areas: a List&lt;string&gt; of a and b shows as two
        /// lines.
        /// </summary>
        private const string TXT_SPLIT_MARK = "\r\n";
        /// <summary>
        /// Separator for multi-value object selector values: the same list becomes a,b.
        /// </summary>
        private const string SEL_SPLIT_MARK = ",";

        /// <summary>
        /// 控件分类样式
        /// </summary>
        public string CellNameClass { get; set; }

        /// <summary>
        /// 控件赋值样式
        /// </summary>
        public string CellValueClass { get; set; }

        /// <summary>
        /// CSS class for the full-width category header rows.
        /// </summary>
        public string CategoryClass { get; set; }

        public string DefaultCategory
        {
            get
            {
                // Header for browsable properties that lack a non-default Category; it appears
                // only when at least one named category exists.
                if (ViewState["DefaultCategory"] == null) return "其他";
                return Convert.ToString(ViewState["DefaultCategory"]);
            }
            set
            {
                ViewState["DefaultCategory"] = value;
            }
        }

        /// <summary>
        /// 显示控件对象
        /// </summary>
        public object SourceObject
        {
            get
            {
                // Keyed by ClientID and kept in view state, so the object must be a type that view
                // state can serialize, and it is found again only under the same client ID.
                return ViewState[this.ClientID];
            }
            set
            {
                ViewState[this.ClientID] = value;
            }
        }

        public override void DataBind()
        {
            // Rows are rebuilt from the current property values before the base binding runs.
            CreateGrid();
            base.DataBind();
        }

        protected override void LoadViewState(object savedState)
        {
            // Base state loads first so SourceObject is available; rebuilding here recreates the
            // same rows in the same order so posted values can load into the recreated inputs.
            base.LoadViewState(savedState);
            CreateGrid();
        }

        /// <summary>
        /// 生成表格
        /// </summary>
        private void CreateGrid()
        {
            // Clearing first keeps repeated calls from duplicating rows.
            this.Rows.Clear();
            PropertyDescriptorCollection propDescriptors = TypeDescriptor.GetProperties(this.SourceObject);
            Dictionary<string, List<PropertyDescriptor>> categories = new Dictionary<string, List<PropertyDescriptor>>();
            List<PropertyDescriptor> defaultpropDesc = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in propDescriptors)
            {
                if (!pd.IsBrowsable) continue;
                CategoryAttribute categoryAtt = (CategoryAttribute)pd.Attributes[typeof(CategoryAttribute)];
                // A Category equal to the default attribute counts as uncategorized, so that
                // property joins the default group.
                if (categoryAtt != null && !categoryAtt.IsDefaultAttribute())
                {
                    if (!categories.ContainsKey(categoryAtt.Category))
                    {
                        categories.Add(categoryAtt.Category, new List<PropertyDescriptor> { pd });
                    }
                    else
                    {
                        categories[categoryAtt.Category].Add(pd);
                    }
                }
                else
                {
                    defaultpropDesc.Add(pd);
                }
            }

            // Each named category gets a header row followed by its properties; the default group
            // is added after all named ones.
            if (categories.Count > 0)
            {
                foreach (string category in categories.Keys)
                {
                    BuildCategory(category);
                    foreach (PropertyDescriptor pd in categories[category])
                    {
                        BuildProperty(pd);
                    }
                }
                if (defaultpropDesc.Count > 0)
                {
                    BuildCategory(DefaultCategory);
                    foreach (PropertyDescriptor pd in defaultpropDesc)
                    {
                        BuildProperty(pd);
                    }
                }
            }
            else
            {
                // With no named categories no header rows are written; this pass goes over every
                // descriptor, and BuildProperty drops the non-browsable ones.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this.SourceObject))
                {
                    BuildProperty(pd);
                }
            }
        }

        /// <summary>
        /// 生成属性分类
        /// </summary>
        /// <param name="category"></param>
        private void BuildCategory(string category)
        {
            TableRow row = new TableRow();
            TableCell nameCell = new TableCell { Text = category };
            nameCell.ColumnSpan = 2;
            nameCell.CssClass = this.CategoryClass;
            row.Cells.Add(nameCell);
            this.Rows.Add(row);
        }
        /// <summary>
        /// 生成属性
        /// </summary>
        /// <param name="propdesc"></param>
        private void BuildProperty(PropertyDescriptor propdesc)
        {
            // This guard matters for the uncategorized pass above, which does not filter first.
            if (!propdesc.IsBrowsable) return;
            TypeConverter conv = propdesc.Converter;
            object sourceValue = propdesc.GetValue(this.SourceObject);
            string value = string.Empty;
            List<string> valueList = new List<string>();
            // Scalar values become text; a collection value is kept only when it is a
            // List<string>, so other collections start as an empty list.
            if (!(conv is CollectionConverter))
            {
                value = Convert.ToString(sourceValue);
            }
            else
            {
                if (propdesc.GetValue(this.SourceObject) is List<string>)
                {
                    valueList = (List<string>)sourceValue;
                }
            }

            string name = propdesc.Name;

            TableRow row = new TableRow();
            // DisplayName is the visible label, while Name goes into the PropertyInfo attribute
            // for the write-back.
            TableCell nameCell = new TableCell { Text = propdesc.DisplayName };
            nameCell.CssClass = this.CellNameClass;
            row.Cells.Add(nameCell);
            TableCell valCell = new TableCell();
            valCell.CssClass = this.CellValueClass;
            WebControl valctl;

            // Read-only properties render as plain text whatever their converter.
            if (propdesc.IsReadOnly)
            {
                valctl = new Label { Text = value };
            }
            else
            {
                if (conv is BooleanConverter)
                {
                    // The current value is unboxed directly, so it must be a non-null bool.
                    valctl = new CheckBox { Checked = (Boolean)sourceValue };
                }
                else if (conv.GetStandardValuesSupported())
                {
                    DropDownList ddl = new DropDownList();
                    foreach (object o in conv.GetStandardValues())
                    {
                        string store = conv.ConvertToString(o);
                        ListItem item = new ListItem(store);
                        if (store == value)
                        {
                            item.Selected = true;
                        }
                        ddl.Items.Add(item);
                    }
                    valctl = ddl;
                }
                else
                {
                    // The presence of SourceAttribute decides, inside BuildControl, between an
                    // object selector and a text box.
                    SourceAttribute sourceAtt = (SourceAttribute)propdesc.Attributes[typeof(SourceAttribute)];
                    if (conv is CollectionConverter)
                    {
                        // The list is joined twice: with commas for a selector value and with line
                        // breaks for a text area.
                        valctl = BuildControl(sourceAtt, true, string.Join(SEL_SPLIT_MARK, valueList.ToArray()),
                          string.Join(TXT_SPLIT_MARK, valueList.ToArray()), propdesc);
                    }
                    else if (conv.CanConvertFrom(typeof(string)))
                    {
                        // Single values pass the same string as both the selector value and the
                        // text box text.
                        valctl = BuildControl(sourceAtt, false, value, value, propdesc);
                    }
                    else
                    {
                        // Types that cannot be parsed from a string are shown as text but not
                        // edited.
                        valctl = new Label { Text = value };
                    }
                }
            }

            // GetViewObject reads this attribute to map the control back to its property.
            valctl.Attributes.Add("PropertyInfo", name);
            valCell.Controls.Add(valctl);
            row.Cells.Add(valCell);
            this.Rows.Add(row);
        }
        /// <summary>
        /// 构造输入控件
        /// </summary>
        /// <param name="sourceAtt"></param>
        /// <param name="isMutiple"></param>
        /// <param name="selValue"></param>
        /// <param name="textValue"></param>
        /// <param name="propdesc"></param>
        /// <returns></returns>
        private static WebControl BuildControl(SourceAttribute sourceAtt, bool isMutiple, string selValue, string textValue, PropertyDescriptor propdesc)
        {
            WebControl ctl;
            if (sourceAtt != null)
            {
                // Only the selector gets an explicit ID, built from the property name; text boxes
                // get generated IDs that depend on creation order.
                ctl = new LightObjectSelector()
                {
                    ID = "tb" + propdesc.Name,
                    PageUrl = sourceAtt.SourceUrl,
                    DictCode = sourceAtt.DictCode,
                    IsMutiple = isMutiple,
                    ResultAttr = sourceAtt.ResultAttr,
                    Value = selValue
                };
            }
            else
            {
                // An optional TextBoxAttribute adds a data type and a maximum length to the text
                // box.
                TextBoxAttribute txtAtt = (TextBoxAttribute)propdesc.Attributes[typeof(TextBoxAttribute)];
                ctl = new LightTextBox()
                {
                    Text = textValue,
                    TextMode = isMutiple ? TextBoxMode.MultiLine : TextBoxMode.SingleLine
                };
                if (isMutiple)
                {
                    // Multi-line boxes use the text-area class with theming off, so a theme skin
                    // does not replace that class.
                    ctl.CssClass = "kpms-textarea";
                    ctl.EnableTheming = false;
                }
                if (txtAtt != null)
                {
                    LightTextBox txtCtl = ctl as LightTextBox;
                    txtCtl.DataType = txtAtt.DataType;
                    txtCtl.MaxLength = txtAtt.MaxLength;
                }
            }

            return ctl;
        }
        /// <summary>
        /// 获取所编辑的对象
        /// </summary>
        /// <returns></returns>
        public object GetViewObject()
        {
            // Updates the object held by SourceObject in place and returns it, or returns null
            // when none is set.
            object viewObject = this.SourceObject;
            if (viewObject != null)
            {
                foreach (TableRow row in this.Rows)
                {
                    // Single-cell rows are category headers and carry no value control.
                    if (row.Cells.Count == 1) continue;
                    // The value control is the first control of the second cell, where
                    // BuildProperty placed it.
                    WebControl ctl = row.Cells[1].Controls[0] as WebControl;
                    if (ctl != null)
                    {
                        string name = ctl.Attributes["PropertyInfo"];
                        PropertyInfo pi = viewObject.GetType().GetProperty(name);
                        // Properties without a setter, and names that no longer resolve on the
                        // object's type, are skipped.
                        if (pi != null && pi.CanWrite)
                        {
                            string value = string.Empty;
                            if (ctl is Label)
                            {
                                Label lb = ctl as Label;
                                value = lb.Text;
                            }
                            else if (ctl is TextBox)
                            {
                                TextBox tb = ctl as TextBox;
                                value = tb.Text;
                            }
                            else if (ctl is DropDownList)
                            {
                                DropDownList ddl = ctl as DropDownList;
                                value = ddl.SelectedValue;
                            }
                            else if (ctl is CheckBox)
                            {
                                CheckBox cb = ctl as CheckBox;
                                value = cb.Checked.ToString();
                            }
                            else if (ctl is LightObjectSelector)
                            {
                                LightObjectSelector los = ctl as LightObjectSelector;
                                value = los.Value;
                            }

                            // Enum names are parsed case-insensitively, so the text red still sets
                            // Red.
                            if (pi.PropertyType.IsEnum)
                            {
                                object newvalue = Enum.Parse(pi.PropertyType, value, true);
                                pi.SetValue(viewObject, newvalue, null);
                            }
                            else if (pi.PropertyType == typeof(bool))
                            {
                                // Check box values arrive as True or False from
                                // Checked.ToString().
                                pi.SetValue(viewObject, bool.Parse(value), null);
                            }
                            else if (!pi.PropertyType.IsGenericType)
                            {
                                if (pi.PropertyType == typeof(Guid))
                                {
                                    pi.SetValue(viewObject, new Guid(value), null);
                                }
                                else if (!(ctl is Label) || typeof(IConvertible).IsAssignableFrom(pi.PropertyType))
                                {
                                    // Empty text is written as null; otherwise Convert.ChangeType
                                    // parses the text, so 42 becomes the number 42 for an int
                                    // property.
                                    pi.SetValue(viewObject, string.IsNullOrEmpty(value) ? null : Convert.ChangeType(value, pi.PropertyType), null);
                                }
                            }
                            else
                            {
                                // Generic properties other than List<string> and Nullable<T> are
                                // not written back.
                                Type genericDefinition = pi.PropertyType.GetGenericTypeDefinition();
                                if (pi.PropertyType == typeof(List<string>))
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        // Properties with a SourceAttribute were edited as
                                        // comma-joined selector values; all others came from a
                                        // text area with one entry per line.
                                        string splitMark = pi.GetCustomAttributes(typeof(SourceAttribute), false).Length > 0 ?
                                            SEL_SPLIT_MARK : TXT_SPLIT_MARK;
                                        // Splitting on the characters \r and \n separately, with
                                        // empty entries removed, turns a\r\nb into a and b; an
                                        // empty value leaves the existing list unchanged.
                                        pi.SetValue(viewObject, value.Split(splitMark.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList(), null);
                                    }
                                }
                                else if (genericDefinition == typeof(Nullable<>))
                                {
                                    Type underlyingType = Nullable.GetUnderlyingType(pi.PropertyType);
                                    // Nullable types map empty text to null and otherwise parse
                                    // into the underlying type, with enums again matched
                                    // case-insensitively.
                                    pi.SetValue(viewObject, string.IsNullOrEmpty(value) ? null : underlyingType.IsEnum ? Enum.Parse(underlyingType, value, true) : Convert.ChangeType(value, underlyingType), null);
                                }
                            }
                        }
                    }
                }
            }

            return viewObject;
        }
    }
}
