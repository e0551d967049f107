/*
 * Turns a ContentType key into the title, subtitle and header image of a business landing screen,
 * and for LorviRio also into a list of top-level documents and folders. OnNavigatedTo drives the
 * setup. It picks localized texts and an image id through PrepareContentModelForKey, resolves the
 * image path with the offline images service, and loads documents from the portfolio service
 * before setting IsInitialized. Each document row carries a command back into this view model:
 * folder rows open the grouped view by FolderGuid, and document rows open the document itself. The
 * "more" command opens the full LorviRio document list for the current portfolio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Document;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Image;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;

namespace VelbeVik.SubViews.Business
{
    /// <summary>
    /// Sets up a business landing screen from a ContentType. Only LorviRio loads a document
    /// list.
    /// </summary>
    public class BusinessContentViewModel : StickyHeaderRootViewModel
    {
        private readonly INavigator _navigator;
        private readonly IOfflineImagesService _offlineImagesService;
        private readonly IPortfolioService _portfolioService;
        /// <summary>
        /// Raw list from the portfolio service; DocumentItems is a projection built over it.
        /// </summary>
        private IList<DocumentItem> _documentItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessContentViewModel" /> class.
        /// </summary>
        /// <param name="offlineImagesService">The offline images service.</param>
        /// <param name="navigator">The navigator.</param>
        /// <param name="portfolioService">The portfolio service.</param>
        public BusinessContentViewModel(
            IOfflineImagesService offlineImagesService,
            INavigator navigator,
            IPortfolioService portfolioService)
        {
            _navigator = navigator;
            _offlineImagesService = offlineImagesService;
            _portfolioService = portfolioService;
            // Each command wraps one of the private handlers below, so the rows built in
            // GetDocuments can raise them without holding a reference to this view model.
            ShowDocumentCommand = new DelegateCommand(ShowDocumentAction);
            ShowMoreDocumentsCommand = new DelegateCommand(ShowMoreDocumentsAction);
            ShowGroupedDocumentsCommand = new DelegateCommand<DocumentItem>(GoToGroupedDocumentsView);
        }
        public DelegateCommand<DocumentItem> ShowGroupedDocumentsCommand { get; set; }

        public override string ViewAutomationId => "OurBusinessContentView";

        public string DocumentSectionTitle { get; set; } = "LorviRio_DocumentsSectionTitleLabel".Localize();

        /// <inheritdoc />
        /// <summary>
        /// Called when navigated to.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>System.Threading.Tasks.Task.</returns>
        public override Task OnNavigatedTo(object parameter)
        {
            // Any parameter that is not a ContentType stops setup here and returns false, with
            // IsInitialized left unchanged.
            if (!(parameter is ContentType contentTypeKey))
                return Task.FromResult(false);

            var content = PrepareContentModelForKey(contentTypeKey);
            Title = content.Title;
            Subtitle = content.Subtitle;
            SubtitleFont = FontStyleProvider.FSOurBusinessStandardSubtitle;

            // An exception from the image lookup is swallowed, so ImagePath keeps whatever value
            // it held before.
            try
            {
                ImagePath = _offlineImagesService.GetImagePathByConnectImageId(content.ConnectImageId);
            }
            catch
            {
            }
            // Only LorviRio has a documents section; OurBusiness shows text and image only.
            if (contentTypeKey == ContentType.LorviRio)
            {
                GetDocuments();
            }

            // IsInitialized is set only on this success path; the view checks it before copying
            // values.
            IsInitialized = true;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Gets the show document command.
        /// </summary>
        /// <value>The show document command.</value>
        public DelegateCommand ShowDocumentCommand { get; }

        /// <summary>
        /// Gets or sets the show more documents command.
        /// </summary>
        /// <value>
        /// The show more documents command.
        /// </value>
        public DelegateCommand ShowMoreDocumentsCommand { get; set; }

        /// <inheritdoc />
        public IEnumerable<SingleLineItem> DocumentItems { get; set; }

        /// <summary>
        /// Only OurBusiness and LorviRio produce a model, and any other key returns null. The
        /// ConnectImageId passed in is the key later handed to the offline images service.
        /// </summary>
        private BusinessContentModel PrepareContentModelForKey(ContentType key)
        {
            switch (key)
            {
                case ContentType.OurBusiness:
                    return new BusinessContentModel("OurBusiness_Title".Localize(), "OurBusiness_SmallTitle".Localize(), "asset-OurBusiness1", key);
                case ContentType.LorviRio:
                    // The analytics event is sent each time a LorviRio model is prepared, so every
                    // successful navigation to this screen is counted.
                    GoogleAnalyticsGateway.TrackAction(Actions.ViewLorviRio, "");
                    return new BusinessContentModel("LorviRio_WelcomeTitle".Localize(), "LorviRio_WelcomeDescription".Localize(), "LorviRio_landing_page", key);
            }

            return null;
        }

        private async void GoToGroupedDocumentsView(DocumentItem selectedItem)
        {
            // Items without a FolderGuid (for example, plain documents) are ignored, because the
            // grouped view needs a folder to open.
            if (selectedItem?.FolderGuid == null)
                return;

            await _navigator.ShowView(NavigationTypeKey.DocumentManagerOurBusinessItems, selectedItem.FolderGuid);
        }

        private void ShowDocumentAction(object obj)
        {
            if (!(obj is DocumentItem document))
                return;

            // The open is tracked with the document's own id before navigation starts.
            GoogleAnalyticsGateway.TrackAction(Actions.ShowDocsTaken, document.DravevioDocumentId);
            _navigator.ShowDocument(document);
        }

        private async void ShowMoreDocumentsAction()
        {
            // Nothing happens when there is no LorviRio portfolio or it has no Gid. The Tuple's
            // false flag is passed through to the documents view unchanged.
            var currentPortfolioGid = _portfolioService.GetLorviRioPortfolio()?.Gid;

            if (currentPortfolioGid != null)
            {
                await _navigator.ShowView(NavigationTypeKey.LorviRioDocuments, new Tuple<Guid, bool>(currentPortfolioGid.Value, false));
            }
        }

        private void GetDocuments()
        {
            _documentItems = _portfolioService.GetLorviRioDocuments();

            // On a null or empty list, DocumentItems keeps its previous value, which starts as
            // null.
            if (_documentItems == null || _documentItems.Count <= 0)
                return;

            // Select and Where are lazy, so DocumentItems is a deferred query. Each enumeration
            // re-reads _documentItems and creates new SingleLineItem objects.
            DocumentItems = _documentItems.Select(document =>
            {
                if (document.DocumentKind == "Folder")
                {
                    // Only root items are listed. A folder or document whose ParentGuid is set to
                    // a non-empty Guid maps to null and is filtered out below.
                    if (document.ParentGuid != null && document.ParentGuid != Guid.Empty)
                        return null;

                    return new SingleLineItem
                    {
                        Title = document.Title,
                        OpenCommand = ShowGroupedDocumentsCommand,
                        CommandParameter = document,
                        Icon = SvgImageProvider.DocumentFolderIconSource
                    };
                }

                if (document.ParentGuid != null && document.ParentGuid != Guid.Empty)
                    return null;

                // The subtitle joins a localized size label, the converted size and the localized
                // category name. For example, "Size 2 MB  |  PDF" if those are the localized and
                // converted values.
                return new SingleLineItem
                {
                    Title = document.Title,
                    Subtitle = "Content_UpdateSize".Localize() + " " + SizeUtils.ConvertSize(document.Size) + "  |  " + DocumentCategoryNameFixer.FixCategoryName(document.DocumentKind).Localize(),
                    OpenCommand = ShowDocumentCommand,
                    CommandParameter = document,
                    Icon = SvgImageProvider.DocumentBlackIconSource
                };
            }).Where(a => a != null);
        }
    }
}
