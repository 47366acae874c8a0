/* The drop-down tree of the DropDownSelector control: $('#id').toDropDownSelector({ Data: [{id, name, pId}],
   SelectValue: '["id"]', IsMutiple, ClientClick: fn|null, PostBack, Enabled, Type }) ('True'/'False' flags).
   A click on the box (text box or link) opens the zTree under it; a click on a node picks it (a single choice),
   the 确定 button picks the ticked or selected nodes. The choice goes to the hidden inputs <id>_hiValue and
   <id>_hiText (JSON arrays of the ids and names) and <id>_hiNode (the nodes' data), the box shows the names,
   ClientClick gets the nodes' data, and with PostBack the page posts back to the control. */
$.fn.toDropDownSelector = function (opts) {
    return this.each(function () {
        var id = this.id, multiple = opts.IsMutiple == 'True';
        var box = $('#' + id + '_textbox, #' + id + '_button'), div = $('#' + id + '_div');
        var hiValue = $('#' + id + '_hiValue'), hiText = $('#' + id + '_hiText'), hiNode = $('#' + id + '_hiNode');
        var data = opts.Data || [], chosen = opts.SelectValue ? $.parseJSON(opts.SelectValue) : [];
        var nodes = $.map(data, function (item) {
            // The top nodes (no parent among the data) open with the tree.
            var top = !$.grep(data, function (other) { return other.id == item.pId; }).length;
            return $.extend({}, item, { checked: $.inArray(String(item.id), chosen) >= 0, open: top });
        });
        var tree = $.fn.zTree.init($('#' + id + '_ul'), {
            data: { simpleData: { enable: true } },
            check: { enable: multiple },
            callback: { onClick: function (event, treeId, node) { if (!multiple) choose([node]); } }
        }, nodes);

        function show(items) {
            var texts = $.map(items, function (item) { return item.name; });
            if (box.is('input, textarea')) box.val(texts.join(',')); else if (texts.length) box.find('span').text(texts.join(','));
            return texts;
        }
        function choose(picked) {
            var items = $.map(picked, function (node) {
                for (var i = 0; i < data.length; i++) if (String(data[i].id) == String(node.id)) return data[i];
            });
            hiValue.val(JSON.stringify($.map(items, function (item) { return String(item.id); })));
            hiText.val(JSON.stringify(show(items)));
            hiNode.val(JSON.stringify(items));
            div.hide();
            if (opts.ClientClick) opts.ClientClick(items);
            if (opts.PostBack == 'True' && window.__doPostBack) __doPostBack(hiValue.attr('name').replace(/_hiValue$/, ''), '');
        }

        show($.grep(data, function (item) { return $.inArray(String(item.id), chosen) >= 0; }));
        box.click(function () {
            if (opts.Enabled != 'False') {
                var at = box.offset();
                div.css({ left: at.left, top: at.top + box.outerHeight(), 'background-color': '#fff', border: '1px solid #aaa', 'z-index': 100 }).toggle();
            }
            return false;
        });
        $('#' + id + '_sureBtn').click(function () {
            choose(multiple ? tree.getCheckedNodes(true) : tree.getSelectedNodes());
        });
        $(document).mousedown(function (e) {
            if (!$(e.target).closest(div).length && !$(e.target).closest(box).length) div.hide();
        });
    });
};
