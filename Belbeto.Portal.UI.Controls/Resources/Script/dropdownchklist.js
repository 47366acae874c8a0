/* The search box of the DropCheckBoxList control: dropCheckBoxListSearch(listId, seekId, direction, columns) shows
   the items of the check box list listId whose text holds the search box's text, and hides the others. */
function dropCheckBoxListSearch(listId, seekId, direction, columns) {
    var text = $.trim($('#' + seekId).val()).toLowerCase();
    $('table#' + listId + ' td').each(function () {
        var cell = $(this);
        cell.toggle(text === '' || cell.find('label').text().toLowerCase().indexOf(text) >= 0);
    });
}
