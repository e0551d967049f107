/*
 * Sharing entry points for a portfolio item, mail content with extra data, and a document given
 * either as a DocumentItem or as a LocalDocumentBO; every call is awaitable.
 */
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Document;
using System.Threading.Tasks;

namespace VelbeVik.Services.Share
{
    public interface IShareService
    {
        Task SharePortfolio(PortfolioContentBO portfolioContentBO);

        Task ShareByEmail(IMailComposerAdapter content, string additionalData);

        Task ShareDocument(DocumentItem documentItem);

        Task ShareDocument(LocalDocumentBO documentItem);
    }
}
