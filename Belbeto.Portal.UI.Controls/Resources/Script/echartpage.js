/* Draws the page's EChart controls: each pushed { id, obj, init(ec), connectCharts, theme } into $echarts; once
   the page has loaded, ECharts (esl.js, echarts.js) gives init its module and obj holds the chart drawn. */
$(function () {
    if (typeof $echarts == 'undefined' || $echarts.length == 0) return;
    require(['echarts', 'echarts/chart/bar', 'echarts/chart/line', 'echarts/chart/pie', 'echarts/chart/gauge'], function (ec) {
        var charts = {};
        // A theme ECharts does not know by name is looked up in $echartsThemes (Theme.dark.js).
        var themed = { init: function (dom, theme) { return ec.init(dom, (window.$echartsThemes && $echartsThemes[theme]) || theme); } };
        $.each($echarts, function (i, item) { charts[item.id] = item.obj = item.init(themed); });
        $.each($echarts, function (i, item) {
            if (item.connectCharts) item.obj.connect($.map(item.connectCharts, function (id) { return charts[id]; }));
        });
    });
});
