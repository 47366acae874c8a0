/* In-row edit of AjaxEditGridView: a click on a row opens its cells in text boxes (each header cell names its
   column in the attribute field); Enter, or a click on another row, saves: the row goes as JSON
   {rowid: <the row's rowId>, <column>: <value>, ...} in the form field edit, posted to the page (read there with
   AjaxEditGridView.BuildUpdateString); Escape puts the old values back. */
var ajaxGridEditing = null; // the row being edited

function ajaxGridRowClick(gridId, rowIndex) {
    var row = $('#' + gridId + ' > tbody > tr').eq(rowIndex);
    if (ajaxGridEditing && ajaxGridEditing[0] === row[0]) return;
    if (ajaxGridEditing) ajaxGridEndEdit(true);
    var heads = $('#' + gridId + ' > thead > tr > th');
    row.children('td').each(function (i) {
        var field = heads.eq(i).attr('field');
        if (!field) return;
        var text = $(this).text();
        $(this).data('ajaxGridText', text).empty().append($('<input type="text"/>').attr('name', field).val(text)
            .css('width', '90%').keydown(function (e) {
                if (e.which === 13 || e.which === 27) { ajaxGridEndEdit(e.which === 13); return false; }
            }));
    });
    ajaxGridEditing = row;
    row.find('input:text').first().focus();
}

// Closes the row being edited: save posts it and shows the new values once the page answers.
function ajaxGridEndEdit(save) {
    var row = ajaxGridEditing, data = { rowid: row.attr('rowId') };
    ajaxGridEditing = null;
    var cells = row.children('td').filter(function () { return $(this).children('input:text').length > 0; });
    cells.each(function () { var box = $(this).children('input:text'); data[box.attr('name')] = box.val(); });
    var show = function (changed) {
        cells.each(function () {
            $(this).text(changed ? data[$(this).children('input:text').attr('name')] : $(this).data('ajaxGridText'));
        });
    };
    if (!save) { show(false); return; }
    $.post(location.href, { edit: JSON.stringify(data) }, function () { show(true); }, 'text')
        .fail(function () { show(false); alert('保存失败'); });
}
