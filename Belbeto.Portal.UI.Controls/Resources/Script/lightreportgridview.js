/* The LightReportViewer control's parameters and drill-through links. */

/* A multi-value parameter paramId: a click on its text box (paramId_text) opens the list of check boxes under it;
   the ticked values go to the hidden input paramId (joined by commas), their labels to the box. The first box
   (empty value, 全部) ticks or clears them all. */
function setMultiSelect(paramId) {
    var hidden = $('#' + paramId), text = $('#' + paramId + '_text'), list = text.next('div');
    var boxes = list.find('input:checkbox'), all = boxes.filter('[value=""]'), items = boxes.not(all);
    function write() {
        var ticked = items.filter(':checked');
        hidden.val(ticked.map(function () { return this.value; }).get().join(','));
        text.val(ticked.map(function () { return $(this).next('label').text(); }).get().join(','));
        all.prop('checked', ticked.length == items.length);
    }
    all.click(function () { items.prop('checked', this.checked); write(); });
    items.click(write);
    text.click(function (e) { list.toggle(); e.stopPropagation(); });
    $(document).click(function () { list.hide(); });
    write();
}

/* A drill-through link: the report name opens in a dialog, on this page, with the link's parameter values
   (json, {name: value}) in its query. */
function openLightReportGridViewIframe(name, json) {
    var params = typeof json == 'string' ? $.parseJSON(json) : json;
    showDivDialog(window.location.pathname + '?ReportName=' + encodeURIComponent(name) + '&' + $.param(params || {}), name, 900, 600);
}
