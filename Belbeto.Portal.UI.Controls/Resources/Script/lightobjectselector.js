/* The LightObjectSelector control. The chosen objects ({id, name, other attributes}) go to the hidden inputs of
   the control: hiddenId gets their resultAttr values (joined by commas), hiXmlId their XML
   (<root><o id= name= .../></root>, the control's ResultXml); resultForControls ("clientId,attr|...") names the
   inputs that get an attribute as well; the control shows the names (or the showAttrs values). With postBack
   'True' the page then posts back to the control (its Click). */
function lightObjectSelectorSet(id, hiddenId, hiXmlId, items, resultForControls, resultAttr, showAttrs, afterSelect) {
    var join = function (attr) { return $.map(items, function (item) { return item[attr] == null ? '' : item[attr]; }).join(','); };
    var doc = $.parseXML('<root/>');
    $.each(items, function (i, item) {
        var o = doc.createElement('o');
        for (var key in item) if (item.hasOwnProperty(key)) o.setAttribute(key, item[key] == null ? '' : item[key]);
        doc.documentElement.appendChild(o);
    });
    $('#' + hiddenId).val(join(resultAttr || 'id'));
    $('#' + hiXmlId).val(items.length ? new XMLSerializer().serializeToString(doc) : '');
    var text = $.map(items, function (item) {
        return $.map((showAttrs || 'name').split(','), function (attr) { return item[attr]; }).join(' ') || item.name;
    }).join(',');
    var box = $('#' + id);
    if (box.is('input, textarea')) box.val(text); else box.text(text);
    $.each((resultForControls || '').split('|'), function (i, pair) {
        var part = pair.split(',');
        if (part.length == 2) $('#' + part[0]).val(join(part[1]));
    });
    if (afterSelect) afterSelect();
}

/* The objects of a selector page's answer (hiOutputXML of its master page). */
function lightObjectSelectorItems(xml) {
    return $(xml ? $.parseXML(xml) : []).find('o').map(function () {
        var item = {};
        $.each(this.attributes, function (i, attr) { item[attr.name] = attr.value; });
        return item;
    }).get();
}

/* A writable selector: what is typed into it is looked up, from SourceMode SelectorHandler, by url (the control's
   HandlerUrl) with flag and term, which answers a JSON array of objects; the one picked is chosen. */
function setLightObjectSelectorAutocomplete(id, hiddenId, hiXmlId, handlerFlag, doCancel, showAttrs, resultForControls, resultAttr,
    postBack, uniqueId, url, showJsonRowColName, getFilter, sourceMode, dictCode, pageCode, beforeSelect, afterSelect) {
    var label = function (item) {
        return $.map((showAttrs || 'name').split(','), function (attr) { return item[attr]; }).join(' ') || item.name;
    };
    $('#' + id).autocomplete({
        minLength: 1,
        source: function (request, response) {
            var query = { flag: handlerFlag, term: request.term, showName: showJsonRowColName };
            if (dictCode) query.dictcode = dictCode;
            if (pageCode) query.pagecode = pageCode;
            var address = getFilter ? url + encodeURIComponent(getFilter()) : url;
            $.ajax({ url: address, data: query, dataType: 'json', cache: false })
                .done(function (items) { response($.map(items || [], function (item) { return { label: label(item), value: label(item), item: item }; })); })
                .fail(function () { response([]); });
        },
        select: function (event, ui) {
            if (beforeSelect && !beforeSelect()) return false;
            lightObjectSelectorSet(id, hiddenId, hiXmlId, [ui.item.item], resultForControls, resultAttr, showAttrs, afterSelect);
            if (postBack == 'True' && window.__doPostBack) setTimeout(function () { __doPostBack(uniqueId, ''); }, 0);
            return false;
        },
        change: function (event, ui) {
            // Text cleared (or, with doCancel, text not picked from the list): the choice goes.
            if (!ui.item && ($.trim($(this).text() + $(this).val()) === '' || doCancel == 'True'))
                lightObjectSelectorSet(id, hiddenId, hiXmlId, [], resultForControls, resultAttr, showAttrs, null);
        }
    });
}

/* The selector page url in a dialog: it gets the filter (f), the objects chosen so far (InputXML), one or several
   (SingleMutiple s|m) and the dictionary or page code; the objects it answers are chosen. */
function lightObjectSelectorOpen(url, id, hiddenId, hiXmlId, beforeSelect, afterSelect, singleMutiple, getFilter, height, width,
    resultForControls, resultAttr, postBack, uniqueId, dictCode, pageCode) {
    if (beforeSelect && !beforeSelect()) return false;
    url += encodeURIComponent(getFilter ? getFilter() : '') + '&SingleMutiple=' + singleMutiple +
        '&InputXML=' + encodeURIComponent($('#' + hiXmlId).val()) +
        (dictCode ? '&dictcode=' + encodeURIComponent(dictCode) : '') + (pageCode ? '&pagecode=' + encodeURIComponent(pageCode) : '');
    showDivDialog(url, null, width, height, function (win, finished) {
        var output = finished && win.document.getElementById('hiOutputXML');
        if (!output) return;
        lightObjectSelectorSet(id, hiddenId, hiXmlId, lightObjectSelectorItems(output.value), resultForControls, resultAttr, null, afterSelect);
        if (postBack == 'True' && window.__doPostBack) __doPostBack(uniqueId || $('#' + hiddenId).attr('name').replace(/_hivalue$/, ''), '');
    });
    return false;
}

/* The select button, SelectPageMode Piror or None. */
function openLightObjectSelectorDialog(id, hiddenId, hiXmlId, beforeSelect, afterSelect, singleMutiple, getFilter, pageUrl, height, width,
    resultForControls, resultAttr, postBack, writeable, dictCode, pageCode) {
    return lightObjectSelectorOpen(pageUrl + (pageUrl.indexOf('?') < 0 ? '?' : '&') + 'f=', id, hiddenId, hiXmlId, beforeSelect, afterSelect,
        singleMutiple, getFilter, height, width, resultForControls, resultAttr, postBack, null, dictCode, pageCode);
}

/* The select button in the other modes: url already asks for the mode and ends with "f=". */
function openLightObjectSelectorIframe(id, hiddenId, hiXmlId, beforeSelect, afterSelect, singleMutiple, getFilter, url, height, width,
    resultForControls, resultAttr, postBack, uniqueId, writeable, dictCode, pageCode) {
    return lightObjectSelectorOpen(url, id, hiddenId, hiXmlId, beforeSelect, afterSelect, singleMutiple, getFilter, height, width,
        resultForControls, resultAttr, postBack, uniqueId, dictCode, pageCode);
}
