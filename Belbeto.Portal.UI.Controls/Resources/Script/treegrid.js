/* The tree grid (TreeGridView): the first cell of each row holds <div level="n">, and a row with children an
   <img class="TreeGrid_btn" sid="<div id>" TreeId="<grid id>">. A click on that button hides the rows below it of
   a deeper level (the icon becomes treeGridPlus) or shows them again (treeGridMinus), keeping the branches
   beneath that are closed themselves. */
function initTreeGrid() {
    $('img.TreeGrid_btn').unbind('click.treegrid').bind('click.treegrid', function () {
        var open = $(this).attr('bc') !== 'f';
        $(this).attr('bc', open ? 'f' : 't').attr('src', open ? treeGridPlus : treeGridMinus);
        var row = $(this).closest('tr');
        var level = parseInt(row.find('div[level]').first().attr('level'), 10);
        var closedBelow = null; // the level of a closed branch whose rows stay hidden
        row.nextAll('tr').each(function () {
            var div = $(this).find('div[level]').first();
            if (!div.length) return false;
            var n = parseInt(div.attr('level'), 10);
            if (n <= level) return false;
            if (open) { $(this).hide(); return; }
            if (closedBelow !== null && n > closedBelow) return;
            closedBelow = null;
            $(this).show();
            if (div.find('img.TreeGrid_btn').attr('bc') === 'f') closedBelow = n;
        });
    });
}
