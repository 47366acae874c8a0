/* Portal page helpers called by the server code of Belbeto.Portal.BasePage
   (CloseWindow, OpenerReloadAndClose, ShowMessageAndClose register "closeWindow();") and of the 016 controls
   (dialogs, selectors, the workflow column, chart tooltips). */

/* Closes the current page: a pop-up window closes itself; a page shown in a frame of the portal
   (a dialog iframe) asks its parent to close the dialog (parent.closeDialog), else goes back. */
function closeWindow() {
    try {
        if (window.parent && window.parent !== window && typeof window.parent.closeDialog === 'function') {
            window.parent.closeDialog(window);
            return;
        }
        if (window.opener || window.history.length <= 1) {
            window.close();
            return;
        }
    } catch (e) { }
    window.close();
}

/* Opens url in a frame inside a jQuery UI dialog (width × height, defaults 700 × 500). onClose(win, finished) runs
   when the dialog closes, with the frame's window: finished when the page in it closed itself (closeWindow), not
   when the dialog was shut by its close button. */
function showDivDialog(url, title, width, height, onClose) {
    var frame = $('<iframe frameborder="0" style="width:100%;height:100%;border:0"></iframe>').attr('src', url);
    var div = $('<div style="padding:0;overflow:hidden"></div>').append(frame).appendTo(document.body);
    div.dialog({
        modal: true, title: title || '', width: Number(width) || 700, height: Number(height) || 500,
        close: function () {
            if (typeof onClose === 'function') onClose(frame[0].contentWindow, div.data('finished') === true);
            div.remove();
        }
    });
    return div;
}

/* Called by closeWindow() of the page shown in a dialog's frame. */
function closeDialog(win) {
    $('iframe').each(function () {
        if (this.contentWindow === win) $(this).parent().data('finished', true).dialog('close');
    });
}

/* The old pages waited for a modal window's answer (showModalDialog). A dialog answers later: the call answers
   undefined at once; when the page in it finishes, read(win) gives the answer, the element that was clicked is
   clicked again, and the same call then answers that at once. */
var $dialogAnswer;
function answerByDialog(url, width, height, read) {
    if ($dialogAnswer !== undefined) {
        var answer = $dialogAnswer;
        $dialogAnswer = undefined;
        return answer;
    }
    var source = window.event && (window.event.target || window.event.srcElement);
    showDivDialog(url, null, width, height, function (win, finished) {
        if (!finished) return;
        $dialogAnswer = read(win);
        if ($dialogAnswer !== undefined && source) source.click();
    });
    return undefined;
}

/* A modal edit page (LightButtonField): answers its window.returnValue, or true, once the page has finished. */
function showModal(url, args, width, height) {
    return answerByDialog(url, width, height, function (win) {
        return win.returnValue === undefined ? true : win.returnValue;
    });
}

/* The parameters given to a selector page (LightObjectRefBtn): s picks one object, m several. */
function InputParamObject(singleMutiple) {
    this.SingleMutiple = singleMutiple;
}

/* Opens the selector page url (a BaseSelectorPage) for the objects kept as XML in the hidden input resultId, with
   dlgAttrs "dialogHeight:Npx;dialogWidth:Npx;...". Answers null while the dialog is open; once the page has finished,
   the chosen objects' XML (<root><o id= name= .../></root>) is stored in the input and the call answers it, with
   buildAttrJson(tag, attr): that attribute of each object, joined by commas. */
function buildSelector(resultId, param, filter, url, dlgAttrs) {
    var input = document.getElementById(resultId);
    var size = function (name) { var m = new RegExp(name + ':(\\d+)').exec(dlgAttrs || ''); return m ? Number(m[1]) : 0; };
    url += (url.indexOf('?') < 0 ? '?' : '&') + 'SingleMutiple=' + encodeURIComponent(param.SingleMutiple) +
        '&InputXML=' + encodeURIComponent(input.value) + (filter ? '&f=' + encodeURIComponent(filter) : '');
    var xml = answerByDialog(url, size('dialogWidth'), size('dialogHeight'), function (win) {
        var output = win.document.getElementById('hiOutputXML');
        return output ? output.value : undefined;
    });
    if (xml === undefined) return null;
    input.value = xml;
    return {
        xml: xml,
        buildAttrJson: function (tag, attr) {
            return $($.parseXML(xml)).find(tag).map(function () { return $(this).attr(attr); }).get().join(',');
        }
    };
}

/* The workflow column of a task list (LightFormField): the steps and people chosen when the task was sent, from the
   task's ParticipantChoice XML (<Activity Name><Participant Name/></Activity>). */
function readFormDetail(xml) {
    var list = $('<ul></ul>');
    $(xml ? $.parseXML(xml) : []).find('Activity').each(function () {
        var people = $(this).find('Participant').map(function () { return $(this).attr('Name'); }).get().join('、');
        list.append($('<li></li>').text($(this).attr('Name') + (people ? '：' + people : '')));
    });
    $('<div></div>').append(list.children().length ? list : '无').dialog({ modal: true, title: '流程', close: function () { $(this).remove(); } });
    return false;
}

/* The value of a chart point (FlotChart's plothover), in a box beside it; the chart removes #tooltip on each move. */
function showTooltip(x, y, contents) {
    $('<div id="tooltip"></div>').text(contents).css({
        position: 'absolute', display: 'none', top: y + 5, left: x + 5, border: '1px solid #fdd',
        padding: '2px', 'background-color': '#fee', opacity: 0.8
    }).appendTo(document.body).fadeIn(200);
}
