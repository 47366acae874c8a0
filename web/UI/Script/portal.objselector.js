/* Object selector (pages derived from Belbeto.Portal.BaseSelectorPage, in a master page that implements
   Belbeto.Portal.UI.IObjectSelector). The chosen objects are kept in the hidden input with id
   "hiOutputXML" as <root><o id=".." name=".." att2=".."/>...</root>, which the master page returns as
   OutputXML. The server calls addDefualtObject(json, single) for preselected rows; grids call
   addObject(json, single) when a row is picked. json is {id, name, att2..} or an array of them. */
var $selected = [];

function addObject(json, single) {
    var items = (json instanceof Array) ? json : [json];
    if (single) $selected = [];
    for (var i = 0; i < items.length; i++) {
        var item = items[i];
        if (!item) continue;
        var found = false;
        for (var j = 0; j < $selected.length; j++) {
            if (String($selected[j].id) === String(item.id)) { $selected[j] = item; found = true; break; }
        }
        if (!found) $selected.push(item);
        if (single) break;
    }
    writeSelectorXml();
}

function addDefualtObject(json, single) {
    addObject(json, single);
}

function removeObject(id) {
    for (var i = $selected.length - 1; i >= 0; i--) {
        if (String($selected[i].id) === String(id)) $selected.splice(i, 1);
    }
    writeSelectorXml();
}

function writeSelectorXml() {
    var doc = document.implementation.createDocument('', 'root', null);
    for (var i = 0; i < $selected.length; i++) {
        var o = doc.createElement('o');
        for (var key in $selected[i]) {
            if ($selected[i].hasOwnProperty(key)) o.setAttribute(key, $selected[i][key] == null ? '' : $selected[i][key]);
        }
        doc.documentElement.appendChild(o);
    }
    var xml = new XMLSerializer().serializeToString(doc);
    var hi = document.getElementById('hiOutputXML');
    if (hi) hi.value = xml;
    return xml;
}
