/*
 * Lists the document kinds that converters report, numbered 1 to 5, so the default value 0 matches
 * none of them.
 */
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using Visio = Microsoft.Office.Interop.Visio;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Belbeto.Product.Office
{
    public enum FileType
    {
        Text=1,
        Excel=2,
        Word=3,
        Visio=4,
        PowerPoint=5
    }
}
