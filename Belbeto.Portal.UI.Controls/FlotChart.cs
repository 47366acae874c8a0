/*
 * A Panel that renders a Flot chart from a list of series. GenerateReport copies each series'
 * xlabel into a label list and builds ScriptExe, a script that declares label variables and
 * defines a client function named ClientID + "_Fun". RenderContents writes a hidden placeholder
 * div and then that script, so nothing is drawn until that function is called. The function opens
 * the panel as a dialog, shows the placeholder, plots the serialized series with Options built for
 * the chosen x-axis type, and binds a hover tooltip. ScriptExe and ChartTitle are kept in view
 * state, so a postback renders the same chart without calling GenerateReport again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:FlotChart runat=server></{0}:FlotChart>")]//控件定义
    [ToolboxBitmap(typeof(LightPowerGridView), "Resources.logo.bmp")]//控件使用初始图片
    public class FlotChart : Panel
    {
        /// <summary>
        /// {0} is the placeholder id, {1} the series JSON, {2} the options and {3}/{4} the global
        /// label variable declarations. Inside function {7}, the code runs the dialog script {6},
        /// then the visibility guard {8}, then the plot call, then the tooltip binding {5}.
        /// </summary>
        private const string FlotExeFormat =
   @"<script>{3}{4}function {7}(){{{6}{8}$.plot($('#{0}'),{1},{2});{5}}}</script>";

        /// <summary>
        /// Declares the label counter as a global variable starting at 0. The x-axis tick formatter
        /// advances it.
        /// </summary>
        private const string labelIndexFormat = @"var {0}=0;";

        private const string labelArrayFormat = "var {0}={1};";

        /// <summary>
        /// On each hover the old #tooltip element is removed. When the pointer is over a point, a
        /// page-level showTooltip is called with the point's y value (datapoint[1]).
        /// </summary>
        private const string ShowToolTipScriptFormat = @"$('#{0}').bind('plothover',function(event,pos,item){{$('#tooltip').remove();if(item){{showTooltip(item.pageX, item.pageY,item.datapoint[1]);}}}});";

        private const string ChartModalFormat = @"$('#{0}').dialog({{resizable:false,autoOpen:true,modal:false,width:{1},height:{2}}});";

        /// <summary>
        /// The guard returns when the placeholder is already visible, so the chart is plotted only
        /// the first time the function runs. The dialog call before it still runs on every call.
        /// </summary>
        private const string PlaceHolderOpenFormat = @"if($('#{0}').css('display')!='none')return;$('#{0}').show();";
        /// <summary>
        /// x轴类别
        /// </summary>
        public enum XaxisType
        {
            time,
            str,
            def
        }

        /// <summary>
        /// 图的类别
        /// </summary>
        public enum ChartType
        {
            /// <summary>
            /// 线图表
            /// </summary>
            line,
            /// <summary>
            /// 柱图表
            /// </summary>
            bar,
            /// <summary>
            /// 饼图表
            /// </summary>
            pie
        }

        /// <summary>
        /// 数据序列
        /// </summary>
        [Serializable]
        public class FlotChartData
        {
            /// <summary>
            /// A new series is a line series with bar width 1 and an empty data list.
            /// </summary>
            public FlotChartData()
            {
                lines.show = true;
                bars.show = false;
                bars.barWidth = 1;
                data = new List<int[]>();
            }

            /// <summary>
            /// 图表类别
            /// </summary>
            [System.Web.Script.Serialization.ScriptIgnore]
            public ChartType ChartType
            {
                get
                {
                    return chartType;
                }
                set
                {
                    // Setting bar or line flips the two show flags. Setting pie changes neither,
                    // so the flags keep their previous values.
                    chartType = value;
                    if (chartType == ChartType.bar)
                    {
                        bars.show = true;
                        lines.show = false;
                    }
                    else if (chartType == ChartType.line)
                    {
                        lines.show = true;
                        bars.show = false;
                    }

                }
            }

            private ChartType chartType = ChartType.line;
            /// <summary>
            /// 序列名称
            /// </summary>
            public string label
            {
                get;
                set;
            }

            /// <summary>
            /// x轴坐标
            /// </summary>
            [System.Web.Script.Serialization.ScriptIgnore]
            public string xlabel
            {
                get;
                set;
            }

            /// <summary>
            ///数据
            /// </summary>
            public List<int[]> data
            {
                get;
                set;
            }


            /// <summary>
            /// These public fields are serialized with each series as Flot's per-series lines and
            /// bars options. ChartType and xlabel are marked ScriptIgnore, so they stay out of the
            /// JSON.
            /// </summary>
            public Lines lines;

            public Bars bars;
        }
        /// <summary>
        /// 线表属性
        /// </summary>
        [Serializable]
        public struct Lines
        {
            public bool show;

        }
        [Serializable]

        public struct Bars
        {
            public bool show;
            public int barWidth;
        }

        /// <summary>
        /// Flot图表属性
        /// </summary>
        public class Options
        {


            /// <summary>
            /// String轴取值方式，一般为X轴
            /// </summary>
            /// <param name="tickSize"></param>
            public void BuildXaxisOption(int tickSize, string formatterFunctionString)
            {
                // Appends "xaxis:{tickSize:n,tickFormatter:…}" to the builder. The formatter is
                // left out when the body is empty.
                this.tickSize = tickSize;
                formatterFunction = string.Format(TickFormatterFormat, formatterFunctionString);
                output.Append("xaxis:");
                output.Append("{");
                output.AppendFormat("tickSize:{0}", this.tickSize);
                if (!string.IsNullOrEmpty(formatterFunctionString))
                {
                    output.AppendFormat(",tickFormatter:{0}", formatterFunction);
                }
                output.Append("}");
            }

            public void BuildXaxisByTime()
            {
                // For example, after this call Serialize returns
                // "{xaxis:{tickSize:1,tickFormatter:function(val, axis){return
                // Math.ceil(val).toString();}},points:{show:true},grid:{hoverable:true,clickable:true}}".
                BuildXaxisOption(1, "return Math.ceil(val).toString();");
            }

            public void BuildXaxisByString(string labelIndexVar, string lableArray)
            {
                string c = string.Format(GetXaxisStringLabel, lableArray, labelIndexVar);
                BuildXaxisOption(1, c);
            }



            public void BuildXaxisByString(int tickSize, string labelIndexVar, string lableArray)
            {
                string c = string.Format(GetXaxisStringLabel, lableArray, labelIndexVar);
                BuildXaxisOption(tickSize, c);
            }
            private string formatterFunction;


            private const string XOption = "xaxis";

            private const string TickFormatterFormat = "function(val, axis){{{0}}}";

            /// <summary>
            /// {0} is the label array variable and {1} the counter. Each tick call returns the next
            /// label and then advances the counter, so labels follow the order of the calls rather
            /// than the tick values. With ['Jan','Feb'] the calls return 'Jan', then 'Feb', then ''
            /// once the array runs out.
            /// </summary>
            private const string GetXaxisStringLabel = "if({0}.length=={1}){{return '';}} var t={0}[{1}];{1}++;return t;";
            private int tickSize = 1;
            System.Text.StringBuilder output = new StringBuilder();

            /// <summary>
            /// 构造一个默认的图表属性
            /// </summary>
            public Options()
            {
            }

            protected void BuildDefaultXaxisOptions()
            {
                string options =
                    "points:{show:true},grid:{hoverable:true,clickable:true}";
                // A comma is only added when an x-axis option was written first. With the def axis
                // type the options are just these defaults.
                if (output.Length == 0)
                {
                    output.Append(options);

                }
                else
                    output.Append("," + options);

            }

            /// <summary>
            /// 将图表选项转换成JSON对象
            /// </summary>
            /// <returns></returns>
            public string Serialize()
            {
                BuildDefaultXaxisOptions();
                output.Insert(0, "{");
                output.Insert(output.Length, "}");

                return output.ToString();
            }

        }

        /// <summary>
        /// X轴属性
        /// </summary>
        public struct Xaxis
        {
            /// <summary>
            /// 轴坐标点的间距
            /// </summary>
            public int tickSize;

            /// <summary>
            /// 轴取值的方式
            /// </summary>;
            public string tickFormatter;
        }

        public FlotChart()
        {
            Series = new List<FlotChartData>();
            this.Width = Unit.Pixel(600);
            this.Height = Unit.Pixel(300);
            // The panel starts hidden with display:none at 600×300 px. The generated dialog script
            // is what displays it.
            this.Style.Add("display", "none");
        }


        protected override void OnPreRender(EventArgs e)
        {
            // ChartTitle is written as the panel's title attribute.
            this.Attributes.Add("title", ChartTitle);
            this.Page.ClientScript.RegisterClientScriptInclude("excanvas", this.ResolveUrl("~/UI/script/excanvas.js"));
            this.Page.ClientScript.RegisterClientScriptInclude("flot", this.ResolveUrl("~/UI/script/jquery.flot.js"));
            base.OnPreRender(e);
        }

        /// <summary>
        /// 获取或设置图表数据项
        /// </summary>
        public List<FlotChartData> Series { get; set; }

        private XaxisType xaxisType = XaxisType.str;
        /// <summary>
        /// 获取或设置x轴类别
        /// </summary>
        public XaxisType XaxisTypeFlag
        {
            get
            {
                return xaxisType;
            }
            set
            {
                xaxisType = value;
            }
        }
        /// <summary>
        /// x轴显示文本对应
        /// </summary>
        protected List<string> XaxisLabelArray;

        /// <summary>
        /// x轴显示文本计数器
        /// </summary>
        protected string XaxisLabelIndexVar
        {
            get
            {
                return ClientID + "_Var";
            }
        }
        /// <summary>
        ///  x轴显示文本数组
        /// </summary>
        protected string XaxisLabelArrayVar
        {
            get
            {
                return ClientID + "_Array";
            }
        }
        /// <summary>
        /// 图表容器ID
        /// </summary>
        protected string PlaceHolderId
        {
            get
            {

                return this.ClientID + "_PH";
            }
        }

        /// <summary>
        /// 运行时的JS方法名
        /// </summary>
        public string FlotExeFunction
        {
            get
            {
                return ClientID + "_Fun";
            }
        }
        protected override void RenderContents(HtmlTextWriter output)
        {
            if (this.DesignMode)
            {
                output.Write("Flot Chart");
            }
            else
            {
                output.Write(PlaceHolder);
                output.Write(ScriptExe);
            }
        }

        /// <summary>
        /// 生成数据到JS
        /// </summary>
        public virtual void GenerateReport()
        {
            // Label i comes from series i, so on a string x-axis there is one label per series,
            // not one per data point.
            XaxisLabelArray = new List<string>();
            foreach (FlotChartData flotChart in Series)
            {
                string x = flotChart.xlabel;
                XaxisLabelArray.Add(x);
            }
            // ScriptExe is empty until this runs, and RenderContents then writes only the
            // placeholder.
            ScriptExe = BuildExeScript();
        }

        /// <summary>
        /// 执行JS脚本超集
        /// </summary>
        public string ScriptExe
        {
            set;
            get;
        }

        /// <summary>
        /// The slots must match SaveViewState: base state, then ScriptExe, then ChartTitle.
        /// Convert.ToString turns a null into an empty string.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] os = (object[])savedState;
                base.LoadViewState(os[0]);
                ScriptExe = Convert.ToString(os[1]);
                ChartTitle = Convert.ToString(os[2]);
            }
        }
        protected override object SaveViewState()
        {
            object[] os = new object[3];
            os[0] = base.SaveViewState();
            os[1] = ScriptExe;
            os[2] = ChartTitle;
            return os;
        }

        private string chartTitle = "报表";
        /// <summary>
        /// 图表名称
        /// </summary>
        [Description("图表名称")]
        [System.ComponentModel.Category("自定义类别")]
        public string ChartTitle
        {
            set
            {
                chartTitle = value;
            }
            get
            {
                return chartTitle;
            }
        }
        /// <summary>
        /// 图表宿主
        /// </summary>
        protected string PlaceHolder
        {
            get
            {

                // Width and Height are written through Unit's text form, for example "600px". The
                // div starts hidden until the guard script shows it.
                return String.Format("<div id='{0}' style='width:{1};height:{2};display:none'></div>",
                    PlaceHolderId, Width, Height);
            }
        }
        /// <summary>
        /// 创建JS主体
        /// </summary>
        /// <returns></returns>
        protected string BuildExeScript()
        {
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The whole Series list becomes the JSON array that Flot plots.
            string data = jss.Serialize(Series);



            string option = null;

            Options op = new Options();

            // A def axis type writes no xaxis option, so Flot chooses its own ticks.
            if (XaxisTypeFlag == XaxisType.str)
            {
                op.BuildXaxisByString(XaxisLabelIndexVar, XaxisLabelArrayVar);

            }
            else if (XaxisTypeFlag == XaxisType.time)
            {
                op.BuildXaxisByTime();
            }
            else
            {

            }

            option = op.Serialize();

            //labelis 为x轴上显示文本的指针
            string labelIndex = string.Format(labelIndexFormat, XaxisLabelIndexVar);
            //x轴上显示的文本
            string labelArray = jss.Serialize(XaxisLabelArray);
            string labelArrayExe = string.Format(labelArrayFormat, XaxisLabelArrayVar, labelArray);

            string tooltip = string.Format(ShowToolTipScriptFormat, PlaceHolderId);
            //modal
            string showModal = string.Format(ChartModalFormat, ClientID, Width.Value + 40, Height.Value + 40);
            //图表容器显示
            string phOpen = string.Format(PlaceHolderOpenFormat, PlaceHolderId);

            return string.Format(FlotExeFormat, PlaceHolderId, data, option, labelIndex, labelArrayExe, tooltip, showModal, FlotExeFunction, phOpen);
        }


    }
}
