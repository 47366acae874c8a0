/* Row update of LightPowerGridView (AutoUpdateData): $('#grid').autoUpdateGrid() watches the fields in the
   grid's rows; when one changes, its row goes to the page method $.autoUpdateGrid.updatePostMethod as
   {jsonString: UpdateData JSON {RowId: <the row's rowId>, Data: {<field name>: <value>}}} (read with
   LightPowerGridView.BuildUpdateData), to $.autoUpdateGrid.ascxUri when set, else to this page, with a spinner
   (spin.js) on the row until the answer. */
$.autoUpdateGrid = { updatePostMethod: '', ascxUri: '' };

$.fn.autoUpdateGrid = function () {
    return this.delegate('tr[rowId] :input', 'change', function () {
        var row = $(this).closest('tr'), data = {};
        row.find(':input[name]').each(function () {
            var name = this.name.substring(this.name.lastIndexOf('$') + 1);
            data[name] = this.type === 'checkbox' ? String(this.checked) : $(this).val();
        });
        var spinner = new Spinner({ lines: 8, length: 4, width: 2, radius: 4 }).spin(row.children('td')[0]);
        $.ajax({
            type: 'POST',
            url: ($.autoUpdateGrid.ascxUri || location.pathname) + '/' + $.autoUpdateGrid.updatePostMethod,
            contentType: 'application/json; charset=utf-8',
            data: JSON.stringify({ jsonString: JSON.stringify({ RowId: row.attr('rowId'), Data: data }) }),
            dataType: 'json'
        }).fail(function () { alert('保存失败'); }).always(function () { spinner.stop(); });
    });
};
