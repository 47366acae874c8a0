/* The Ajax pager of DynamicGridView (UseAjaxMode). The grid writes its paging data as $<grid>_PagingData
   {PageCount, PageIndex, PageSize, PagePath, BindDataMethod, ClientId, FilterCtrls, IsLoading}; a page is asked
   from PagePath?dgv=<page index>, with filter=,<value>,<value> of the FilterCtrls (read by ParseFilter); the page answers
   <div RecCount PageCount></div> followed by the grid bound to that page. */

// Loads page index of the grid and hands the answer's rows to show(rows, answer).
function loadDynamicGV(meta, index, show) {
    if (meta.IsLoading) return;
    meta.IsLoading = true;
    var data = { dgv: index };
    if (meta.FilterCtrls) data.filter = $.map(meta.FilterCtrls, function (id) { return ',' + encodeURIComponent($('#' + id).val()); }).join('');
    $.get(meta.PagePath, data, function (html) {
        var answer = $('<div/>').html(html);
        var info = answer.children('div[RecCount]');
        meta.PageIndex = index;
        meta.PageCount = parseInt(info.attr('PageCount'), 10);
        show(answer.find('#' + meta.ClientId + ' > tbody > tr'), answer);
        var grid = $('#' + meta.ClientId);
        grid.find('#recCount').text(info.attr('RecCount'));
        grid.find('#pageFlag').text((index + 1) + '/' + meta.PageCount);
        grid.find('input[cmd=First], input[cmd=Pre]').toggleClass('aspNetDisabled', index <= 0);
        grid.find('input[cmd=Next], input[cmd=Last]').toggleClass('aspNetDisabled', index >= meta.PageCount - 1);
    }, 'html').always(function () { meta.IsLoading = false; });
}

// Pages the grid: cmd is First, Pre, Next or Last.
function pageDynamicGV(meta, cmd) {
    var index = { First: 0, Pre: meta.PageIndex - 1, Next: meta.PageIndex + 1, Last: meta.PageCount - 1 }[cmd];
    if (index < 0 || index >= meta.PageCount || index === meta.PageIndex) return;
    loadDynamicGV(meta, index, function (rows) {
        $('#' + meta.ClientId + ' > tbody').empty().append(rows);
    });
}

// Append mode: adds the next page's rows under the grid's rows; the "more" link goes once the last page is in.
function showDynamicGVMore(meta) {
    if (meta.PageIndex >= meta.PageCount - 1) return;
    loadDynamicGV(meta, meta.PageIndex + 1, function (rows) {
        var grid = $('#' + meta.ClientId);
        grid.children('tbody').append(rows);
        if (meta.PageIndex >= meta.PageCount - 1) grid.children('tfoot').hide();
    });
}
