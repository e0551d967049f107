/*
 * Wraps another IProductDocumentsItem and forwards its subtitle, folder flag, documents, content
 * key and product name to it. It adds a fixed selected language and its own parent link. Writes
 * through the wrapper change the wrapped item; only Parent is stored locally.
 */
using VelbeVik.Services.Document;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Documents
{
    public class LocalizedProductDocumentItem : IProductDocumentsItem
    {
        private readonly IProductDocumentsItem _inner;
        private IProductDocumentsItem _parent;

        public LocalizedProductDocumentItem(IProductDocumentsItem inner, DocumentLanguage selectedLanguage, IProductDocumentsItem parent = null)
        {
            SelectedLanguage = selectedLanguage;
            // A null inner item is rejected here, because every forwarding property would
            // otherwise fail on first use.
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));

            _parent = parent;
        }

        public DocumentLanguage SelectedLanguage { get; }



        public string Subtitle { get => _inner.Subtitle; set => _inner.Subtitle = value; }
        public bool HasSubFolders { get => _inner.HasSubFolders; set => _inner.HasSubFolders = value; }
        public IList<DocumentItem> Documents { get => _inner.Documents; set => _inner.Documents = value; }
        public string ContentKey { get => _inner.ContentKey; set => _inner.ContentKey = value; }
        public string ProductName { get => _inner.ProductName; set => _inner.ProductName = value; }
        public IProductDocumentsItem Parent { get => _parent; set => _parent = value; }
    }
}
