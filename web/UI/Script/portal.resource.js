/* Client texts of the portal scripts (form.validator.js, portal.objselector.js), Chinese by
   default and English when the page's $appCtx.currentLan is en-us. */
var portalRes = {
    required: '请填写必填项。',
    invalid: '输入的格式不正确。',
    selectOne: '请选择一项。'
};
if (window.$appCtx && String($appCtx.currentLan).toLowerCase() === 'en-us') {
    portalRes = {
        required: 'Please fill in the required field.',
        invalid: 'The value is not in the right format.',
        selectOne: 'Please select an item.'
    };
}
