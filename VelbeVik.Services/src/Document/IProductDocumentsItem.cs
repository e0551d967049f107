/*
 * A node in a tree of product documents: it holds documents, a content key and names, and links
 * upward through Parent. Every property can be set.
 */
namespace VelbeVik.Services.Document
{
    using System.Collections.Generic;

    public interface IProductDocumentsItem
    {
        string Subtitle { get; set; }

        bool HasSubFolders { get; set; }

        IList<DocumentItem> Documents { get; set; }

        string ContentKey { get; set; }

        string ProductName { get; set; }
        IProductDocumentsItem Parent { get; set; }
    }
}
