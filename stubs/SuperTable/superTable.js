/* Stand-in for superTable, which no registry serves (see jquery.superTable.js beside it, which calls it).
   superTable(table, {width, height, fixedCols, headerRows}) puts the table in a box of that size that scrolls,
   with its first headerRows rows fixed at the top and its first fixedCols columns fixed at the left
   (CSS position: sticky, class sData; superTable.css). */
function superTable(table, options) {
    var $table = $(table);
    if (!$table.parent().hasClass('sData')) $table.wrap('<div class="sData"></div>');
    $table.parent().css({ width: options.width || 'auto', height: options.height || 'auto' });
    var rows = $table.find('tr'), top = 0;
    rows.slice(0, options.headerRows || 0).each(function () {
        $(this).children().addClass('sFHeader').css('top', top);
        top += $(this).outerHeight();
    });
    rows.each(function () {
        var left = 0;
        $(this).children().slice(0, options.fixedCols || 0).each(function () {
            $(this).addClass('sFCol').css('left', left);
            left += $(this).outerWidth();
        });
    });
}
