/*
 * Holds one node of a product documents tree. A node has a content key, a product name, an
 * optional subtitle, the documents at its level and a link to its parent node.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.Document
{
    public class ProductDocumentsItem : IProductDocumentsItem
    {
        public string Subtitle { get; set; }
        public bool HasSubFolders { get; set; }
        public IList<DocumentItem> Documents { get; set; }
        public string ContentKey { get; set; }
        public string ProductName { get; set; }
        public IProductDocumentsItem Parent { get; set; }

        /// <summary>
        /// This form marks the node as having subfolders and leaves Subtitle and Documents null.
        /// </summary>
        public ProductDocumentsItem(string contentKey, string productName)
        {
            ContentKey = contentKey;
            ProductName = productName;
            HasSubFolders = true;
        }

        public ProductDocumentsItem(string contentKey, string productName, string subtitle, bool hasSubFolders, IList<DocumentItem> documents) : this(contentKey, productName)
        {
            Subtitle = subtitle;
            HasSubFolders = hasSubFolders;
            Documents = documents;
        }
    }
}
