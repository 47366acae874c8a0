/* The themes of the EChart control that ECharts 2 does not carry by name (EChart.Theme other than Default, Macarons
   and Infographic): dark colours on a dark ground. echartpage.js hands them to ec.init. */
var $echartsThemes = $echartsThemes || {};
$echartsThemes.dark = {
    backgroundColor: '#1b1b1b',
    color: ['#ffd700', '#87cefa', '#ff7f50', '#32cd32', '#da70d6', '#6495ed', '#ff69b4', '#40e0d0'],
    title: { textStyle: { color: '#fff' } },
    legend: { textStyle: { color: '#ccc' } },
    categoryAxis: { axisLine: { lineStyle: { color: '#ccc' } }, axisLabel: { textStyle: { color: '#ccc' } } },
    valueAxis: { axisLine: { lineStyle: { color: '#ccc' } }, axisLabel: { textStyle: { color: '#ccc' } } },
    textStyle: { color: '#ccc' }
};
