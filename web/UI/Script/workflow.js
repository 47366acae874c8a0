/* The send panel of the workflow form. BaseFormPage registers
   "var xpdlActs=…;var xpdlParts=…;var xpdlCur=…;initXpdlAct();bindActClick();": the next activities and their
   participants become check boxes in #xpdlSender (the next activities radio buttons, the first one checked, unless the
   current activity's ChoiceMode is Multiple); the checked ones are kept in the hidden field #xpdlChoice as
   <c><a id name o cm pn per><p id name oid oname gcode t punitid r/></a></c> (URI-encoded, as request validation refuses
   markup), read by XPDLExpressParser.ParseParticipantChoice. */
function xpdlEsc(s) {
    return String(s == null ? '' : s).replace(/&/g, '&amp;').replace(/"/g, '&quot;').replace(/</g, '&lt;');
}

function initXpdlAct() {
    var html = '', several = xpdlCur.ChoiceMode == 2; // UserChoiceMode.Multiple
    for (var i = 0; i < xpdlActs.length; i++) {
        html += '<div><label><input type="' + (several ? 'checkbox' : 'radio" name="xpdlAct') + '" class="xpdl-act" data-a="' + i + '"' +
            (several || i == 0 ? ' checked="checked"' : '') + ' />' + xpdlEsc(xpdlActs[i].Name) + '</label>';
        for (var j = 0; j < xpdlParts[i].length; j++) {
            html += ' <label><input type="checkbox" class="xpdl-part" data-a="' + i + '" data-p="' + j + '" checked="checked" />' + xpdlEsc(xpdlParts[i][j].Name) + '</label>';
        }
        html += '</div>';
    }
    $('#xpdlSender').html(html);
}

function xpdlChoiceXml() {
    var xml = '<c>';
    $('#xpdlSender input.xpdl-act:checked').each(function () {
        var i = $(this).attr('data-a'), a = xpdlActs[i];
        xml += '<a id="' + xpdlEsc(a.Id) + '" name="' + xpdlEsc(a.Name) + '" o="' + a.Orientation + '" cm="' + a.ChoiceMode +
            '" pn="' + xpdlEsc(a.PartName) + '" per="' + xpdlEsc(a.Performer) + '">';
        $('#xpdlSender input.xpdl-part[data-a="' + i + '"]:checked').each(function () {
            var p = xpdlParts[i][$(this).attr('data-p')];
            xml += '<p id="' + xpdlEsc(p.Id) + '" name="' + xpdlEsc(p.Name) + '" oid="' + xpdlEsc(p.OrgId) + '" oname="' + xpdlEsc(p.OrgName) +
                '" gcode="' + xpdlEsc(p.GroupCode) + '" t="' + p.Type + '" punitid="' + xpdlEsc(p.PosUnitId) + '" r="' + xpdlEsc(p.Role) + '" />';
        });
        xml += '</a>';
    });
    return xml + '</c>';
}

function bindActClick() {
    $('#xpdlSender input').click(function () { $('#xpdlChoice').val(encodeURIComponent(xpdlChoiceXml())); });
    $('#xpdlChoice').val(encodeURIComponent(xpdlChoiceXml()));
}
