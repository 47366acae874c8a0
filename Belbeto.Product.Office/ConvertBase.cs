/*
 * Sets the contract for every converter: a file kind, release of held resources, and a conversion
 * that reports success.
 */
using System;

namespace Belbeto.Product.Office
{
    public abstract class ConvertBase:IDisposable
    {
        public abstract FileType FileType { get; }

        public abstract void Dispose();

        public abstract bool ConvertFile(string SourceFileName,string ExportFileName);
    }
}
