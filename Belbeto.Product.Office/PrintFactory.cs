/*
 * Checks whether the default printer is Adobe PDF and, if it is not, sets an installed printer of
 * that name on a local PrintDocument.
 */
using System.Drawing.Printing;

namespace Belbeto.Product.Office
{
    public class PrintFactory
    {
        public void ListPrinter()
        {
            PrintDocument pd = new PrintDocument();
            string defaultPrinter = pd.PrinterSettings.PrinterName;
            if (defaultPrinter != "Adobe PDF")
            {
                // Names are compared exactly and case-sensitively, and the loop stops at the first
                // match.
                foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                {
                    if (printer == "Adobe PDF")
                    {
                        pd.PrinterSettings.PrinterName = "Adobe PDF";
                        break;
                    }
                }
            }
        }
    }
}
