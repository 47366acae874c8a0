/*
 * Provides an ASP.NET panel control that draws an ECharts chart in the browser from a tree of
 * DataContract option objects held in Options. Callers set the control's properties, many of which
 * write straight into Options, then call BindAxisECharts or BindNonAxisECharts to fill axes,
 * series and legend from a DataTable. Both end in DataBind, which styles every series, blanks zero
 * values and hidden legend text, and then serializes Options into an init script kept in
 * ViewState. OnPreRender registers the embedded script files and emits that stored script, so
 * binding must happen before prerender and properties must be set before binding. Enum-typed
 * option properties are written to JSON through private string members that lowercase the enum
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Drawing;

// IntelliSense 的支持

[assembly: TagPrefix("Belbeto.Portal.UI.Controls", "EControls")]
namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// Renders as the panel's div; the init script finds that div by ClientID and draws the chart
    /// inside it.
    /// </summary>
    [ToolboxData("<{0}:EChart runat=server></{0}:EChart>")]
    [ToolboxBitmap(typeof(EChart), "Resources.logo.bmp")]
    public class EChart : Panel, IChartOptions
    {
        #region 枚举类型定义

        /// <summary>
        /// Title, legend and toolbox serialize these names lowercased, for example Bottom becomes
        /// "bottom"; the Description text is only a designer label.
        /// </summary>
        public enum YAlign
        {
            [Description("顶部")]
            Top,

            [Description("居中")]
            Center,

            [Description("底部")]
            Bottom
        }

        /// <summary>
        /// Serialized the same way as YAlign, for example Right becomes "right".
        /// </summary>
        public enum XAlign
        {
            [Description("靠左")]
            Left,

            [Description("居中")]
            Center,

            [Description("靠右")]
            Right
        }

        /// <summary>
        /// The lowercased name is passed as the second argument of ec.init in every init script
        /// and, when not Default, is also emitted as the theme field.
        /// </summary>
        public enum EChartTheme
        {
            [Description("默认")]
            Default,

            [Description("马卡龙")]
            Macarons,

            [Description("图表")]
            Infographic,

            [Description("明亮")]
            Shine,

            [Description("昏暗")]
            Dark,

            [Description("蓝色")]
            Blue,

            [Description("绿色")]
            Green,

            [Description("红色")]
            Red,

            [Description("灰色")]
            Gray

        }

        /// <summary>
        /// ToolTip lowercases this into its trigger field, so Axis is written as "axis".
        /// </summary>
        public enum TriggerType
        {
            [Description("数据项")]
            Item,

            [Description("轴")]
            Axis
        }

        /// <summary>
        /// Legend lowercases this into its orient field, for example Vertical becomes "vertical".
        /// </summary>
        public enum OrientType
        {
            [Description("横向")]
            Horizontal,

            [Description("纵向")]
            Vertical
        }

        /// <summary>
        /// 图表计算类型
        /// </summary>
        public enum EChartsType
        {
            /// <summary>
            /// Sery writes these names lowercased as the series type, for example Bar becomes "bar"
            /// and K becomes "k"; Line and Bar are also the toolbox magicType defaults.
            /// </summary>
            [Description("折线图")]
            Line,

            [Description("柱状图")]
            Bar,

            [Description("饼图")]
            Pie,

            Scatter,

            K,

            Radar,

            Map,

            Fore,

            CalculableBase,

            [Description("仪表板")]
            Gauge,

            [Description("漏斗图")]
            Funnel

        }

        /// <summary>
        /// Axis.Type parses back only these exact names, which is why BindAxisECharts passes
        /// AxisType.X.ToString() rather than the lowercase text the getter returns.
        /// </summary>
        public enum AxisType
        {
            [Description("类目型")]
            Category,

            [Description("数值型")]
            Value
        }

        #endregion

        /// <summary>
        /// Options is created first so that the forwarding properties below can be set from markup
        /// without a null check; its own constructor fills Title, Tooltip, Legend and Toolbox,
        /// while Grid, axes and series stay null until a Bind method or the caller sets them.
        /// </summary>
        public EChart()
        {
            Options = new OptionsEntity();
            ConnectCharts = new List<string>();
        }

        #region IChartOptions 接口属性实现

        /// <summary>
        /// Stored on Options rather than in ViewState, so the value lives only as long as this
        /// control instance and reaches the client only through the script built at the next
        /// DataBind.
        /// </summary>
        [Description("主标题")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("无标题")]
        [XmlIgnore]
        public string MainTitle
        {
            get { return Options.Title.Text; }
            set { Options.Title.Text = value; }
        }

        /// <summary>
        /// A null subtitle is left out of the JSON because SubText is marked EmitDefaultValue
        /// false.
        /// </summary>
        [Description("副标题")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public string SubText
        {
            get { return Options.Title.SubText; }
            set { Options.Title.SubText = value; }
        }

        /// <summary>
        /// ToolBox's constructor makes this true; setting it false drops the show key entirely,
        /// since false is the default for a bool and is not emitted.
        /// </summary>
        [Description("显示工具栏")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue(true)]
        [XmlIgnore]
        public bool ShowToolBox
        {
            get { return Options.Toolbox.Show; }
            set { Options.Toolbox.Show = value; }
        }


        /// <summary>
        /// Plain auto-property, not kept in ViewState; OnPreRender and BuildInitScript both read
        /// it.
        /// </summary>
        [Description("主题")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue(true)]
        [XmlIgnore]
        public EChartTheme Theme
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in ViewState, and Convert.ToString turns an unset entry into an empty string; the
        /// name is written unquoted into the script as a function reference, or as the literal null
        /// when empty.
        /// </summary>
        [Description("客户端点击事件自定义函数名称，参数定义：三个参数，依次为：url转义后的序列名称；url转义后目录轴对应值；值轴对应值。")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public string ClientClickFunction
        {
            get { return Convert.ToString(this.ViewState["ClientClickFunction"]); }
            set { ViewState["ClientClickFunction"] = value; }
        }

        /// <summary>
        /// Written in single quotes as the last argument of the click handler call; this or
        /// ClientClickFunction being non-empty is what turns on event wiring in BuildInitScript.
        /// </summary>
        [Description("客户端点击默认链接，URL参数定：url转义后的序列名称；url转义后目录轴对应值；值轴对应值。使用InitUriParams可获取对应数据")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public string ClickOpenUrl
        {
            get { return Convert.ToString(this.ViewState["ClickOpenUrl"]); }
            set { this.ViewState["ClickOpenUrl"] = value; }
        }

        /// <summary>
        /// Title.X starts at Center, so the title is centred until this is set.
        /// </summary>
        [Description("标题水平对齐方式")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public XAlign TitleXAlign
        {
            get { return Options.Title.X; }
            set { Options.Title.X = value; }
        }

        /// <summary>
        /// Title.Y starts at Top.
        /// </summary>
        [Description("标题垂直对齐方式")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public YAlign TitleYAlign
        {
            get { return Options.Title.Y; }
            set { Options.Title.Y = value; }
        }

        /// <summary>
        /// Zero means leave the chart's default angle: BindAxisECharts copies only a non-zero value
        /// onto the category axis label, and a zero Rotate would be left out of the JSON anyway.
        /// </summary>
        [Description("类别轴标签文字角度")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public double CategoryAxisRotate
        {
            get;
            set;
        }

        /// <summary>
        /// A missing ViewState entry reads as true, so the legend shows by default; when false,
        /// DataBind blanks the legend texts rather than removing the legend.
        /// </summary>
        [Description("是否显示图例")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue(true)]
        [XmlIgnore]
        public bool ShowLegend
        {
            get { return ViewState["ShowLegend"] == null || Convert.ToBoolean(ViewState["ShowLegend"]); }
            set { ViewState["ShowLegend"] = value; }
        }

        /// <summary>
        /// Legend.X starts at Right.
        /// </summary>
        [Description("图例水平对齐方式")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public XAlign LegendXAlign
        {
            get { return Options.Legend.X; }
            set { Options.Legend.X = value; }
        }

        /// <summary>
        /// Legend.Y starts at Center.
        /// </summary>
        [Description("图例垂直对齐方式")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public YAlign LegendYAlign
        {
            get { return Options.Legend.Y; }
            set { Options.Legend.Y = value; }
        }

        /// <summary>
        /// Legend.Orient starts at Vertical.
        /// </summary>
        [Description("图例布局方式，水平|垂直")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public OrientType LegendOrient
        {
            get { return Options.Legend.Orient; }
            set { Options.Legend.Orient = value; }
        }

        /// <summary>
        /// ToolBox.X starts at Right.
        /// </summary>
        [Description("工具栏水平对齐方式")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public XAlign ToolboxXAlign
        {
            get { return Options.Toolbox.X; }
            set { Options.Toolbox.X = value; }
        }

        /// <summary>
        /// ToolBox.Y starts at Bottom.
        /// </summary>
        [Description("工具栏垂直对齐方式")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue("")]
        [XmlIgnore]
        public YAlign ToolboxYAlign
        {
            get { return Options.Toolbox.Y; }
            set { Options.Toolbox.Y = value; }
        }

        /// <summary>
        /// Reads true when unset, like ShowLegend; only BindNonAxisECharts copies it into
        /// Options.Tooltip.Show.
        /// </summary>
        [Description("是否显示悬浮提示框")]
        [Category("自定义类别")]
        [Bindable(true)]
        [DefaultValue(true)]
        [XmlIgnore]
        public bool ShowTooltip
        {
            get { return ViewState["ShowTooltip"] == null || Convert.ToBoolean(ViewState["ShowTooltip"]); }
            set { ViewState["ShowTooltip"] = value; }
        }

        /// <summary>
        /// When non-empty, BindAxisECharts places it on the value axis label, whichever axis that
        /// is.
        /// </summary>
        public string AxisLabelFormatter
        {
            get;
            set;
        }

        /// <summary>
        /// When non-empty, DataBind uses it for every series label, replacing the per-type default
        /// formatter.
        /// </summary>
        public string ItemLabelFormatter
        {
            get;
            set;
        }

        /// <summary>
        /// BindNonAxisECharts attaches it to its single series whenever it is non-null, whatever
        /// the chart type.
        /// </summary>
        public AxisLine AxisLine4Gauge
        {
            get;
            set;
        }

        /// <summary>
        /// DataBind uses it as label text color instead of "black" when it is non-empty.
        /// </summary>
        public string LabelTextColor
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Root of everything sent to the client; ConvertToJson serializes it whole inside
        /// BuildInitScript.
        /// </summary>
        public OptionsEntity Options
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the script DataBind built, in ViewState, so a postback that does not rebind still
        /// emits the last chart in OnPreRender.
        /// </summary>
        [XmlIgnore]
        private string RegistInitScript
        {
            get { return Convert.ToString(this.ViewState["RegistInitScript"]); }
            set { this.ViewState["RegistInitScript"] = value; }
        }

        /// <summary>
        /// Client ids of other charts, written as a quoted array in the connectCharts field; an
        /// empty list leaves the field out.
        /// </summary>
        public List<string> ConnectCharts
        {
            get;
            set;
        }

        /// <summary>
        /// Raw JavaScript object text inserted as is and deep-merged over the serialized Options,
        /// so its keys win over the server-built ones.
        /// </summary>
        public string OptionsJson
        {
            get;
            set;
        }

        /// <summary>
        /// Finishes a chart after the Bind methods (or the caller) have filled Options: it gives
        /// each series a fresh label style, blanks zero points on axis-style series, blanks legend
        /// texts when the legend is hidden, and finally builds and stores the client script.
        /// </summary>
        public override void DataBind()
        {

            // With no series there is nothing to style, but the legend step and script build still
            // run.
            if (Options.Series != null && Options.Series.Length > 0)
            {
                foreach (Sery serie in Options.Series)
                {

                    // A new label is made per series; Show is set true because a false value would
                    // be dropped from the JSON.
                    PlotAxisLabel label = new PlotAxisLabel() { Show = true };

                    if (serie.Type == EChartsType.Bar)
                    {
                        // Bar labels sit above each bar.
                        label.Position = "top";
                    }
                    else if (serie.Type == EChartsType.Pie)
                    {
                        // In ECharts pie labels {b} is the item name, {c} its value and {d} its
                        // percentage, so an item A of 30 out of 120 reads "A：30 (25%)".
                        label.Formatter = "{b}：{c} ({d}%)";
                    }

                    // Checked after the type defaults so a caller's formatter replaces them for
                    // every chart type.
                    if (!string.IsNullOrEmpty(this.ItemLabelFormatter))
                    {
                        label.Formatter = this.ItemLabelFormatter;
                    }

                    PlotTextStyle textStyle = new PlotTextStyle();

                    textStyle.Color = "black";

                    if (!string.IsNullOrEmpty(this.LabelTextColor))
                    {
                        textStyle.Color = this.LabelTextColor;
                    }

                    label.TextStyle = textStyle;

                    BaseItemStyle itemStyle = new BaseItemStyle() { Label = label };

                    PlotItemStyle plotItemStyle = new PlotItemStyle() { Normal = itemStyle };

                    // Replaces any ItemStyle the series already had, so styles set before DataBind
                    // do not survive.
                    serie.ItemStyle = plotItemStyle;

                    // Gauge and pie series are skipped; their data are PairData objects from
                    // BindNonAxisECharts rather than plain values.
                    if (serie.Data != null && (serie.Type != EChartsType.Gauge) && (serie.Type != EChartsType.Pie))
                    {
                        for (int i = 0; i < serie.Data.Length; i++)
                        {
                            // 图表的类别图表，如果有为0的值，当做空值处理。
                            object o = serie.Data[i];
                            // Only the exact text "0" is matched, so with rows (Jan, 5) and (Feb,
                            // 0) the data become ["5", ""]; a value whose text is "0.0" stays as
                            // it is.
                            if (Convert.ToString(o) == "0") serie.Data[i] = string.Empty;
                        }
                    }
                }
            }

            // Entries are blanked rather than removed, so the array keeps one slot per series.
            if (!this.ShowLegend && Options.Legend.Data != null)
            {
                for (int i = 0; i < Options.Legend.Data.Length; i++)
                {
                    Options.Legend.Data[i] = string.Empty;
                }
            }

            // Built now, so property changes made after this call reach the client only after
            // another DataBind.
            RegistInitScript = BuildInitScript();

        }

        /// <summary>
        /// 绑定轴类型的ECHART图表
        /// </summary>
        /// <param name="source"></param>
        /// <param name="type"></param>
        /// <param name="categoryColumnName"></param>
        /// <param name="dicValueColumns"></param>
        /// <param name="yValue"></param>
        public void BindAxisECharts(System.Data.DataTable source, EChartsType type, string categoryColumnName, Dictionary<string, string> dicValueColumns, bool yValue)
        {
            // Keys of dicValueColumns name the series and legend entries; values name the
            // DataTable columns read for them; one string list is kept per key.
            Dictionary<String, List<string>> sery = new Dictionary<string, List<string>>();
            foreach (var item in dicValueColumns)
            {
                sery.Add(item.Key, new List<string>());
            }
            List<string> categaory = new List<string>();
            // Each row adds one category and one value per series, so all lists stay aligned by
            // row index: rows (Jan,5,7) and (Feb,3,0) with {"Sales":"A","Cost":"B"} give
            // categories [Jan,Feb], Sales [5,3] and Cost [7,0].
            foreach (System.Data.DataRow row in source.Rows)
            {
                // A column name not in the table makes the DataRow indexer throw, stopping the
                // bind before Options is touched.
                categaory.Add(Convert.ToString(row[categoryColumnName]));
                foreach (var item in dicValueColumns)
                {
                    sery[item.Key].Add(Convert.ToString(row[item.Value]));
                }
            }
            //图例数据项，如果是一个图例则只放一个图例
            Options.Legend.Data = new string[dicValueColumns.Count];
            // The legend array is sized to the key count and filled from the same key collection
            // that later drives the series loop.
            dicValueColumns.Keys.CopyTo(Options.Legend.Data, 0);
            // True puts categories on the x axis and values on the y axis; false swaps them for a
            // horizontal layout.
            if (yValue)
            {
                XAxis xaxis = new XAxis();
                // The setter parses "Category" back into the enum, and the getter emits it as
                // "category".
                xaxis.Type = AxisType.Category.ToString();
                xaxis.Data = categaory.ToArray();

                YAxis yaxis = new YAxis();
                yaxis.Type = AxisType.Value.ToString();

                // Rotation goes on the category axis only; the formatter goes on the value axis.
                if (this.CategoryAxisRotate != 0)
                {
                    xaxis.AxisLabel.Rotate = this.CategoryAxisRotate;
                }

                if (!string.IsNullOrEmpty(this.AxisLabelFormatter))
                {
                    yaxis.AxisLabel.Formatter = this.AxisLabelFormatter;
                }

                // Replaces any existing axes with this single pair.
                Options.XAxis = new XAxis[] { xaxis };
                Options.YAxis = new YAxis[] { yaxis };
            }
            else
            {
                // Mirror of the branch above with the axes swapped: categories on y, values on x.
                YAxis yaxis = new YAxis();
                yaxis.Type = AxisType.Category.ToString();
                yaxis.Data = categaory.ToArray();

                XAxis xaxis = new XAxis();
                xaxis.Type = AxisType.Value.ToString();

                // Same rule as the other branch: only a non-zero rotation is applied.
                if (this.CategoryAxisRotate != 0)
                {
                    yaxis.AxisLabel.Rotate = this.CategoryAxisRotate;
                }

                if (!string.IsNullOrEmpty(this.AxisLabelFormatter))
                {
                    xaxis.AxisLabel.Formatter = this.AxisLabelFormatter;
                }

                // As above, any earlier axes are replaced.
                Options.XAxis = new XAxis[] { xaxis };
                Options.YAxis = new YAxis[] { yaxis };
            }

            // One series per dictionary entry, each of the requested type.
            List<Sery> serys = new List<Sery>();
            foreach (var currSery in sery)
            {
                // Values stay strings inside object[], so they go to the client as JSON strings
                // such as "5" rather than numbers.
                serys.Add(new Sery() { Type = type, Data = currSery.Value.ToArray<object>(), Name = currSery.Key });
            }
            // Replaces any series set earlier.
            Options.Series = serys.ToArray();

            // Styles the new series and builds the client script from the filled Options.
            DataBind();
        }

        /// <summary>
        /// Column 0 gives the categories and column 1 the values of a single series keyed by an
        /// empty string, so the legend holds one "" entry; a table with fewer than two columns
        /// throws at the column lookup.
        /// </summary>
        public void BindAxisECharts(System.Data.DataTable source, EChartsType type, bool yValue)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(string.Empty, source.Columns[1].ColumnName);

            BindAxisECharts(source, type, source.Columns[0].ColumnName, dic, yValue);

            Options.Legend.Orient = OrientType.Horizontal;
            Options.Legend.X = XAlign.Left;
            Options.Legend.Y = YAlign.Bottom;
        }

        /// <summary>
        /// Shortcut that always puts categories on the x axis.
        /// </summary>
        public void BindAxisECharts(System.Data.DataTable source, EChartsType type)
        {
            BindAxisECharts(source, type, true);
        }

        /// <summary>
        /// Builds one series whose data are name/value pairs, one per row, and a legend listing
        /// every name; this suits pie, funnel and gauge charts.
        /// </summary>
        public void BindNonAxisECharts(System.Data.DataTable source, EChartsType type, string nameColumnName, string valueColumnName)
        {
            // Name is not set, so the series carries no name into the JSON.
            Sery sery = new Sery() { Type = type };
            List<PairData> pairs = new List<PairData>();
            List<string> serys = new List<string>();
            foreach (System.Data.DataRow row in source.Rows)
            {
                string name = Convert.ToString(row[nameColumnName]);

                // Names are collected in row order and duplicates are kept.
                serys.Add(name);
                pairs.Add(new PairData() { Name = name, Value = Convert.ToDouble(row[valueColumnName]) });
            }
            sery.Data = pairs.ToArray<object>();

            // The gauge detail text appends a percent sign, so a value of 72 shows as "72%".
            if (type == EChartsType.Gauge)
            {
                sery.detail = new Detail() { Formatter = "{value}%" };
            }

            // Attached whenever set, whatever the chart type.
            if (this.AxisLine4Gauge != null)
            {
                sery.axisLine = this.AxisLine4Gauge;
            }

            // Replaces any series set earlier with this single one.
            Options.Series = new Sery[] { sery };

            Options.Legend.Data = serys.ToArray();


            // With a series name, {a} adds it as a first line; the series built above has no name,
            // so "{b} : {c} ({d}%)" is used, e.g. "A : 30 (25%)".
            string formatter = string.IsNullOrEmpty(Options.Series[0].Name) ? "{b} : {c} ({d}%)" : "{a} <br/>{b} : {c} ({d}%)";

            Options.Tooltip.Formatter = formatter;

            // This is the only place ShowTooltip reaches the options.
            Options.Tooltip.Show = this.ShowTooltip;

            // Runs the same styling and script build as the axis path; the pie and gauge checks
            // there leave these PairData values untouched.
            DataBind();
        }

        /// <summary>
        /// Uses column 0 for names and column 1 for values.
        /// </summary>
        public void BindNonAxisECharts(System.Data.DataTable source, EChartsType type)
        {
            BindNonAxisECharts(source, type, source.Columns[0].ColumnName, source.Columns[1].ColumnName);
        }

        /// <summary>
        /// Reads the three named request values through HttpRequest's indexer, which also searches
        /// form, cookie and server variables; a missing key yields null in that field.
        /// </summary>
        public static OutputParams BuildOutputParams(HttpRequest req)
        {
            OutputParams outputParams = new OutputParams()
            {
                SerieName = req["echartSeri"],
                CategoryValue = req["echartCate"],
                Value = req["echartVal"]
            };

            return outputParams;
        }

        #region 客户端脚本定义

        /// <summary>
        /// Root options object; members marked EmitDefaultValue false are left out when null, false
        /// or zero, so Calculable can only appear when true.
        /// </summary>
        [DataContract]
        public class OptionsEntity
        {

            /// <summary>
            /// PersistenceMode lets page markup set the title as an inner property.
            /// </summary>
            [DataMember(Name = "title", EmitDefaultValue = false)]
            [PersistenceMode(PersistenceMode.InnerProperty)]
            public Title Title { get; set; }

            [DataMember(Name = "tooltip", EmitDefaultValue = false)]
            public ToolTip Tooltip { get; set; }

            [DataMember(Name = "legend", EmitDefaultValue = false)]
            public Legend Legend { get; set; }

            [DataMember(Name = "grid", EmitDefaultValue = false)]
            public Grid Grid { get; set; }

            [DataMember(Name = "toolbox", EmitDefaultValue = false)]
            public ToolBox Toolbox { get; set; }

            /// <summary>
            /// The flag is written only when true; nothing in this control sets it.
            /// </summary>
            [DataMember(Name = "calculable", EmitDefaultValue = false)]
            public bool Calculable { get; set; }

            [DataMember(Name = "xAxis", EmitDefaultValue = false)]
            public XAxis[] XAxis { get; set; }

            [DataMember(Name = "yAxis", EmitDefaultValue = false)]
            public YAxis[] YAxis { get; set; }

            [DataMember(Name = "series", EmitDefaultValue = false)]
            [XmlIgnore]
            public Sery[] Series { get; set; }

            private bool animation = true;
            /// <summary>
            /// No EmitDefaultValue here, so animation is always written, true unless changed.
            /// </summary>
            [DataMember(Name = "animation")]
            public bool Animation
            {
                get { return animation; }
                set { animation = value; }
            }

            /// <summary>
            /// Grid, axes and series stay null and are omitted until assigned.
            /// </summary>
            public OptionsEntity()
            {
                this.Title = new Title();
                this.Tooltip = new ToolTip();
                this.Legend = new Legend();
                this.Toolbox = new ToolBox();
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        [DataContract]
        public class Title
        {
            /// <summary>
            /// Fed by the MainTitle forwarding property on the control.
            /// </summary>
            [DataMember(Name = "text", EmitDefaultValue = false)]
            public string Text { get; set; }

            /// <summary>
            /// Fed by SubText on the control.
            /// </summary>
            [DataMember(Name = "subtext", EmitDefaultValue = false)]
            public string SubText { get; set; }

            /// <summary>
            /// Default horizontal position is centred.
            /// </summary>
            private XAlign x = XAlign.Center;

            /// <summary>
            /// Public side used by TitleXAlign; the serializer reads AlignX instead.
            /// </summary>
            public XAlign X
            {
                get { return x; }
                set { x = value; }
            }
            /// <summary>
            /// Private member that gives the serializer the lowercased enum name under "x"; the
            /// empty setter exists because DataContract serialization needs a set accessor on data
            /// member properties, and any value it receives is ignored.
            /// </summary>
            [DataMember(Name = "x", EmitDefaultValue = false)]
            private string AlignX
            {
                get
                {
                    return x.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Default vertical position is the top.
            /// </summary>
            private YAlign y = YAlign.Top;

            public YAlign Y
            {
                get { return y; }
                set { y = value; }
            }

            /// <summary>
            /// Same pattern as AlignX, written under "y".
            /// </summary>
            [DataMember(Name = "y", EmitDefaultValue = false)]
            private string AlignY
            {
                get
                {
                    return y.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Nothing to set: both alignments come from their field initializers.
            /// </summary>
            public Title()
            {

            }
        }

        /// <summary>
        /// 提示
        /// </summary>
        [DataContract]
        public class ToolTip
        {

            /// <summary>
            /// Default trigger is per data item.
            /// </summary>
            private TriggerType trigger = TriggerType.Item;
            public TriggerType Trigger
            {
                get { return trigger; }
                set { trigger = value; }
            }
            /// <summary>
            /// Lowercased trigger name, for example "item"; the setter exists only for the
            /// serializer.
            /// </summary>
            [DataMember(Name = "trigger", EmitDefaultValue = false)]
            private string TriggerAtt
            {
                get
                {
                    return Trigger.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Always written, even when false, so a hidden tooltip is sent explicitly.
            /// </summary>
            [DataMember(Name = "show")]
            public bool Show { get; set; }

            /// <summary>
            /// BindNonAxisECharts sets this to its name/value/percent format.
            /// </summary>
            [DataMember(Name = "formatter", EmitDefaultValue = false)]
            public string Formatter { get; set; }

            /// <summary>
            /// Starts shown; ShowTooltip can turn it off in BindNonAxisECharts.
            /// </summary>
            public ToolTip()
            {
                Show = true;
            }

        }

        /// <summary>
        /// 图例
        /// </summary>
        [DataContract]
        public class Legend
        {
            /// <summary>
            /// Null by default and then omitted.
            /// </summary>
            [DataMember(Name = "backgroundColor", EmitDefaultValue = false)]
            public string BackgroundColor { get; set; }

            /// <summary>
            /// Always written; the constructor makes it true.
            /// </summary>
            [DataMember(Name = "selectedMode")]
            public bool SelectedMode { get; set; }

            /// <summary>
            /// Default layout is vertical; the two-column BindAxisECharts overload sets it to
            /// horizontal.
            /// </summary>
            private OrientType orientType = OrientType.Vertical;
            public OrientType Orient
            {
                get { return orientType; }
                set { orientType = value; }
            }

            /// <summary>
            /// Lowercased orientation, for example "vertical"; the setter exists only for the
            /// serializer.
            /// </summary>
            [DataMember(Name = "orient", EmitDefaultValue = false)]
            private string OrientAtt
            {
                get
                {
                    return Orient.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Default horizontal position is the right edge.
            /// </summary>
            private XAlign x = XAlign.Right;
            public XAlign X
            {
                get { return x; }
                set { x = value; }
            }
            /// <summary>
            /// Lowercased X under "x", same pattern as Title.
            /// </summary>
            [DataMember(Name = "x", EmitDefaultValue = false)]
            private string AlignX
            {
                get
                {
                    return x.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Default vertical position is centred.
            /// </summary>
            private YAlign y = YAlign.Center;

            public YAlign Y
            {
                get { return y; }
                set { y = value; }
            }

            /// <summary>
            /// Lowercased Y under "y".
            /// </summary>
            [DataMember(Name = "y", EmitDefaultValue = false)]
            private string AlignY
            {
                get
                {
                    return y.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Filled by the Bind methods and blanked entry by entry in DataBind when ShowLegend is
            /// false.
            /// </summary>
            [DataMember(Name = "data", EmitDefaultValue = false)]
            public string[] Data { get; set; }

            /// <summary>
            /// Legend items start selectable.
            /// </summary>
            public Legend()
            {
                SelectedMode = true;
            }
        }

        /// <summary>
        /// 网格
        /// </summary>
        [DataContract]
        public class Grid
        {
            /// <summary>
            /// Options' constructor leaves Grid null, so no grid key is written until one is
            /// assigned.
            /// </summary>
            [DataMember(Name = "y", EmitDefaultValue = false)]
            public string Y { get; set; }
        }

        /// <summary>
        /// 工具栏
        /// </summary>
        [DataContract]
        public class ToolBox
        {
            /// <summary>
            /// Starts shown; ShowToolBox writes this flag.
            /// </summary>
            public ToolBox()
            {
                Show = true;
            }

            /// <summary>
            /// False is the default and is omitted, so a hidden toolbox sends no show key.
            /// </summary>
            [DataMember(Name = "show", EmitDefaultValue = false)]
            public bool Show { get; set; }

            /// <summary>
            /// Public field that the Feature property wraps; it starts with line/bar switching,
            /// restore and save-as-image, and leaves mark and dataView off.
            /// </summary>
            public PlotFeature feature = new PlotFeature()
            {
                MagicTypes = new EChartsType[] { EChartsType.Line, EChartsType.Bar },
                Restore = new FeatureProperty() { Show = true },
                SaveAsImage = new FeatureProperty() { Show = true }
            };

            /// <summary>
            /// Reads the x field declared further down; field initializers run before the
            /// constructor, so declaration order does not matter.
            /// </summary>
            [DataMember(Name = "x", EmitDefaultValue = false)]
            private string AlignX
            {
                get
                {
                    return x.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Lowercased Y under "y", same pattern as AlignX.
            /// </summary>
            [DataMember(Name = "y", EmitDefaultValue = false)]
            private string AlignY
            {
                get
                {
                    return y.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// Default horizontal position is the right edge.
            /// </summary>
            private XAlign x = XAlign.Right;
            public XAlign X
            {
                get { return x; }
                set { x = value; }
            }

            /// <summary>
            /// Default vertical position is the bottom.
            /// </summary>
            private YAlign y = YAlign.Bottom;
            public YAlign Y
            {
                get { return y; }
                set { y = value; }
            }

            /// <summary>
            /// The serialized view of the feature field; both refer to the same object.
            /// </summary>
            [DataMember(Name = "feature", EmitDefaultValue = false)]
            public PlotFeature Feature
            {
                get { return feature; }
                set { feature = value; }
            }
        }

        /// <summary>
        /// 工具栏-功能
        /// </summary>
        [DataContract]
        public class PlotFeature
        {
            /// <summary>
            /// False is omitted, so mark appears only when set true.
            /// </summary>
            [DataMember(Name = "mark", EmitDefaultValue = false)]
            //附加工具
            public bool Mark { get; set; }

            /// <summary>
            /// 只支持line,bar两种类型
            /// </summary>
            public EChartsType[] MagicTypes { get; set; }
            /// <summary>
            /// Turns MagicTypes into lowercase names, so {Line, Bar} becomes ["line","bar"]; a null
            /// array returns null and the key is omitted.
            /// </summary>
            [DataMember(Name = "magicType", EmitDefaultValue = false)]
            private string[] MagicType
            {
                get
                {
                    if (MagicTypes != null)
                    {
                        int len = MagicTypes.Length;
                        string[] names = new string[len];
                        for (int i = 0; i < len; i++)
                        {
                            names[i] = Convert.ToString(MagicTypes[i]).ToLower();
                        }
                        return names;
                    }
                    return null;
                }
                set
                {
                }
            }
            /// <summary>
            /// Null by default, so no data view button is requested.
            /// </summary>
            [DataMember(Name = "dataView", EmitDefaultValue = false)]
            public DateViewFeatureProperty Dataview { get; set; }
            /// <summary>
            /// Set shown by the ToolBox feature initializer.
            /// </summary>
            [DataMember(Name = "restore", EmitDefaultValue = false)]
            public FeatureProperty Restore { get; set; }
            [DataMember(Name = "saveAsImage", EmitDefaultValue = false)]
            public FeatureProperty SaveAsImage { get; set; }
        }

        /// <summary>
        /// 工具栏-功能属性
        /// </summary>
        [DataContract]
        public class FeatureProperty
        {
            /// <summary>
            /// False is the default and is omitted, so a hidden feature writes an empty object.
            /// </summary>
            [DataMember(Name = "show", EmitDefaultValue = false)]
            public bool Show { get; set; }
        }

        /// <summary>
        /// 工具栏-功能-数据视图
        /// </summary>
        [DataContract]
        public class DateViewFeatureProperty : FeatureProperty
        {
            /// <summary>
            /// Written only when true.
            /// </summary>
            [DataMember(Name = "readOnly", EmitDefaultValue = false)]
            public bool ReadOnly { get; set; }
        }

        /// <summary>
        /// 坐标轴-默认类
        /// </summary>
        [DataContract]
        public class Axis
        {
            /// <summary>
            /// AxisLabel is created up front so BindAxisECharts can set Rotate or Formatter
            /// directly; left untouched it serializes as an empty object, because all its defaults
            /// are omitted.
            /// </summary>
            public Axis()
            {
                AxisLabel = new PlotAxisLabel();
            }

            /// <summary>
            /// Axes are category axes until Type is set.
            /// </summary>
            private AxisType type = AxisType.Category;
            /// <summary>
            /// Public string view of the enum: the getter lowercases it, the setter parses it.
            /// </summary>
            [DataMember(Name = "type", EmitDefaultValue = false)]
            public string Type
            {
                get
                {
                    return type.ToString().ToLower();
                }
                set
                {
                    // Enum.Parse here is case-sensitive, so only exact names such as "Value" are
                    // taken; any other text, including the lowercase form the getter returns, is
                    // caught and the previous type is kept.
                    try
                    {
                        type = (AxisType)Enum.Parse(typeof(AxisType), value);
                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// 坐标轴上的标签
            /// </summary>
            [DataMember(Name = "axisLabel", EmitDefaultValue = false)]
            public PlotAxisLabel AxisLabel { get; set; }


            /// <summary>
            /// 分隔区域
            /// </summary>
            [DataMember(Name = "splitArea", EmitDefaultValue = false)]
            public virtual PlotSplitArea SplitArea { get; set; }

            /// <summary>
            /// 坐标点列表
            /// </summary>
            [DataMember(Name = "data", EmitDefaultValue = false)]
            public string[] Data { get; set; }
        }

        /// <summary>
        /// 坐标轴-标签
        /// </summary>
        [DataContract]
        public class PlotAxisLabel
        {
            /// <summary>
            /// DataBind sets this true for series labels; false is omitted.
            /// </summary>
            [DataMember(Name = "show", EmitDefaultValue = false)]
            public bool Show { get; set; }

            /// <summary>
            /// Receives AxisLabelFormatter or ItemLabelFormatter, or the pie default from DataBind.
            /// </summary>
            [DataMember(Name = "formatter", EmitDefaultValue = false)]
            public string Formatter { get; set; }

            /// <summary>
            /// DataBind sets "top" for bar series labels.
            /// </summary>
            [DataMember(Name = "position", EmitDefaultValue = false)]
            public string Position { get; set; }

            /// <summary>
            /// Zero is omitted, which is why CategoryAxisRotate treats 0 as no rotation.
            /// </summary>
            [DataMember(Name = "rotate", EmitDefaultValue = false)]
            public double Rotate { get; set; }

            /// <summary>
            /// DataBind attaches a style holding the label color.
            /// </summary>
            [DataMember(Name = "textStyle", EmitDefaultValue = false)]
            public PlotTextStyle TextStyle { get; set; }

        }

        /// <summary>
        /// Holds only a color; DataBind fills it with "black" or LabelTextColor.
        /// </summary>
        [DataContract]
        public class PlotTextStyle
        {

            /// <summary>
            /// 文字的颜色。 
            /// </summary>
            [DataMember(Name = "color", EmitDefaultValue = false)]
            public string Color
            {
                get;
                set;
            }
        }

        /// <summary>
        /// 分隔区域
        /// </summary>
        [DataContract]
        public class PlotSplitArea
        {
            /// <summary>
            /// 默认不显示属性 
            /// </summary>
            [DataMember(Name = "show", EmitDefaultValue = false)]
            public bool Show { get; set; }
        }

        /// <summary>
        /// X坐标轴
        /// </summary>
        [DataContract(Name = "xAxis")]
        public class XAxis : Axis
        {
            /// <summary>
            /// The base constructor still runs and creates AxisLabel.
            /// </summary>
            public XAxis()
            {

            }
        }

        /// <summary>
        /// Y坐标轴
        /// </summary>
        [DataContract(Name = "yAxis")]
        public class YAxis : Axis
        {
            /// <summary>
            /// Same as XAxis: the base constructor creates AxisLabel.
            /// </summary>
            public YAxis()
            {

            }
        }

        /// <summary>
        /// 详情
        /// </summary>
        [DataContract(Name = "detail")]
        public class Detail
        {
            /// <summary>
            /// BindNonAxisECharts sets "{value}%" for gauges.
            /// </summary>
            [DataMember(Name = "formatter", EmitDefaultValue = false)]
            public string Formatter { get; set; }
        }

        /// <summary>
        /// 轴线
        /// </summary>
        [DataContract(Name = "axisLine")]
        public class AxisLine
        {
            /// <summary>
            /// Set through AxisLine4Gauge by the caller.
            /// </summary>
            [DataMember(Name = "lineStyle", EmitDefaultValue = false)]
            public LineStyle lineStyle { get; set; }
        }

        /// <summary>
        /// Color is object[] so each entry can hold whatever shape the client expects.
        /// </summary>
        [DataContract(Name = "lineStyle")]
        public class LineStyle
        {
            /// <summary>
            /// 颜色数量代表了分段数量，可以调曾到10段以上。方式：颜色值*分段占比。
            /// </summary>
            [DataMember(Name = "color", EmitDefaultValue = false)]
            public object[] Color { get; set; }

            /// <summary>
            /// Zero is omitted, leaving the client's default width.
            /// </summary>
            [DataMember(Name = "width", EmitDefaultValue = false)]
            public int Width { get; set; }
        }

        /// <summary>
        /// 系列
        /// </summary>
        [DataContract]
        public class Sery
        {
            /// <summary>
            /// Null names are omitted; the two-column axis overload gives an empty string, which is
            /// still written.
            /// </summary>
            [DataMember(Name = "name", EmitDefaultValue = false)]
            public string Name { get; set; }

            /// <summary>
            /// Per-series tooltip, null unless set.
            /// </summary>
            [DataMember(Name = "tooltip", EmitDefaultValue = false)]
            public ToolTip Tooltip { get; set; }

            /// <summary>
            /// Series default to bar charts.
            /// </summary>
            private EChartsType type = EChartsType.Bar;
            public EChartsType Type
            {
                get { return type; }
                set { type = value; }
            }

            /// <summary>
            /// Lowercased type under "type"; the setter exists only for the serializer.
            /// </summary>
            [DataMember(Name = "type", EmitDefaultValue = false)]
            private string TypeAtt
            {
                get
                {
                    return type.ToString().ToLower();
                }
                set
                {
                }
            }

            /// <summary>
            /// DataBind replaces this on every series.
            /// </summary>
            [DataMember(Name = "itemStyle", EmitDefaultValue = false)]
            public PlotItemStyle ItemStyle { get; set; }

            /// <summary>
            /// Holds strings from BindAxisECharts or PairData objects from BindNonAxisECharts;
            /// PairData is a known type in ConvertToJson so it serializes inside object[].
            /// </summary>
            [DataMember(Name = "data", EmitDefaultValue = false)]
            public object[] Data { get; set; }

            /// <summary>
            /// Written as a plain string under "optionJson"; nothing in this control sets it.
            /// </summary>
            [DataMember(Name = "optionJson", EmitDefaultValue = false)]
            public string OptionsJSON { get; set; }

            /// <summary>
            /// Set for gauges by BindNonAxisECharts.
            /// </summary>
            [DataMember(Name = "detail", EmitDefaultValue = false)]
            public Detail detail { get; set; }

            /// <summary>
            /// Set from AxisLine4Gauge by BindNonAxisECharts.
            /// </summary>
            [DataMember(Name = "axisLine", EmitDefaultValue = false)]
            public AxisLine axisLine { get; set; }

        }

        /// <summary>
        /// Derived series types serialize inside Sery[] only because ConvertToJson lists them as
        /// known types, and the JSON serializer then adds a __type hint to such entries.
        /// </summary>
        [DataContract]
        public class GaugeSery : Sery
        {
            /// <summary>
            /// Zero is omitted, as are Max and SplitNumber, so the client defaults apply when they
            /// are unset.
            /// </summary>
            [DataMember(Name = "min", EmitDefaultValue = false)]
            public double Min { get; set; }

            [DataMember(Name = "max", EmitDefaultValue = false)]
            public double Max { get; set; }

            [DataMember(Name = "splitNumber", EmitDefaultValue = false)]
            public double SplitNumber { get; set; }
        }


        /// <summary>
        /// 系列-直角坐标系（柱状、折线）
        /// </summary>
        [DataContract]
        public class RectSery : Sery
        {
            /// <summary>
            /// Null is omitted, so series are unstacked unless set.
            /// </summary>
            [DataMember(Name = "stack", EmitDefaultValue = false)]
            public string Stack { get; set; }

            /// <summary>
            /// x坐标数组的索引，默认为0
            /// </summary>
            [DataMember(Name = "xAxisIndex", EmitDefaultValue = false)]
            public int XAxisIndex { get; set; }

            /// <summary>
            /// y坐标轴数组的索引，默认为0.
            /// </summary>
            [DataMember(Name = "yAxisIndex", EmitDefaultValue = false)]
            public int YAxisIndex { get; set; }

        }

        /// <summary>
        /// 系列-柱状图
        /// </summary>
        [DataContract]
        public class BarSery : RectSery
        {
            /// <summary>
            /// 多个柱之间的距离
            /// </summary>
            [DataMember(Name = "barGap", EmitDefaultValue = false)]
            public string BarGap { get; set; }

            /// <summary>
            /// 类目间的距离
            /// </summary>
            [DataMember(Name = "barCategoryGap", EmitDefaultValue = false)]
            public string BarCategoryGap { get; set; }

            /// <summary>
            /// 柱状最小高度
            /// </summary>
            [DataMember(Name = "barMinHeight", EmitDefaultValue = false)]
            public double BarMinHeight { get; set; }

            /// <summary>
            /// Zero is omitted, leaving the client's automatic width.
            /// </summary>
            [DataMember(Name = "barWidth", EmitDefaultValue = false)]
            public double BarWidth { get; set; }
        }

        /// <summary>
        /// 系列-折线图
        /// </summary>
        [DataContract]
        public class LineSery : RectSery
        {
            /// <summary>
            /// False is omitted, so lines are straight unless set true.
            /// </summary>
            [DataMember(Name = "smooth", EmitDefaultValue = false)]
            public bool Smooth { get; set; }


        }
        /// <summary>
        /// 系列-饼图
        /// </summary>
        [DataContract]
        public class PieSery : RectSery
        {
            /// <summary>
            /// Defaults centre the pie and give an inner radius of 0 and an outer radius of 75%,
            /// which draws a full pie rather than a ring.
            /// </summary>
            public PieSery()
            {
                Center = new string[] { "50%", "50%" };
                Radius = new string[] { "0", "75%" };
            }

            /// <summary>
            /// 圆心坐标，支持绝对值（px）和百分比，百分比计算min(width, height) * 50%。 采用数组形式，第一项是横坐标，第二项是纵坐标。
            /// </summary>
            [DataMember(Name = "center", EmitDefaultValue = false)]
            public string[] Center { get; set; }

            /// <summary>
            /// 支持绝对值（px）和百分比，百分比计算min(width, height) * 50%
            /// </summary>
            [DataMember(Name = "radius", EmitDefaultValue = false)]
            public string[] Radius { get; set; }
        }


        /// <summary>
        /// 系列-图元样式节点
        /// </summary>
        [DataContract]
        public class PlotItemStyle
        {
            /// <summary>
            /// DataBind fills this with the label style for every series.
            /// </summary>
            [DataMember(Name = "normal", EmitDefaultValue = false)]
            public BaseItemStyle Normal { get; set; }

            /// <summary>
            /// Nothing in this control sets it, so it is omitted.
            /// </summary>
            [DataMember(Name = "emphasis", EmitDefaultValue = false)]
            public BaseItemStyle Emphasis { get; set; }
        }

        /// <summary>
        /// 系列-图元样式节点
        /// </summary>
        [DataContract]
        public class BaseItemStyle
        {
            /// <summary>
            /// 图形颜色
            /// </summary>
            [DataMember(Name = "color", EmitDefaultValue = false)]
            public string Color { get; set; }

            /// <summary>
            /// 图形描边颜色
            /// </summary>
            [DataMember(Name = "borderColor", EmitDefaultValue = false)]
            public string BorderColor { get; set; }

            /// <summary>
            /// 圆角
            /// </summary>
            [DataMember(Name = "borderRadius", EmitDefaultValue = false)]
            public double BorderRadius { get; set; }

            /// <summary>
            /// 描边线宽
            /// </summary>
            [DataMember(Name = "borderWidth", EmitDefaultValue = false)]
            public double BorderWidth { get; set; }

            /// <summary>
            /// 图形上的标签
            /// </summary>
            [DataMember(Name = "label", EmitDefaultValue = false)]
            public PlotAxisLabel Label { get; set; }

        }

        /// <summary>
        /// 常用数据对象
        /// </summary>
        [DataContract]
        public class PairData
        {
            /// <summary>
            /// 数据值
            /// </summary>
            [DataMember(Name = "value")]
            public double Value { get; set; }

            /// <summary>
            /// 数据标签名称
            /// </summary>
            [DataMember(Name = "name", EmitDefaultValue = false)]
            public string Name { get; set; }
        }


        /// <summary>
        /// 查询图表用户输出的返回参数
        /// </summary>
        public struct OutputParams
        {
            /// <summary>
            /// 系列名称
            /// </summary>
            public string SerieName { get; set; }

            /// <summary>
            /// 目录轴对应值
            /// </summary>
            public string CategoryValue { get; set; }

            /// <summary>
            /// 值轴对应值
            /// </summary>
            public string Value { get; set; }

        }

        #endregion

        /// <summary>
        /// Serializes with DataContractJsonSerializer for the object's runtime type, listing
        /// PairData and the Sery subclasses as known types, writes into a memory stream and decodes
        /// the bytes as UTF-8; the text is spliced directly into the init script as a JavaScript
        /// object literal.
        /// </summary>
        private string ConvertToJson(object obj)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(obj.GetType(), new Type[] { typeof(PairData), typeof(RectSery), typeof(BarSery), typeof(LineSery), typeof(GaugeSery), typeof(PieSery) });
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                ser.WriteObject(ms, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Registers the embedded client scripts and this chart's init script; resource
        /// registration is keyed by type and name, so several charts on one page load each file
        /// once.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            Page.ClientScript.RegisterClientScriptResource(typeof(EChart), "Belbeto.Portal.UI.Controls.Resources.Script.esl.js");
            Page.ClientScript.RegisterClientScriptResource(typeof(EChart), "Belbeto.Portal.UI.Controls.Resources.Script.echarts.js");
            Page.ClientScript.RegisterClientScriptResource(typeof(EChart), "Belbeto.Portal.UI.Controls.Resources.Script.echartshandlers.js");
            Page.ClientScript.RegisterClientScriptResource(typeof(EChart), "Belbeto.Portal.UI.Controls.Resources.Script.echartpage.js");

            // A theme script resource is added only when Theme is not Default.
            if (this.Theme != EChartTheme.Default)
            {
                Page.ClientScript.RegisterClientScriptResource(typeof(EChart), "Belbeto.Portal.UI.Controls.Resources.Script.Theme.dark.js");
            }

            // Same type and key for every instance, so the $echarts array is declared once per
            // page and each chart's script pushes onto it.
            Page.ClientScript.RegisterStartupScript(GetType(), "InitEventsVariable", "var $echarts = [];", true);

            // Keyed by ClientID so each chart registers its own script; ScriptManager's static
            // registration also covers partial-page updates. If DataBind never ran, the ViewState
            // entry is empty and an empty script is registered.
            ScriptManager.RegisterStartupScript(this.Page, GetType(),
                "InitFunction_" + this.ClientID,
                RegistInitScript, true);

            base.OnPreRender(e);
        }

        private string ConfigScript
        {
            get { return Convert.ToString(this.ViewState["CfgScript"]); }
            set { ViewState["CfgScript"] = value; }
        }

        /// <summary>
        /// Builds JavaScript that pushes a descriptor onto $echarts: the element id, an obj slot,
        /// an init(ec) function that creates the chart, merges and sets options and optionally
        /// wires events, plus connectCharts and theme fields; doubled braces in the format strings
        /// produce literal braces.
        /// </summary>
        private string BuildInitScript()
        {
            StringBuilder jsText = new StringBuilder();

            // Opens the descriptor and the init function; the function is closed by "return
            // chart;}" further down.
            jsText.AppendFormat("$echarts.push({{ id:'{0}',obj:null,init: function(ec) {{", ClientID);

            // Looks up the panel's rendered element by ClientID and passes the lowercased theme
            // name, so "default" is passed when no theme is chosen.
            jsText.AppendFormat("var chart = ec.init(document.getElementById('{0}'),'{1}');", ClientID, Theme.ToString().ToLower());

            jsText.AppendLine("var otherOptions = {};");

            // OptionsJson is inserted verbatim, so it must be a valid object literal or the whole
            // init function fails to parse.
            if (!string.IsNullOrEmpty(OptionsJson))
            {
                jsText.AppendLine(string.Format("otherOptions = {0};", OptionsJson));
            }

            // $.extend(true, ...) merges deeply with later arguments winning, so otherOptions
            // {title:{text:'B'}} replaces a server title 'A' but keeps the server subtext.
            jsText.AppendLine("var option=$.extend(true," + ConvertToJson(this.Options) + ",otherOptions)");
            // extendSeriesOptions is called on the merged series before they are set on the chart.
            jsText.AppendLine("extendSeriesOptions(option.series);");
            jsText.AppendLine(" chart.setOption(option);");

            // Becomes the literal null in the script when no function name is given.
            string clientClickFunctionName = string.IsNullOrEmpty(this.ClientClickFunction) ? "null" : this.ClientClickFunction;

            // Events are wired only when a client function or a URL is configured.
            if (!string.IsNullOrEmpty(this.ClientClickFunction) || !string.IsNullOrEmpty(this.ClickOpenUrl))
            {

                // Prefixed with ClientID so charts on the same page do not overwrite each other's
                // handler.
                string eConsole = string.Format("{0}_{1}", this.ClientID, "eConsole");

                jsText.AppendLine("var ecConfig = require('echarts/config');");

                jsText.AppendFormat("function {0}(param) {{ ", eConsole);

                // Only click events reach addEChartsHandler, which gets the event, the merged
                // option, the client function or null, and the quoted URL.
                jsText.AppendFormat(
                    @"if (param.type == 'click') {{
                addEChartsHandler(param,option,{0},'{1}');
                }}", clientClickFunctionName, this.ClickOpenUrl);

                // Closes the handler and subscribes it to every event name in ecConfig.EVENT; the
                // click test above does the filtering.
                jsText.AppendFormat(
                    @"}}
                        for (var e in ecConfig.EVENT) {{
                         chart.on(ecConfig.EVENT[e], {0}); 
                        }}", eConsole);
            }


            // Ends init by returning the created chart.
            jsText.AppendLine("return chart;}");
            // Each id is single-quoted, so ConnectCharts ["a","b"] yields
            // ,connectCharts:['a','b'].
            if (this.ConnectCharts.Count > 0)
            {
                jsText.AppendFormat(",connectCharts:[{0}]", string.Join(",", this.ConnectCharts.Select(c => string.Format("'{0}'", c)).ToArray()));
            }
            // Added only for a non-default theme, for example ,theme:'dark'.
            if (this.Theme != EChartTheme.Default)
            {
                jsText.AppendFormat(",theme:'{0}'", this.Theme.ToString().ToLower());
            }
            // Closes the descriptor object and the push call.
            jsText.AppendLine("});");
            return jsText.ToString();
        }
    }
}
