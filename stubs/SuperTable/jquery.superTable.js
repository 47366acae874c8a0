/* Stand-in for superTable's jQuery plug-in, which no registry serves: $(table).toSuperTable({width, height,
   fixedCols, headerRows}), as LightPowerGridView (AllowFrozing) and LightReportViewer call it, hands each table to
   superTable() of superTable.js. */
(function ($) {
    $.fn.toSuperTable = function (options) {
        return this.each(function () { superTable(this, options || {}); });
    };
})(jQuery);
