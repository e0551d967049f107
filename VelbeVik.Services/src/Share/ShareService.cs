/*
 * Lets a user share a portfolio item or document by handing its local file to an external app, or
 * by composing an email. Each entry point records analytics before acting: document shares and
 * email go to both the tracking service and the static analytics gateway, while portfolio shares
 * go only to the gateway. The document and portfolio paths first resolve a local copy through the
 * document service, then open its LocalPath with the Share action. A failed lookup ends the call
 * without any error.
 */
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using VelbeVik.Services.Document;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Tracking;

namespace VelbeVik.Services.Share
{
    public class ShareService : IShareService
    {
        private readonly IMailComposer _mailComposer;
        private readonly ILocalDocumentService _localDocumentService;
        private readonly IExternalAppOpener _externalAppOpener;
        private readonly ITrackingService _trackingService;

        /// <summary>
        /// Dependencies are stored as given; SharePortfolio is the only method that never uses the
        /// tracking service.
        /// </summary>
        public ShareService(IMailComposer mailComposer, ILocalDocumentService localDocumentService, IExternalAppOpener externalAppOpener, ITrackingService trackingService)
        {
            _mailComposer = mailComposer;
            _localDocumentService = localDocumentService;
            _externalAppOpener = externalAppOpener;
            _trackingService = trackingService;
        }

        public async Task SharePortfolio(PortfolioContentBO portfolioContentBO)
        {
            // Sent with an empty extra value, unlike document shares, which send the document id.
            GoogleAnalyticsGateway.TrackAction(Actions.PortfolioUserClicksOnShareButton, "");
            // Falls back to looking up by ContentKey parsed as a GUID when it is one; nothing
            // opens when neither lookup finds a local copy.
            var localDocument = _localDocumentService.GetDocument(portfolioContentBO.ContentKey, portfolioContentBO.DravevioDocumentPartId);
            if (localDocument == null && System.Guid.TryParse(portfolioContentBO.ContentKey, out var contentGuid))
            {
                localDocument = _localDocumentService.GetDocumentByGuid(contentGuid);
            }
            if (localDocument == null)
            {
                return;
            }
            await _externalAppOpener.OpenFile(localDocument.LocalPath, null, ActionType.Share);
        }

        /// <summary>
        /// additionalData is passed through unchanged as the analytics action's extra value.
        /// </summary>
        public async Task ShareByEmail(IMailComposerAdapter content, string additionalData)
        {
            _trackingService.TrackEvent(EventsToTrack.DocumentUserClicksOnEmailButtonOnTheDocument.GetDescription());
            // Both trackers fire before composing, so a click is counted even if Compose fails.
            GoogleAnalyticsGateway.TrackAction(Actions.DocumentUserClicksOnEmailButton, additionalData);
            await _mailComposer.Compose(content);
        }

        public async Task ShareDocument(DocumentItem documentItem)
        {
            _trackingService.TrackEvent(EventsToTrack.DocumentUserClicksOnShareButtonOnTheDocument.GetDescription());
            // The document id doubles as the analytics extra value. Tracking happens before the
            // lookup, so a click on a document with no local copy is still counted.
            GoogleAnalyticsGateway.TrackAction(Actions.DocumentUserClicksOnShareButton, documentItem.DravevioDocumentId);
            // The lookup needs both the document id and the part id; unlike SharePortfolio, there
            // is no GUID fallback.
            var localDocument = _localDocumentService.GetDocument(documentItem.DravevioDocumentId, documentItem.DravevioDocumentPartId);
            // No shared copy exists when the document was not downloaded, so nothing opens.
            if (localDocument == null)
            {
                return;
            }

            await _externalAppOpener.OpenFile(localDocument.LocalPath, null, ActionType.Share);
        }

        /// <summary>
        /// Unlike the DocumentItem overload, this one assumes the caller already holds a local
        /// file.
        /// </summary>
        public async Task ShareDocument(LocalDocumentBO localDocument)
        {
            _trackingService.TrackEvent(EventsToTrack.DocumentUserClicksOnShareButtonOnTheDocument.GetDescription());
            GoogleAnalyticsGateway.TrackAction(Actions.DocumentUserClicksOnShareButton, localDocument.DravevioDocumentId);
            // No lookup or null check happens here; the given LocalPath is opened as is.
            await _externalAppOpener.OpenFile(localDocument.LocalPath, null, ActionType.Share);
        }
    }
}
