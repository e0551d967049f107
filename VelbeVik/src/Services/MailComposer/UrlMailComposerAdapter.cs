/*
 * Supplies mail composer content for a portfolio item that is a link. The subject is the item
 * name, and the body is a single line holding a link whose text and target are both the item URL.
 */
using VelbeVik.Services.Mail;
using VelbeVik.Services.Portfolio;
using System;

namespace VelbeVik.Services.MailComposer
{
    public class UrlMailComposerAdapter : IMailComposerAdapter
    {
        private readonly PortfolioContentBO _portfolioContent;

        public UrlMailComposerAdapter(PortfolioContentBO portfolioContent)
        {
            _portfolioContent = portfolioContent;
        }

        public string Title => _portfolioContent.Name;

        public string FormatBody(ITextFormatter formatter)
        {
            if (formatter == null)
            {
                throw new ArgumentNullException("formatter");
            }

            return formatter.WriteLine(formatter.CreateLink(_portfolioContent.Url, _portfolioContent.Url));
        }
    }
}
