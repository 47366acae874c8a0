/* The group bar of FlexGridView. The page names, after this script, the suffixes of the grid's elements:
   $hiFieldsXmlFlag (hidden field with the grid's columns as XML, one LightBoundField per header cell),
   $groupFilterFlag (the bar, a div) and $hiGroupFlag (hidden field with the grouped columns, comma separated,
   read by FlexGridView.GroupColumns). initGroupGrid() makes the grid's header cells droppable onto the bar (through
   flexigrid's dragtoId/onDragto, unless the grid names its own target) and opens and closes the groups of a
   grouped grid (img.GroupGrid_btn sid="<group>", the group's rows carry <span pid="<group>">). */
function initGroupGrid() {
    $(function () {
        $('div[id$="' + $groupFilterFlag + '"]').each(function () {
            var gridId = this.id.substring(0, this.id.length - $groupFilterFlag.length);
            var grid = $('#' + gridId), options = grid.data('flexigrid');
            if (options && !options.dragtoId) grid.flexigrid({ dragtoId: [this.id], onDragto: addGroup });
        });
        $('img.GroupGrid_btn').click(function () {
            var open = $(this).attr('bc') !== 'f';
            $(this).attr('bc', open ? 'f' : 't').attr('src', this.src.replace(open ? 'minus' : 'plus', open ? 'plus' : 'minus'));
            $(this).closest('table').find('span[pid="' + $(this).attr('sid') + '"]').closest('tr').toggle(!open);
        });
    });
}

// A header cell dropped on the bar: its column (found by position in the columns XML) joins the groups.
function addGroup(th, bar) {
    var gridId = bar.id.substring(0, bar.id.length - $groupFilterFlag.length);
    var field = $($.parseXML($('#' + gridId + $hiFieldsXmlFlag).val())).find('LightBoundField').eq(th.cellIndex);
    var code = field.children('DataField').text(), name = field.children('HeaderText').text() || $(th).text();
    var hi = $('#' + gridId + $hiGroupFlag);
    var codes = hi.val() ? hi.val().split(',') : [];
    if (!code || $.inArray(code, codes) >= 0) return;
    codes.push(code);
    hi.val(codes.join(','));
    $('<span class="group-block"/>').append($('<span style="text-align:left"/>').text(name))
        .append($('<span/>').append($('<input type="hidden"/>').attr({ name: code, value: code })))
        .append($('<span class="ui-icon ui-icon-close"/>').click(function () { removeGroup(code, bar.id, hi.attr('id')); }))
        .appendTo(bar);
}

// The close button of a group on the bar: the column leaves the groups.
function removeGroup(code, dragToId, hiGroupName) {
    $('#' + dragToId + ' input:hidden').filter(function () { return this.value === code; }).closest('.group-block').remove();
    var hi = $('#' + hiGroupName);
    hi.val($.grep(hi.val().split(','), function (c) { return c && c !== code; }).join(','));
}
