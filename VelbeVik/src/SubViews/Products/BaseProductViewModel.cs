/*
 * Serves as the shared view model for product-style content pages. OnNavigatedTo takes the
 * NavigationElement passed in and stores it in Element. From its ContentItem it fills the document
 * highlights, case studies, web links, extra link, trainings and tools, then derives the "has
 * more" flags and the entries of the show-more context menu. Most commands read Element and
 * ProductCid afterwards, so they depend on OnNavigatedTo having run first. Partners load only when
 * LoadPartnersCommand runs, and eFinder shortcut visibility is searched in the background and
 * reported through a weak event. Two per-user visibility switches are read from app config once,
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common;
using DRAVEVIO.DRASALIN.Common.Helper;
using DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics;
using Xamarin.Forms;
using Newtonsoft.Json;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Controls.PopOutMenu.InflationStrategies;
using VelbeVik.Controls.PopoutMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Document;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Jira;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Partner;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Product;
using VelbeVik.Services.Share;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Training;
using VelbeVik.Services.Tools;
using VelbeVik.Services.Tracking;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.TaskManager;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Services.Mail;
using VelbeVik.Services.Image;
using VelbeVik.Services.EFinder;
using VelbeVik.Services.Utilities.Url;
using System.Collections.ObjectModel;
using VelbeVik.SubViews.EFinder;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.Products.Partners;
using VelbeVik.SubViews.Settings;
using VelbeVik.SubViews.Tools;
using VelbeVik.SubViews.Trainings;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.Services.Search;
using VelbeVik.Utilities.Image;
using VelbeVik.Services.Authentication;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;
using CancellationToken = System.Threading.CancellationToken;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using VelbeVik.Services.Location;
using VelbeVik.Services.Phone;
using VelbeVik.Utilities;

namespace VelbeVik.SubViews.Products
{
    /// <summary>
    /// Abstract base for product-style pages. Derived view models can override OnNavigatedTo,
    /// OnBackAsync and ShowMoreDocumentsAction, and can set Description and Highlights themselves.
    /// </summary>
    public abstract class BaseProductViewModel : ViewModelBase, INavigable, IBackable
    {
        /// <summary>
        /// These protected services are shared with derived view models, while the private services
        /// below are used only inside this class.
        /// </summary>
        protected readonly INavigator Navigator;
        protected readonly ITrackingService TrackingService;
        protected readonly IUserCurrentSettings UserCurrentSettings;
        protected readonly IDocumentService DocumentService;
        protected readonly IStickyHeaderNavigator StickyHeaderNavigator;

        private readonly IJiraService _jiraService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IPartnerService _partnerService;
        private readonly ILocationService _locationService;
        private readonly ITrainingService _trainingService;
        private readonly IOfflineImagesService _offlineImagesService;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IEFinderService _efinderService;
        private readonly INavigationElementService _navigationElementService;
        private readonly IPhoneService _phoneService;
        private readonly IMailManager _mailManager;

        private IEnumerable<PartnerViewItem> _partners;
        /// <summary>
        /// Holds the full partner list as returned by the service. Partners exposes at most five of
        /// these, and ShowMorePartnersAction passes this whole list on.
        /// </summary>
        private IEnumerable<Partner> _partnersDto;
        /// <summary>
        /// Kept from InitializeTrainings so that MoreTrainingsClickedAction can show every training
        /// for the product, not only the first five held in Trainings.
        /// </summary>
        private IEnumerable<TrainingItem> _trainingItems;
        /// <summary>
        /// Entries of the show-more menu, appended by SetShowMoreContextMenuItems and handed to the
        /// popup by ShowMoreContextMenuAction.
        /// </summary>
        private readonly List<ShowMoreContextMenuItem> _items = new List<ShowMoreContextMenuItem>();

        private bool _isShowMoreContextMenuVisible;

        /// <summary>
        /// Content types for which the report-content menu entry may appear.
        /// ShowReportContentButton also requires an internal login.
        /// </summary>
        private readonly List<ContentType> _typesWithReportContentOption = new List<ContentType>
        {
            ContentType.Branch,
            ContentType.Product,
            ContentType.Range,
            ContentType.SystemPackage,
            ContentType.Marketing,
            ContentType.Campaign,
            ContentType.Application
        };

        /// <summary>
        /// Stores the services and builds every command up front, so that bindings never see a null
        /// command. DetermineShowUserControlVisibility runs last and reads app config before any
        /// navigation has happened.
        /// </summary>
        protected BaseProductViewModel(INavigator navigator,
            IStickyHeaderNavigator stickyHeaderNavigator,
            INavigationElementService navigationElementService,
            IDocumentService documentService,
            IUserCurrentSettings userCurrentSettings,
            IUrlGenerator urlGenerator,
            IShareService shareService,
            IPartnerService partnerService,
            ILocationService locationService,
            ITrainingService trainingService,
            ITrackingService trackingService,
            IAuthenticationManager authenticationManager,
            IOfflineImagesService offlineImagesService,
            IJiraService jiraService,
            IEFinderService eFinderService,
            IMailManager mailManager,
            IPhoneService phoneService)
        {
            Navigator = navigator;
            TrackingService = trackingService;
            DocumentService = documentService;
            UserCurrentSettings = userCurrentSettings;
            StickyHeaderNavigator = stickyHeaderNavigator;
            _jiraService = jiraService;
            _urlGenerator = urlGenerator;
            _partnerService = partnerService;
            _locationService = locationService;
            _trainingService = trainingService;
            _offlineImagesService = offlineImagesService;
            _authenticationManager = authenticationManager;
            _navigationElementService = navigationElementService;
            _efinderService = eFinderService;
            _mailManager = mailManager;
            _phoneService = phoneService;

            // The share service is captured by this lambda and not kept in a field. The mail
            // adapter is built when the command runs, so it uses whatever Element and ProductCid
            // hold at that moment.
            ShareCommand =
                new DelegateCommand(async () =>
                {
                    await
                        shareService.ShareByEmail(
                            new NavigationElementMailAdapter(Element, _navigationElementService), ProductCid);
                });
            AddToFavoritesCommand = new DelegateCommand(() =>
            {
            });

            AddToPortfolioCommand = new DelegateCommand(AddToPortfolioAction);

            ShowMoreDocumentsCommand = new DelegateCommand(ShowMoreDocumentsAction);

            ShowDocumentCommand = new DelegateCommand(ShowDocumentAction);

            GoToEFinderCommand = new DelegateCommand(GoToEFinderAction);

            ShowTrainingCommand = new DelegateCommand(ShowTrainingAction);

            OpenLinkCommand = new DelegateCommand<string>(OpenLinkAction);

            ReportContentCommand = new DelegateCommand(ReportContentAction);

            ConfigureProductCommand = new DelegateCommand(ConfigureProductAction);

            // Partners are loaded only when this command executes, not during OnNavigatedTo. The
            // lambdas await the Task-returning methods so they fit the parameterless command
            // delegate.
            LoadPartnersCommand = new DelegateCommand(async () => await LoadPartners());
            ShowPartnersMapCommand = new DelegateCommand(ShowPartnersMapAction);
            ShowMorePartnersCommand = new DelegateCommand(async () => await ShowMorePartnersAction());
            ShowMoreTrainingsCommand = new DelegateCommand(async () => await MoreTrainingsClickedAction());
            ShowMoreToolsCommand = new DelegateCommand(async () => await MoreToolsClickedAction());
            // The command parameter is the ToolItem bound to the tapped tool row.
            ShowToolCommand = new DelegateCommand<ToolItem>(async (tool) => await ShowToolAction(tool));
            // The tapped visual element is passed through to the popup manager together with the
            // menu entries.
            ShowMoreContextMenuCommand = new DelegateCommand<VisualElement>(ShowMoreContextMenuAction);
            CloseShowMoreMenuContextCommand = new DelegateCommand(CloseShowMoreContextMenuAction);
            DetermineShowUserControlVisibility();
        }

        #region Commands
        public DelegateCommand OpenLinkCommand { get; }
        public DelegateCommand ReportContentCommand { get; }
        public DelegateCommand ShowDocumentCommand { get; }
        public DelegateCommand ShowTrainingCommand { get; }
        public DelegateCommand ShareCommand { get; }
        public DelegateCommand AddToFavoritesCommand { get; }
        public DelegateCommand AddToPortfolioCommand { get; }
        public DelegateCommand ShowMoreDocumentsCommand { get; }
        public DelegateCommand ConfigureProductCommand { get; }
        public DelegateCommand GoToEFinderCommand { get; }

        public DelegateCommand LoadPartnersCommand { get; }
        public DelegateCommand ShowPartnersMapCommand { get; }
        public DelegateCommand ShowMorePartnersCommand { get; }

        public DelegateCommand ShowMoreTrainingsCommand { get; }
        public DelegateCommand ShowMoreToolsCommand { get; }
        public DelegateCommand ShowToolCommand { get; }
        public DelegateCommand<VisualElement> ShowMoreContextMenuCommand { get; }
        public DelegateCommand CloseShowMoreMenuContextCommand { get; }
        #endregion

        #region BaseProperties

        public string Description { get; protected set; }
        public bool CanShare { get; private set; }
        public NavigationElement Element { get; private set; }
        public IEnumerable<SingleLineItem> Highlights { get; protected set; }
        public IEnumerable<SingleLineItem> CaseStudies { get; private set; }
        public IEnumerable<SingleLineItem> WebLinks { get; private set; }
        public IEnumerable<SingleLineItem> Trainings { get; private set; }
        public IEnumerable<ToolItem> Tools { get; private set; }
        public int DocumentsCount { get; private set; }
        public int TrainingsCount { get; private set; }
        /// <summary>
        /// Fixed number of trainings shown inline. SetHasMoreTrainings compares TrainingsCount
        /// against it.
        /// </summary>
        public int TrainingsToShowCount { get; } = 5;

        public bool HasMoreDocuments { get; private set; }
        public bool HasMorePartners { get; private set; }
        public bool HasMoreTrainings { get; private set; }

        /// <summary>
        /// Handlers are registered weakly under this event name. LoadEFinderShortcutVisibility
        /// raises the event with true when the eFinder search for ProductCid returned any result;
        /// remove unsubscribes by the handler's target object.
        /// </summary>
        public event EventHandler<bool> EFinderVisibilityChanged
        {
            add => WeakEventManager.WeakSubscribe<bool>(value, "EFinderVisibilityChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "EFinderVisibilityChanged");
        }
        public bool IsInSales => Navigator.IsInSales;

        public bool EConfigButtonVisible { get; set; }
        public bool OurSolutionVisible { get; set; }
        public bool ShowFeaturesVisible { get; set; }
        /// <summary>
        /// Key of the current content item. It stays null until OnNavigatedTo sets an Element that
        /// has a content item.
        /// </summary>
        public string ProductCid => Element?.ContentItem?.Key;
        public string ExtraWebLink { get; set; }
        protected bool IsProductCidKnown => ProductCid != null;
        /// <summary>
        /// True when the user's country matches CN according to LocalizationUtil. It gates the
        /// open-in-browser menu entry.
        /// </summary>
        public bool IsChina => LocalizationUtil.CompareToString(Countries.CN, UserCurrentSettings.Country);

        #endregion BaseProperties

        #region Navigation methods

        /// <summary>
        /// Runs as fire-and-forget from a partner's e-mail command. It opens the mail composer with
        /// that single address and a fixed subject, leaving the other fields null.
        /// </summary>
        private async void SendEmailAction(string email)
        {
            await _mailManager.ComposeMail(new[] { email }, null, "VelbeVik Request", null, null);
        }

        /// <summary>
        /// The partner's phone string is sanitized by PhoneHelper before it is dialed.
        /// </summary>
        private void CallAction(string phone)
        {
            var sanitizedNumber = PhoneHelper.SanitizeNumber(phone);
            _phoneService.DialNumber(sanitizedNumber);
        }

        /// <summary>
        /// Marks the menu as visible before it is shown, so that a later set to false through
        /// IsShowMoreContextMenuVisible closes the popup.
        /// </summary>
        private void ShowMoreContextMenuAction(VisualElement visualElement)
        {
            IsShowMoreContextMenuVisible = true;
            ShowMorePopOutContext context = new ShowMorePopOutContext {MenuItems = _items};
            PopupManager.DisplayShowMoreContextMenu(context, visualElement);
        }

        /// <summary>
        /// The order of the checks below is the order of the menu entries. This method reads
        /// EConfigButtonVisible, CanShare, ExtraWebLink and Element, so OnNavigatedTo calls it only
        /// after all of those are set.
        /// </summary>
        private void SetShowMoreContextMenuItems()
        {
            if(EConfigButtonVisible)
            {
                _items.Add(new ShowMoreContextMenuItem
                {
                    Name = "ActionArea_ConfigureProduct".Localize(),
                    Command = ConfigureProductCommand
                });
            }

            if(CanShare)
            {
                _items.Add(new ShowMoreContextMenuItem
                {
                    Name = "ActionArea_Share".Localize(),
                    Command = ShareCommand
                });
            }
            // Navigation in the sales area hides the add-to-portfolio entry.
            if(!IsInSales)
            {
                _items.Add(new ShowMoreContextMenuItem
                {
                    Name = "ActionArea_AddToPortfolio".Localize(),
                    Command = AddToPortfolioCommand
                });
            }

            // The open-in-browser entry appears only for China and only when the element has a
            // non-empty content link, which is passed as the command parameter.
            if(IsChina && !string.IsNullOrEmpty(Element.ContentLink))
            {
                _items.Add(new ShowMoreContextMenuItem
                {
                    Name = "ActionArea_OpenInBrowser".Localize(),
                    Command = OpenLinkCommand,
                    CommandParameter = Element.ContentLink
                });
            }

            // InitExtraLinks sets ExtraWebLink to an empty string when the user's country is not
            // listed, so no entry is added in that case.
            if(!string.IsNullOrEmpty(ExtraWebLink))
            {
                _items.Add(new ShowMoreContextMenuItem
                {
                    Name = "ActionArea_ExtraLink".Localize(),
                    Command = OpenLinkCommand,
                    CommandParameter = ExtraWebLink
                });
            }

            if (ShowReportContentButton)
            {
                _items.Add(new ShowMoreContextMenuItem
                {
                    Name = "ActionArea_ReportContent".Localize(),
                    Command = ReportContentCommand
                });
            }


        }

        /// <summary>
        /// Setting the flag to false closes the popup through the setter when the menu was open.
        /// The explicit close below also runs when the flag was already false.
        /// </summary>
        private void CloseShowMoreContextMenuAction()
        {
            IsShowMoreContextMenuVisible = false;
            PopupManager.CloseNotification();
        }

        /// <summary>
        /// Null or empty URLs are ignored. Case studies, web links and the menu entries all reuse
        /// this command, passing their own URL strings.
        /// </summary>
        private void OpenLinkAction(string url)
        {
            if(string.IsNullOrEmpty(url))
            {
                return;
            }

            Navigator.ShowBrowser(url, true);
        }

        /// <summary>
        /// Both conditions are required: the content type must be in _typesWithReportContentOption,
        /// and the static gateway must report an internal login. The getter reads
        /// Element.ContentItem, so it is only meaningful after navigation.
        /// </summary>
        public bool ShowReportContentButton
        {
            get
            {
                return _typesWithReportContentOption.Any(type => type == Element.ContentItem.Type) &&
                       DRAVEVIO.DRASALIN.Common.Gateways.AuthenticationManagerGateway.IsLoggedInternal;
            }
        }

        /// <summary>
        /// Shows the report form full screen. Its close command dismisses the form, and a filled-in
        /// form is passed to SendReportContentAction.
        /// </summary>
        private async void ReportContentAction()
        {
            ReportContentFormContext reportform = new ReportContentFormContext
            {
                CloseCommand = new DelegateCommand(() =>
                {
                    PopupManager.CloseNotification();
                }),

                FormFilledCommand = new DelegateCommand<ContactFormData>(SendReportContentAction)
            };

            await PopupManager.DisplayPopOut<ReportContentFormContext, FullscreenInflationStrategy>(reportform);
        }

        /// <summary>
        /// Sends the element title, product key, entered details, country and language to the Jira
        /// service. On success the form is closed first and the success alert is shown; on failure
        /// the form stays open behind the failure alert.
        /// </summary>
        private async void SendReportContentAction(ContactFormData obj)
        {
            var sucess = await _jiraService.SendReportContentToJira(Element.Title, ProductCid, obj.Details, UserCurrentSettings?.Country, UserCurrentSettings?.Language);
            if (sucess)
            {
                PopupManager.CloseNotification();
            }

            await PopupManager.DisplaySimpleAlert((sucess) ? "ReportContent_Success_Message".Localize() : "ReportContent_Failure_Message".Localize());
        }

        /// <summary>
        /// The parameter must be a DocumentItem, as set by both highlight builders; the cast throws
        /// for any other type. The download is tracked before the document opens.
        /// </summary>
        private void ShowDocumentAction(object obj)
        {
            var document = (DocumentItem)obj;
            GoogleAnalyticsGateway.TrackAction(Actions.DownloadProductsFromSeeMoreView, document.DravevioDocumentId);
            Navigator.ShowDocument(document, false);
        }

        /// <summary>
        /// The command parameter is ignored. Navigation uses the current ProductCid.
        /// </summary>
        private void GoToEFinderAction(object obj)
        {
            Navigator.ShowView(NavigationTypeKey.RangeInfo, ProductCid);
        }

        /// <summary>
        /// The parameter must be the TrainingItem set as CommandParameter in InitializeTrainings.
        /// </summary>
        private void ShowTrainingAction(object obj)
        {
            var training = (TrainingItem)obj;
            Navigator.ShowModal(NavigationTypeKey.TrainingMap, training);
        }

        /// <summary>
        /// Virtual so that derived pages can open a different list. By default it opens the
        /// documents view for the content item's key and title.
        /// </summary>
        protected virtual async void ShowMoreDocumentsAction()
        {
            ContentItem itemContentItem = Element.ContentItem;
            var productDocuments = new ProductDocumentsItem(itemContentItem.Key, itemContentItem.Title);
            await Navigator.ShowView(NavigationTypeKey.DocumentsView, productDocuments);
        }

        /// <summary>
        /// Tracks the action in both the tracking service and Google Analytics before navigating.
        /// The portfolio entry is built with no id, the content item's title and key, and the type
        /// Product whatever type the element actually has.
        /// </summary>
        private async void AddToPortfolioAction()
        {
            ContentItem itemContentItem = Element.ContentItem;
            TrackingService.TrackEvent(EventsToTrack.AddProductToPortfolio.GetDescription());
            GoogleAnalyticsGateway.TrackAction(Actions.AddProductToPortfolio, itemContentItem.Title);
            await Navigator.ShowView(NavigationTypeKey.MySelectionAdd,
                new MySelectionViewParameter(
                    new PortfolioContentBO(default(int?), itemContentItem.Title, itemContentItem.Key, default(LinkedItemType), false, false, default(PortfolioKind), ContentType.Product, false)));
        }
        #endregion Navigation methods

        /// <summary>
        /// Returns a false result and does nothing else when the parameter is not a
        /// NavigationElement. Order matters here: highlights set DocumentsCount before
        /// SetHasMoreDocuments, trainings set TrainingsCount before SetHasMoreTrainings, and the
        /// e-configure flag, extra link and CanShare are set before the menu is built.
        /// </summary>
        public virtual Task OnNavigatedTo(object parameter)
        {
            Element = parameter as NavigationElement;
            if(Element == null)
            {
                return Task.FromResult(false);
            }

            // Sub items are filled only when they are null or empty, so an element that already
            // has sub items keeps them.
            if(Element.SubItems == null || !Element.SubItems.Any())
            {
                _navigationElementService.FillSubItems(Element);
            }

            InitHighlightsFromContent();
            DetermineEConfigButtonVisibility();

            // Case studies and web links are built only for marketing-style content. For other
            // types CaseStudies and WebLinks keep their previous values.
            if(Element.ContentItem.Type == ContentType.Marketing ||
               Element.ContentItem.Type == ContentType.Campaign ||
               Element.ContentItem.Type == ContentType.MarketingDocuments)
            {
                InitCaseStudies();
                InitWebLinks();
            }

            InitExtraLinks();
            InitializeTrainings();
            InitializeTools();
            SetHasMoreDocuments();
            SetHasMoreTrainings();
            // Sharing is allowed for every content type except MarketingDocuments.
            CanShare = Element.ContentItem.Type != ContentType.MarketingDocuments;
            SetShowMoreContextMenuItems();


            // The eFinder lookup is started on the task manager, so navigation returns without
            // waiting for the search.
            TaskManager.Run(LoadEFinderShortcutVisibility);
            return Task.FromResult(true);
        }

        /// <summary>
        /// No search runs when ProductCid is null or empty. A null response counts as no results,
        /// which raises the event with false.
        /// </summary>
        private async void LoadEFinderShortcutVisibility()
        {
            if (!string.IsNullOrEmpty(ProductCid))
            {
                var eFinderResponse = await _efinderService.Search(new List<string>() { ProductCid });

                WeakEventManager.InvokeHandlers<bool>("EFinderVisibilityChanged", this, eFinderResponse?.Any() ?? false);
            }
        }


        /// <summary>
        /// Outside the sticky header, under the "myProducts" root, or for Product content, "more
        /// documents" is always offered. Otherwise it is offered only above five documents: a
        /// DocumentsCount of 6 gives true and 5 gives false.
        /// </summary>
        private void SetHasMoreDocuments()
        {
            if(!Navigator.InStickyHeader || StickyHeaderNavigator.CurrentRootName == "myProducts" ||
               Element.ContentItem.Type == ContentType.Product)
            {
                HasMoreDocuments = true;
                return;
            }

            HasMoreDocuments = DocumentsCount > 5;
        }

        /// <summary>
        /// With the limit of 5, eight trainings give true and exactly five give false.
        /// </summary>
        private void SetHasMoreTrainings()
        {
            HasMoreTrainings = TrainingsCount > TrainingsToShowCount;
        }

        /// <summary>
        /// Loads the trainings for ProductCid inside a unit of work that is disposed at the end.
        /// All of them are kept in _trainingItems, while Trainings exposes only the first five
        /// rows. For example, eight trainings give a TrainingsCount of 8 and five visible rows,
        /// each of which opens ShowTrainingCommand with its own training.
        /// </summary>
        private void InitializeTrainings()
        {
            using(var unitOfWork = UnitOfWorkFactory.Create())
            {
                var trainingItemRepository = new TrainingItemRepository(unitOfWork);
                _trainingItems = trainingItemRepository.GetTrainingsByProductCid(ProductCid);
                _trainingService.GetUserTraining();

                var items = _trainingItems.Select(training =>
                                         new SingleLineItem
                                         {
                                             Title = training.Title,
                                             LinkText = "Trainings_Register".Localize(),
                                             OpenCommand = ShowTrainingCommand,
                                             CommandParameter = training,
                                             Icon = SvgImageProvider.TrainingIcon
                                         })
                                     .ToList();
                TrainingsCount = items.Count;
                Trainings = items.Take(TrainingsToShowCount);
            }
        }

        /// <summary>
        /// Tools are loaded only when the product key is known; otherwise Tools keeps its previous
        /// value. The repository is queried for the current runtime platform.
        /// </summary>
        private void InitializeTools()
        {
            if(ProductCid != null)
            {
                using (var unitOfWork = UnitOfWorkFactory.Create())
                {
                    var toolsRepository = new ToolItemRepository(unitOfWork, Device.RuntimePlatform);
                    var toolItems = toolsRepository.GetAllToolsForProductCid(ProductCid).ToList();
                    foreach (var tool in toolItems)
                    {
                        // Each tool's image URL is replaced by the path that the offline image
                        // service returns for it.
                        tool.ImageUrl = _offlineImagesService.GetImagePathFor(tool);
                    }
                    // Tools marked internal are removed unless an internal user is logged in.
                    if (!_authenticationManager.IsInternalUserLoggedIn)
                    {
                        toolItems.RemoveAll(e => e.IsInternal);
                    }

                    // OrderBy is deferred, so the sort by SortOrder is applied each time Tools is
                    // enumerated.
                    Tools = toolItems.OrderBy(item => item.SortOrder);
                }
            }
        }

        /// <summary>
        /// Each case study string serves both as the row title and as the link it opens. A null or
        /// empty array leaves CaseStudies unchanged.
        /// </summary>
        private void InitCaseStudies()
        {
            var caseStudies = Element.ContentItem.ApplicationDetails.Casestudies;
            if(caseStudies == null || caseStudies.Length == 0)
            {
                return;
            }

            var items = new List<SingleLineItem>();
            foreach(var caseStudy in caseStudies)
            {
                items.Add(new SingleLineItem
                {
                    Title = caseStudy,
                    OpenCommand = OpenLinkCommand,
                    CommandParameter = caseStudy,
                    Icon = SvgImageProvider.DocumentBlackIconSource
                });
            }

            CaseStudies = items;
        }

        /// <summary>
        /// Empty entries are skipped. Titles are made readable by UrlToFriendlyName, while the raw
        /// link is what OpenLinkCommand receives.
        /// </summary>
        private void InitWebLinks()
        {
            var webLinks = Element.ContentItem.ApplicationDetails.Weblinks;
            if(webLinks == null || webLinks.Length == 0)
            {
                return;
            }

            var items = new List<SingleLineItem>();
            foreach(var webLink in webLinks)
            {
                if(string.IsNullOrEmpty(webLink))
                {
                    continue;
                }

                items.Add(new SingleLineItem
                {
                    Title = UrlToFriendlyName(webLink),
                    OpenCommand = OpenLinkCommand,
                    CommandParameter = webLink,
                    Icon = SvgImageProvider.DocumentBlackIconSource
                });
            }

            WebLinks = items;
        }

        /// <summary>
        /// A product-details extra link takes precedence over one in the application details.
        /// Without a usable link, ExtraWebLink is left as it was.
        /// </summary>
        private void InitExtraLinks()
        {
            var extraLink = Element.ContentItem?.ProductDetails?.ExtraLink ??
                            Element.ContentItem?.ApplicationDetails?.ExtraLink;
            if(extraLink == null || string.IsNullOrEmpty(extraLink.WebLinkCountries) ||
               string.IsNullOrEmpty(extraLink.ExtraLink))
            {
                return;
            }

            // WebLinkCountries is split on commas and each part is compared exactly, without
            // trimming. "DE,FR" with country "FR" yields the link, while country "IT" yields an
            // empty string, which keeps the menu entry hidden.
            var countries = extraLink.WebLinkCountries.Split(',');
            ExtraWebLink = countries.Any(c => c == UserCurrentSettings.Country) ? extraLink.ExtraLink : string.Empty;
        }

        /// <summary>
        /// Builds a title from the last path segment by turning dashes into spaces, removing
        /// slashes and capitalizing the first letter, so "smart-home-guide/" becomes "Smart home
        /// guide". The string must be an absolute URI, because new Uri throws for a relative one.
        /// </summary>
        private string UrlToFriendlyName(string url)
        {
            if(string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            var uri = new Uri(url);
            var lastSegment = uri.Segments.Last()
                                 .Replace('-', ' ')
                                 .Replace("/", "");

            return FirstUpper(lastSegment);
        }

        /// <summary>
        /// Only the first character is upper-cased, using the current culture; the rest of the
        /// string is returned unchanged.
        /// </summary>
        private string FirstUpper(string s)
        {
            if(string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// The document ids in the application details drive the highlights. Without any ids, the
        /// summary-based path is used instead.
        /// </summary>
        private void InitHighlightsFromContent()
        {
            string[] documentIds = Element.ContentItem.ApplicationDetails?.Documents;
            if(documentIds == null || documentIds.Length == 0)
            {
                InitHighlightsFromHardcodedList();
                return;
            }

            // DocumentsCount counts every id, including ids whose document cannot be resolved and
            // is skipped below. The count can therefore exceed the number of highlight rows.
            DocumentsCount = documentIds.Length;

            var highlights = new List<SingleLineItem>();
            foreach(var documentId in documentIds)
            {
                var document = DocumentService.GetContentItemCorrespondingDocument(documentId, string.Empty, false);
                if(document != null)
                {
                    highlights.Add(new SingleLineItem
                    {
                        Title = document.Title,
                        Subtitle = "Content_UpdateSize".Localize() + " " + SizeUtils.ConvertSize(document.Size) + "  |  " +
                                   DocumentCategoryNameFixer.FixCategoryName(document.DocumentKind).Localize(),
                        OpenCommand = ShowDocumentCommand,
                        CommandParameter = document,
                        Icon = SvgImageProvider.DocumentBlackIconSource
                    });
                }
            }

            Highlights = highlights;
        }

        /// <summary>
        /// Product content uses the product-specific summary, and every other type uses the generic
        /// one; both use the user's language. Documents in the Clips category get the video icon
        /// instead of the document icon.
        /// </summary>
        private void InitHighlightsFromHardcodedList()
        {
            DocumentsSummary documentsSummary =
                Element.ContentItem.Type == ContentType.Product
                    ? DocumentService.GetDocumentsSummaryForProductContent(Element.ContentItem,
                        UserCurrentSettings.Language)
                    : DocumentService.GetDocumentsSummaryForContent(Element.ContentItem, UserCurrentSettings.Language);

            DocumentsCount = documentsSummary.DocumentsCount;
            Highlights = documentsSummary.HighlightedDocuments.Select(document => new SingleLineItem
            {
                Title = document.Title,
                Subtitle = "Content_UpdateSize".Localize() + " " + SizeUtils.ConvertSize(document.Size) + "  |  " +
                           DocumentCategoryNameFixer.FixCategoryName(document.DocumentKind).Localize(),
                OpenCommand = ShowDocumentCommand,
                CommandParameter = document,
                Icon = document.Category == DocumentCategory.Clips ? SvgImageProvider.DocumentVideoAvailableOffline : SvgImageProvider.DocumentBlackIconSource
            })
           .ToList();
        }

        /// <summary>
        /// Raises a scroll-position update when the user navigates back, and always completes with
        /// true.
        /// </summary>
        public virtual Task OnBackAsync()
        {
            RaiseUpdateScrollPosition();
            return Task.FromResult(true);
        }

        /// <summary>
        /// The e-configure entry is hidden when the content item asks for it. Without an element it
        /// defaults to visible.
        /// </summary>
        private void DetermineEConfigButtonVisibility()
        {
            if(Element != null)
            {
                EConfigButtonVisible = !Element.ContentItem.HideEConfigure;
            }
            else
            {
                EConfigButtonVisible = true;
            }
        }

        /// <summary>
        /// The config value is expected to be a JSON list of key/value pairs, such as
        /// [{"Key":"OurSolution","Value":true}]. A missing config entry, JSON that throws
        /// JsonReaderException, or a null result leaves both flags false.
        /// </summary>
        private void DetermineShowUserControlVisibility()
        {
            using (var unitOfWork = UnitOfWorkFactory.Create())
            {
                var appConfigRepo = new AppConfigRepository(unitOfWork);
                var showUserControlConfig = appConfigRepo.GetByKey(AppConfigKey.ShowUserControl);
                if (showUserControlConfig == null)
                {
                    return;
                }

                List<KeyValuePair<string, bool>> showUserControlDict = null;
                try
                {
                    showUserControlDict = JsonConvert.DeserializeObject<List<KeyValuePair<string, bool>>>(showUserControlConfig.Value);
                }
                catch (JsonReaderException)
                {
                    // nothing to do here       
                }

                if (showUserControlDict == null)
                {
                    return;
                }

                // A key that is absent makes Find return a default pair, whose Value is false.
                OurSolutionVisible = showUserControlDict.Find(l => l.Key == "OurSolution").Value;
                ShowFeaturesVisible = showUserControlDict.Find(l => l.Key == "ShowFeatures").Value;
            }
        }

        /// <summary>
        /// Trims trailing non-digit characters until the last character is a digit, so "AB123cd"
        /// becomes "AB123". The loop is bounded by the original length, so a key with no digits
        /// ends as an empty string. The configure URL is then built from the trimmed key, country
        /// and language and opened in the browser.
        /// </summary>
        private void ConfigureProductAction()
        {
            TrackingService.TrackEvent(EventsToTrack.ConfigureProduct.GetDescription());
            var productCid = ProductCid;
            for(int counter = productCid.Length; counter > 0; counter--)
            {
                if(Char.IsDigit(productCid[productCid.Length - 1]))
                {
                    break;
                }

                productCid = productCid.Remove(productCid.Length - 1);
            }

            var url = _urlGenerator.GetConfigureProductAbsolutePath(productCid, UserCurrentSettings.Country,
                UserCurrentSettings.Language);
            Navigator.ShowBrowser(url, true);
        }

        /// <summary>
        /// Builds a registration flag for each training by matching its ConnectTrainingId against
        /// the user's trainings. The search show-more page then receives one result item per
        /// training, under the localized Trainings heading.
        /// </summary>
        private async Task MoreTrainingsClickedAction()
        {
            var userTrainings = _trainingService.GetUserTraining();
            var trainingViewItems =
                _trainingItems.Select(item => new TrainingViewItem
                              {
                                  Item = item,
                                  IsUserRegistered = userTrainings.Any(t => t == item.ConnectTrainingId),
                                  ShouldShowAdditionalButton = true
                              })
                              .ToList();

            var fullTextSearchContext = new SearchShowMoreContext
            {
                Group = new FullTextSearchResultGroup
                {
                    Items = trainingViewItems.Select(x => new FullTextSearchResultItem
                                             {
                                                 Training = x.Item
                                             })
                                             .ToList()
                },
                Name = "DocumentCategory_Trainings".Localize()
            };

            await Navigator.ShowView(NavigationTypeKey.FullTextSearchShowMore, fullTextSearchContext);
        }

        /// <summary>
        /// Navigates first and tracks afterwards, passing the tool list built by InitializeTools.
        /// </summary>
        private async Task MoreToolsClickedAction()
        {
            await Navigator.ShowView(NavigationTypeKey.MoreTools, Tools);
            TrackingService.TrackEvent(EventsToTrack.ClickedOnAmountOfTools.GetDescription());
            GoogleAnalyticsGateway.TrackAction(Actions.DisplayMoreTools, "");
        }

        /// <summary>
        /// The tool action generator is resolved from the container on each call. Tracking happens
        /// only after the action completes, with the tool's URL sent to Google Analytics.
        /// </summary>
        private async Task ShowToolAction(ToolItem tool)
        {
            var toolActionGenerator = Resolver.Resolve<IToolActionGenerator>();
            await toolActionGenerator.RunAction(tool);

            TrackingService.TrackEvent(EventsToTrack.OpenATool.GetDescription());
            GoogleAnalyticsGateway.TrackAction(Actions.OpenATool, tool.Url);
        }

        #region Partners

        /// <summary>
        /// Whether the partners section is shown follows the user's current settings.
        /// </summary>
        public bool ShouldShowPartners => UserCurrentSettings.PartnersEnabled;

        /// <summary>
        /// The setter raises PartnersChanged after storing the new value, so handlers read the
        /// updated list.
        /// </summary>
        public IEnumerable<PartnerViewItem> Partners
        {
            get { return _partners; }
            private set
            {
                _partners = value;
                WeakEventManager.InvokeHandlers("PartnersChanged", this);
            }
        }

        public event EventHandler PartnersChanging
        {
            add => WeakEventManager.WeakSubscribe(value, "PartnersChanging");
            remove => WeakEventManager.Unsubscribe(value.Target, "PartnersChanging");
        }

        public event EventHandler PartnersChanged
        {
            add => WeakEventManager.WeakSubscribe(value, "PartnersChanged");
            remove => WeakEventManager.Unsubscribe(value.Target, "PartnersChanged");
        }

        /// <summary>
        /// Raises PartnersChanging before any work starts. Partners are fetched only when the
        /// location permission request returns true and the product key is known; otherwise, and on
        /// any exception, the list is empty. For example, seven partners give HasMorePartners true
        /// and five visible items, while _partnersDto keeps all seven.
        /// </summary>
        private async Task LoadPartners()
        {
            WeakEventManager.InvokeHandlers("PartnersChanging", this);
            try
            {
                if(await _locationService.RequestPermissionsIfNeeded() && IsProductCidKnown)
                {
                    _partnersDto = await _partnerService.GetPartnersByCurrentCountryAsync(ProductCid, CancellationToken.None);
                }
                else
                {
                    _partnersDto = Enumerable.Empty<Partner>();
                }
            }
            catch(Exception)
            {
                _partnersDto = Enumerable.Empty<Partner>();
            }

            // Each view item gets call and e-mail commands bound to that partner's phone number
            // and address.
            var partners = _partnersDto?.Select(x => new PartnerViewItem(x, Navigator)
                                       {
                                           ShowMapCommand = ShowPartnersMapCommand,
                                           CallDelegateCommand = new DelegateCommand(() => CallAction(x.Phone)),
                                           SendEmailDelegateCommand = new DelegateCommand(() => SendEmailAction(x.Email))
                                       })
                                       .ToList();

            // If the list were null, the lifted comparison would give false.
            HasMorePartners = partners?.Count > 5;

            Partners = new ReadOnlyCollection<PartnerViewItem>(partners?.Take(5).ToList() ??
                                                               new List<PartnerViewItem>());
        }

        private void ShowPartnersMapAction()
        {
        }

        /// <summary>
        /// Passes the product key together with the full partner list, not only the five shown, to
        /// the all-partners view.
        /// </summary>
        private async Task ShowMorePartnersAction()
        {
            var parameter = new PartnersNavigationParameter(ProductCid, _partnersDto);
            await Navigator.ShowView(NavigationTypeKey.AllPartners, parameter);
        }
        #endregion Partners

        /// <summary>
        /// The setter does nothing when the value is unchanged. Changing it to false closes the
        /// popup.
        /// </summary>
        public bool IsShowMoreContextMenuVisible
        {
            get => _isShowMoreContextMenuVisible;
            set
            {
                if (value == _isShowMoreContextMenuVisible)
                {
                    return;
                }

                _isShowMoreContextMenuVisible = value;

                if (!_isShowMoreContextMenuVisible)
                {
                    PopupManager.CloseNotification();
                }
            }
        }
    }
}
