/* Applies the user's settings (UserConfig.FontSize, UserConfig.SysStyle) that BasePortalPage writes as
   $fontStyle and $sysStyle: the font size goes on the body, the style as the body class "sys-<style>"
   (styles in Themes/custom/styles/sys.css). changeStyles(font, sys) applies new values at once. */
function changeStyles(fontStyle, sysStyle) {
    var body = document.body;
    if (!body) return;
    if (fontStyle) body.style.fontSize = fontStyle;
    if (sysStyle) {
        body.className = (' ' + body.className + ' ').replace(/\ssys-\S+/g, ' ').replace(/^\s+|\s+$/g, '');
        body.className = (body.className ? body.className + ' ' : '') + 'sys-' + sysStyle;
    }
}

(function () {
    function apply() { changeStyles(window.$fontStyle, window.$sysStyle); }
    if (document.readyState === 'loading') document.addEventListener('DOMContentLoaded', apply);
    else apply();
})();
