/*
 * Turns one document into mail content: a title line, a summary line only when a summary exists,
 * and a download link built by the URL generator. The document is required at construction; the
 * generator is not checked there and is first used in FormatBody.
 */
using VelbeVik.Services.Document;
using VelbeVik.Services.Utilities.Url;
using System;
using static System.String;

namespace VelbeVik.Services.Mail
{
    public class DocumentMailAdapter : IMailComposerAdapter
    {
        private readonly DocumentItem _documentItem;
        private readonly IUrlGenerator _urlGenerator;

        public DocumentMailAdapter(DocumentItem documentItem, IUrlGenerator urlGenerator)
        {
            _urlGenerator = urlGenerator;
            _documentItem = documentItem ?? throw new ArgumentNullException(nameof(documentItem));
        }

        public string Title => _documentItem.Title;

        public string FormatBody(ITextFormatter formatter)
        {
            if (formatter == null) throw new ArgumentNullException(nameof(formatter));

            var title = formatter.WriteLine(_documentItem.Title);
            // An empty summary adds nothing, so no blank line appears between title and link.
            var summary = IsNullOrEmpty(_documentItem.Summary) ? "" : formatter.WriteLine(_documentItem.Summary);

            var url = _urlGenerator.GetDocumentDownloadUrl(_documentItem);
            // The URL serves as both link text and target; the plain-text formatter prints it
            // once, with spaces encoded.
            var link = formatter.CreateLink(url, url);

            return title + summary + link;
        }
    }
}
