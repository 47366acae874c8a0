/* Stand-in for the My97 date picker that BasePage includes: WdatePicker({el, dateFmt}) opens the jQuery UI
   date picker on the field (the one given as el, else the field of the current event), with the format
   yyyy-MM-dd (dateFmt with HH:mm keeps the time part the field has). */
function WdatePicker(opts) {
    opts = opts || {};
    var el = opts.el ? (typeof opts.el === 'string' ? document.getElementById(opts.el) : opts.el)
        : (window.event ? (window.event.target || window.event.srcElement) : null);
    if (!el || !window.jQuery || !jQuery.fn.datepicker) return;
    var $el = jQuery(el);
    if (!$el.hasClass('hasDatepicker')) {
        $el.datepicker({
            dateFormat: 'yy-mm-dd',
            onSelect: function (text) {
                var fmt = opts.dateFmt || '';
                var time = /HH:mm/.test(fmt) ? (String(this.defaultValue).match(/\s\d{2}:\d{2}/) || [' 00:00'])[0] : '';
                this.value = text + time;
            }
        });
    }
    $el.datepicker('show');
}
