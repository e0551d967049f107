/*
 * Mail content for one sub-product, using its display name as the title and a body made of that
 * name plus its share URL as a link.
 */
using System;
using VelbeVik.Services.Pis;

namespace VelbeVik.Services.Mail
{
    public class SubProductMaiAdapter : IMailComposerAdapter
    {
        private readonly SubProduct _subProduct;

        public SubProductMaiAdapter(SubProduct subProduct)
        {
            _subProduct = subProduct ?? throw new ArgumentNullException(nameof(subProduct));
        }

        public string FormatTitle(ITextFormatter formatter)
        {
            var name = _subProduct.DisplayName;
            return formatter.WriteLine(name);
        }

        public string Title => _subProduct.DisplayName;
        
        public string FormatBody(ITextFormatter formatter)
        {
            if (formatter == null) throw new ArgumentNullException(nameof(formatter));

            var title = formatter.WriteLine(_subProduct.DisplayName);
            var url = _subProduct.GetSubProductShareUrl();
            var link = formatter.CreateLink(url, url);

            // The name line and the link are wrapped in one more line; in plain text a name N
            // gives N, a newline, the URL and one more newline.
            return formatter.WriteLine(title + link);
        }
    }
}
