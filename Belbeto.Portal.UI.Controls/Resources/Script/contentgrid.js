/* The ContentGrid control: $('#id').toContentGrid({ PageSize, PageCount, Url, Method, OtherParam, LoadingHeight,
   LoadingClass, CallBack }). Rows are read from Url (the control's HandlerUrl) with Method (its BindMethod),
   PageIndex, PageSize and OtherParam, which answers {count, datas}; PageCount pages are read at a time, each row a
   line of the grid's table (one cell a value), and the next ones once the list is scrolled to its end (or while it is too short to scroll).
   CallBack, when given, gets each answer. */
$.fn.toContentGrid = function (opts) {
    return this.each(function () {
        var id = this.id, content = $('#' + id + '_divContent'), inner = $('#' + id + '_divIn');
        var table = $('<table class="contentgrid"></table>').appendTo(inner);
        var size = opts.PageSize * opts.PageCount, index = 0, count = -1, loading = false;
        function load() {
            if (loading || (count >= 0 && index * size >= count)) return;
            loading = true;
            var wait = $('<div></div>').addClass(opts.LoadingClass).css('height', opts.LoadingHeight + 'px').text('加载中……').appendTo(inner);
            $.ajax({ url: opts.Url, data: { Method: opts.Method, PageIndex: index, PageSize: size, OtherParam: opts.OtherParam }, dataType: 'json', cache: false })
                .done(function (result) {
                    count = result.count;
                    index++;
                    $.each(result.datas || [], function (i, data) {
                        var row = $('<tr></tr>').appendTo(table);
                        $.each(data, function (name, value) { $('<td></td>').text(value == null ? '' : value).appendTo(row); });
                    });
                    if (opts.CallBack) opts.CallBack(result);
                })
                .always(function () {
                    wait.remove();
                    loading = false;
                    // A list too short to scroll reads on.
                    if (count > 0 && content[0].scrollHeight <= content.innerHeight()) load();
                });
        }
        content.scroll(function () {
            if (content.scrollTop() + content.innerHeight() >= content[0].scrollHeight - 5) load();
        });
        load();
    });
};
