using System;
using System.Collections.Generic;

namespace VelbeVik.Services.Pdf
{
    /// <summary>
    /// Pages of a document, identified by its GUID.
    /// </summary>
    public interface IPdfPageService
    {
        IEnumerable<PdfPage> Pages(Guid guid);
    }
}
