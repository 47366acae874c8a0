/* Stand-in for Flexigrid, in the modified copy FlexGridView loads (options dragtoId/onDragto), which no registry
   serves. Only what FlexGridView passes, on a grid already written as an HTML table (dataType 'html'):
   $(table).flexigrid({height, showToggleBtn, onDragCol, onChangeSize, dragtoId, onDragto}) frames the table
   (height 'auto' or a number of pixels, then the body scrolls), lets its header cells marked candrag="true" be
   dragged, with jQuery UI: onto another header cell (the column moves there, onDragCol(from, to)) or onto an
   element named in dragtoId (onDragto(th, target)); their right edge resizes the column (onChangeSize(th, width)).
   showToggleBtn adds a button that hides and shows the table. Called again on the same table, it takes the new
   options. */
(function ($) {
    function moveColumn(table, from, to) {
        $(table).find('tr').each(function () {
            var cells = $(this).children();
            if (from < cells.length && to < cells.length) {
                if (from < to) cells.eq(from).insertAfter(cells.eq(to)); else cells.eq(from).insertBefore(cells.eq(to));
            }
        });
    }

    $.fn.flexigrid = function (options) {
        return this.each(function () {
            var table = this, p = $.extend($(table).data('flexigrid') || { height: 'auto' }, options);
            $(table).data('flexigrid', p);
            if (!$(table).parent().hasClass('bDiv')) {
                $(table).wrap('<div class="flexigrid"><div class="bDiv"></div></div>');
                if (p.showToggleBtn) {
                    $('<div class="ptogtitle" title="隐藏/显示"><span></span></div>').insertBefore($(table).parent())
                        .click(function () { $(this).toggleClass('vsble').next('.bDiv').toggle(); });
                }
            }
            if (p.height !== 'auto') $(table).parent().css({ height: p.height, overflow: 'auto' });
            var heads = $(table).find('thead th[candrag="true"]');
            heads.filter('.ui-draggable').draggable('destroy');
            heads.draggable({
                helper: function () { return $('<div class="cDrag"/>').text($(this).text()); },
                appendTo: 'body', revert: 'invalid', cursor: 'move'
            });
            $.each(p.dragtoId || [], function (i, id) {
                $('#' + id).filter('.ui-droppable').droppable('destroy');
                $('#' + id).droppable({
                    accept: heads, hoverClass: 'dragto-hover', tolerance: 'pointer',
                    drop: function (e, ui) { if (p.onDragto) p.onDragto(ui.draggable[0], this); }
                });
            });
            if (p.onDragCol) {
                heads.filter('.ui-droppable').droppable('destroy');
                heads.droppable({
                    accept: heads, hoverClass: 'dragto-hover', tolerance: 'pointer',
                    drop: function (e, ui) {
                        var from = ui.draggable[0].cellIndex, to = this.cellIndex;
                        moveColumn(table, from, to);
                        p.onDragCol(from, to);
                    }
                });
            }
            if (p.onChangeSize) {
                $(table).find('thead th').not('.ui-resizable').resizable({
                    handles: 'e', minWidth: 20,
                    stop: function (e, ui) { p.onChangeSize(this, ui.size.width); }
                });
            }
        });
    };
})(jQuery);
