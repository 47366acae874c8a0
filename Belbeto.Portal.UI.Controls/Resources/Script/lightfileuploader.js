/* The LightFileUploader control: openLFUIframe(url, width, height, extendParam, uniqueId, draggable, beforeUpload)
   opens the upload page url (a path without "/" at its start is taken from the application's root) in a dialog,
   with extendParam's members added to its query; once the dialog closes the page posts back to the control (its
   Click), so that it shows the files now stored. beforeUpload answering false keeps the dialog shut. */
var $lfuRoot = (function () {
    var src = document.currentScript.src;
    return src.substring(0, src.indexOf('WebResource.axd'));
})();

function openLFUIframe(url, width, height, extendParam, uniqueId, draggable, beforeUpload) {
    if (beforeUpload && beforeUpload() === false) return false;
    if (!/^(\/|[a-z]+:)/i.test(url)) url = $lfuRoot + url;
    if (extendParam) url += '&' + $.param(extendParam);
    var dialog = showDivDialog(url, '上传附件', width, height, function () {
        if (window.__doPostBack) __doPostBack(uniqueId, '');
    });
    dialog.dialog('option', 'draggable', draggable == 'True');
    return false;
}
