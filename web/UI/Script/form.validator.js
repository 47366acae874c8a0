/* Client check of the form before it is posted (BasePage registers "if (!validateForm()) return false;" as
   the form's submit statement). A field is checked when it carries:
     req (any value)       : a value is required, as on the server (message: errmsg, or portalRes.required)
     regex="..." errmsg="" : the value, when given, must match the regular expression
                             (LightTextBox writes these two attributes).
   Shows the first message, focuses the field, and returns false when a field fails. */
function validateForm(form) {
    form = form || document.forms[0];
    if (!form) return true;
    var res = window.portalRes || {};
    var fields = form.querySelectorAll('input[req], input[regex], textarea[req], textarea[regex], select[req]');
    for (var i = 0; i < fields.length; i++) {
        var f = fields[i];
        if (f.disabled || f.type === 'hidden') continue;
        var value = f.value == null ? '' : String(f.value);
        var msg = f.getAttribute('errmsg');
        if (f.hasAttribute('req') && value.replace(/\s+/g, '') === '') {
            return validateFail(f, msg || res.required || 'required');
        }
        var regex = f.getAttribute('regex');
        if (regex && value !== '' && !(new RegExp(regex)).test(value)) {
            return validateFail(f, msg || res.invalid || 'invalid');
        }
    }
    return true;
}

function validateFail(field, msg) {
    alert(msg);
    try { field.focus(); } catch (e) { }
    return false;
}
