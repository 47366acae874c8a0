/* The check column of the grids (LightCheckField): the header box ticks every row of its grid, and the ids of the
   ticked rows (each row's rowId attribute) go as a JSON array into the grid's hidden field <grid>_hiArray, which
   the server reads back as LightPowerGridView.CheckedValue. With RecordPaging, ids ticked on other pages stay. */

// The boxes of one grid: the server marks their wrappers with CheckGroupFlag=<grid id> and flag=all|check.
function lightCheckBoxes(group, flag) {
    return $('[CheckGroupFlag="' + group + '"][flag="' + flag + '"] input:checkbox');
}

// Writes the ticked rows of the grid into its hidden field.
function saveLightCheckField(group) {
    var hi = $('input:hidden[CheckGroupFlag="' + group + '"]');
    var ids = [];
    if (hi.attr('PagingFlag') === 'True' && hi.val()) ids = JSON.parse(hi.val());
    lightCheckBoxes(group, 'check').each(function () {
        var id = $(this).closest('tr').attr('rowId');
        if (id === undefined) return;
        var at = $.inArray(id, ids);
        if (this.checked && at < 0) ids.push(id);
        if (!this.checked && at >= 0) ids.splice(at, 1);
    });
    hi.val(JSON.stringify(ids));
}

// After a click: the column's client handler, then a postback when the column asks for one.
function lightCheckFieldClicked(chk, onClick, postBack, rowIndex) {
    if (typeof onClick === 'function') onClick(chk, rowIndex);
    if (typeof postBack === 'function') postBack(chk, rowIndex);
    else if (postBack) __doPostBack(chk.name, '');
}

function checkAllLightCheckField(chk, onClick, postBack) {
    var group = $(chk).parent().attr('CheckGroupFlag');
    lightCheckBoxes(group, 'check').prop('checked', chk.checked);
    saveLightCheckField(group);
    lightCheckFieldClicked(chk, onClick, postBack, -1);
}

function checkLightCheckField(chk, onClick, postBack, rowIndex) {
    var group = $(chk).parent().attr('CheckGroupFlag');
    var rows = lightCheckBoxes(group, 'check');
    lightCheckBoxes(group, 'all').prop('checked', rows.filter(':checked').length === rows.length);
    saveLightCheckField(group);
    lightCheckFieldClicked(chk, onClick, postBack, rowIndex);
}
