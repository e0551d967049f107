/*
 * Loads the ad hoc event intro from IAhEventService when navigated to and copies its title, texts
 * and image path into the inherited sticky-header properties. It also turns the event's documents
 * into DocumentItem objects through IDocumentService. Those items feed two commands: each row's
 * ShowDocumentCommand opens one document through the navigator, and ShowMoreDocumentsCommand hands
 * the whole list to the documents view. OnNavigatedTo must finish before DocumentItems and the
 * texts hold data.
 */
using System.Threading.Tasks;
using VelbeVik.SubViews.StickyHeader;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Gateways;
using VelbeVik.Navigator;
using VelbeVik.Services.AhEvents;
using VelbeVik.Services.Document;
using VelbeVik.Services.Image;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.AdHocEvent.ViewModels
{
    public class AdHocEventContentViewModel : StickyHeaderRootViewModel
    {
        private readonly INavigator _navigator;
        private readonly IAhEventService _ahEventService;
        private readonly ITrackingService _trackingService;
        private readonly IDocumentService _documentService;
        private readonly IOfflineImagesService _imageService;
        /// <summary>
        /// Resolved documents kept for ShowMoreDocumentsAction; this stays null when the intro
        /// carries no document list.
        /// </summary>
        private IList<DocumentItem> _documentItems;

        public AdHocEventContentViewModel(IAhEventService ahEventService, IOfflineImagesService offlineImagesService, 
            ITrackingService trackingService,IDocumentService documentService,INavigator navigator)
        {
            _navigator = navigator;
            _ahEventService = ahEventService;
            _trackingService = trackingService;
            _documentService = documentService;
            _imageService = offlineImagesService;

            ShowDocumentCommand = new DelegateCommand(ShowDocumentAction);
            ShowMoreDocumentsCommand = new DelegateCommand(ShowMoreDocumentsAction);
        }

        public override async Task OnNavigatedTo(object parameter)
        {
            // Set before the await, so a view that checks IsInitialized does not start a second
            // load while this one runs; it also stays true when the intro comes back null.
            IsInitialized = true;

            var eventInfo = await _ahEventService.GetEventIntro();
            if (eventInfo == null)
            {
                return;
            }
            // Landing is tracked only once an intro was actually returned.
            _trackingService.TrackEvent(EventsToTrack.AdHocEventLanding.GetDescription());
            GoogleAnalyticsGateway.TrackScreen(EventsToTrack.AdHocEventLanding.GetDescription(), "");
            Title = eventInfo.EventTitle;
            Description = eventInfo.EventText;
            Subtitle = eventInfo.EventSubTitle;
            ImagePath = _imageService.GetImagePathByConnectImageId(eventInfo.EventImageId);
            // Keeps the localized default title unless the event supplies a non-empty one.
            if (!string.IsNullOrEmpty(eventInfo.EventDocumentsTitle))
                DocumentSectionTitle = eventInfo.EventDocumentsTitle;

            if(eventInfo.EventDocuments!=null)
            {
                _documentItems = new List<DocumentItem>();
                foreach (var item in eventInfo.EventDocuments)
                {
                    // Content items the service cannot map come back null and are dropped, so the
                    // list may be shorter than EventDocuments.
                    var doc = _documentService.GetContentItemCorrespondingDocument(item, string.Empty);
                    if (doc != null)
                        _documentItems.Add(doc);
                }

                // Lazy projection: each enumeration builds new rows from _documentItems. Every row
                // shares ShowDocumentCommand with its DocumentItem as parameter, and its subtitle
                // joins the localized size label, the converted size and the localized category,
                // separated by "  |  ".
                DocumentItems = _documentItems.Select(document => new SingleLineItem
                {
                    Title = document.Title,
                    Subtitle = "Content_UpdateSize".Localize() + " " + SizeUtils.ConvertSize(document.Size) + "  |  " + DocumentCategoryNameFixer.FixCategoryName(document.DocumentKind).Localize(),
                    OpenCommand = ShowDocumentCommand,
                    CommandParameter = document,
                    Icon = SvgImageProvider.DocumentBlackIconSource,
                });
            }
        }

        public override string ViewAutomationId => "AdHocEventContentView";

        public string DocumentSectionTitle { get; set; } = "AdHoc_DocumentsSectionTitleLabel".Localize();

        public DelegateCommand ShowDocumentCommand { get; }
        public DelegateCommand ShowMoreDocumentsCommand { get; set; }
        public IEnumerable<SingleLineItem> DocumentItems { get; set; }

        private void ShowDocumentAction(object obj)
        {
            // Parameters that are not a DocumentItem, null included, do nothing.
            if (obj is DocumentItem document)
            {
                _navigator.ShowDocument(document);
            }
        }

        private async void ShowMoreDocumentsAction()
        {
            await _navigator.ShowView(NavigationTypeKey.ShowDocuments, _documentItems);
        }
    }
}
