/* Handlers of the EChart control (Belbeto.Portal.UI.Controls.EChart); each chart's start-up script calls them. */

/* A click on a chart item. fn (the control's ClientClickFunction) gets the URL-escaped series name, the
   URL-escaped category and the value; without fn, url (ClickOpenUrl) opens with them as echartSeri, echartCate
   and echartVal, which EChart.BuildOutputParams reads back. */
function addEChartsHandler(param, option, fn, url) {
    var serie = param.seriesName;
    if (serie == null && option.series && option.series[param.seriesIndex]) serie = option.series[param.seriesIndex].name;
    var category = param.name;
    if (category == null && option.xAxis && option.xAxis[0].data) category = option.xAxis[0].data[param.dataIndex];
    var value = param.value != null && typeof param.value == 'object' ? param.value.value : param.value;
    serie = encodeURIComponent(serie == null ? '' : serie);
    category = encodeURIComponent(category == null ? '' : category);
    if (fn) {
        fn(serie, category, value);
    } else if (url) {
        window.location.href = url + (url.indexOf('?') < 0 ? '?' : '&') + 'echartSeri=' + serie + '&echartCate=' + category +
            '&echartVal=' + encodeURIComponent(value == null ? '' : value);
    }
}

/* The series as the server wrote them: axis values come as text and items carry the serializer's "__type";
   the chart gets numbers and plain items. */
function extendSeriesOptions(series) {
    $.each(series || [], function (i, serie) {
        $.each(serie.data || [], function (j, item) {
            if (typeof item == 'string' && item !== '' && !isNaN(item)) serie.data[j] = Number(item);
            else if (item && typeof item == 'object') delete item.__type;
        });
    });
}
