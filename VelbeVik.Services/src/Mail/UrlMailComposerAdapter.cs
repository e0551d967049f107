/*
 * Mail content for one portfolio entry: its name as the title and its URL as a single link line.
 */
using VelbeVik.Services.Portfolio;
using System;

namespace VelbeVik.Services.Mail
{
    public class UrlMailComposerAdapter : IMailComposerAdapter
    {
        private readonly PortfolioContentBO _portfolioContent;

        /// <summary>
        /// The entry must be non-null, since Title and FormatBody read from it without a check.
        /// </summary>
        public UrlMailComposerAdapter(PortfolioContentBO portfolioContent)
        {
            _portfolioContent = portfolioContent;
        }

        public string Title => _portfolioContent.Name;

        public string FormatBody(ITextFormatter formatter)
        {
            if (formatter == null) throw new ArgumentNullException(nameof(formatter));

            var link = formatter.CreateLink(_portfolioContent.Url, _portfolioContent.Url);

            return formatter.WriteLine(link);
        }
    }
}
