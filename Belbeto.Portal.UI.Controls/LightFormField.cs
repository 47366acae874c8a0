/*
 * Declares a grid column bound to the EXTENDEDATTRIBUTE field that shows each row as a "流程" link
 * passing the formatted value to the client function readFormDetail.
 */
using System;

namespace Belbeto.Portal.UI.Controls
{
    public class LightFormField : LightBoundField
    {
        public const string ExAttFlag = "EXTENDEDATTRIBUTE";

        public LightFormField()
        {
            this.DataField = ExAttFlag;
            this.HeaderText = "流程";
        }

        protected override string FormatDataValue(object dataValue, bool encode)
        {
            string str = base.FormatDataValue(dataValue, encode);
            // The browser decodes &#39; back to a quote before running onclick. Adding the
            // backslash therefore turns it into \' and keeps it inside the quoted JavaScript
            // argument.
            str = str.Replace("&#39;", "\\&#39;");

            string retval = string.Format("<a onclick=\"return readFormDetail('{0}')\">流程</a>", str);

            return retval;
        }
    }
}
