/*
 * Groups the settable options of a chart: main and sub titles, toolbox visibility, theme,
 * placement of title, legend and toolbox, axis label rotation, legend orientation, the IDs of
 * linked charts and a JSON string holding all options together.
 */
using System.Collections.Generic;

namespace Belbeto.Portal.UI.Controls
{
    public interface IChartOptions
    {
        #region 图表参数

        /// <summary>
        /// 主标题
        /// </summary>
        string  MainTitle { get; set; }
        /// <summary>
        /// 副标题
        /// </summary>
        string SubText { get; set; }

        /// <summary>
        /// 是否显示工具栏
        /// </summary>
        bool ShowToolBox { get; set; }

        /// <summary>
        /// 图表主题
        /// </summary>
        EChart.EChartTheme Theme { get; set; }
        /// <summary>
        /// Horizontal and vertical placement of the title, using the EChart alignment types; the
        /// legend and toolbox pairs below follow the same pattern.
        /// </summary>
        EChart.XAlign TitleXAlign { get; set; }
        EChart.YAlign TitleYAlign { get; set; }
        EChart.XAlign LegendXAlign { get; set; }
        EChart.YAlign LegendYAlign { get; set; }
        EChart.XAlign ToolboxXAlign { get; set; }
        /// <summary>
        /// X轴刻度旋转角度
        /// </summary>
        double CategoryAxisRotate { get; set; }
        /// <summary>
        /// Vertical counterpart of ToolboxXAlign, declared apart from it.
        /// </summary>
        EChart.YAlign ToolboxYAlign { get; set; }

        //标例排列方向
        EChart.OrientType LegendOrient { get; set; }

        /// <summary>
        /// 联动图表ID
        /// </summary>
        List<string> ConnectCharts { get; set; }
        /// <summary>
        /// 所有参数配置项的Json字符串
        /// </summary>
        string OptionsJson { get; set; }
        #endregion
    }
}
