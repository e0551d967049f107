/*
 * Turns navigation requests into ready-to-show views. A request names either a NavigationTypeKey
 * or a NavigationElement. The factory resolves a view and a view model through the global
 * Resolver, loads the view model through INavigable.OnNavigatedTo, and only then sets it as the
 * view's BindingContext. A key first passes through one alias lookup. It then either takes one of
 * two variant branches (dashboard and documentation section, whose view model depends on business
 * line and country) or is looked up in the static base dictionary. Elements are matched by their
 * view type instead, and unknown keys or view types throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Pages;
using VelbeVik.Services.BusinessStream;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using VelbeVik.SubViews.AdHocEvent.Views;
using VelbeVik.SubViews.Application;
using VelbeVik.SubViews.Business;
using VelbeVik.SubViews.Contact;
using VelbeVik.SubViews.BirdsEye;
using VelbeVik.SubViews.DocumentsBrowser;
using VelbeVik.SubViews.Dashboard;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using VelbeVik.SubViews.Dashboard.IndustryAutomationDashboard;
using VelbeVik.SubViews.Dashboard.ChineseDashboard;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.SubViews.Documents;
using VelbeVik.SubViews.DocumentsManager;
using VelbeVik.SubViews.EFinder;
using VelbeVik.SubViews.Events;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.SubViews.Industry;
using VelbeVik.SubViews.InitialLoad.Views;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.SubViews.LifecycleManagement;
using VelbeVik.SubViews.MyProfile;
using VelbeVik.SubViews.MySelectionFolders;
using VelbeVik.SubViews.NewContent;
using VelbeVik.SubViews.News;
using VelbeVik.SubViews.Others;
using VelbeVik.SubViews.PdfEditor;
using VelbeVik.SubViews.Portfolios;
using VelbeVik.SubViews.PriceList;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.Products.Partners;
using VelbeVik.SubViews.Products.SubProduct;
using VelbeVik.SubViews.Sales;
using VelbeVik.SubViews.Settings;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.SubViews.Trainings;
using VelbeVik.SubViews.Tools;
using VelbeVik.SubViews.WebinarsAndCaseStudy;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using ContentView = VelbeVik.Base.GenericView.ContentView;


namespace VelbeVik.Navigator
{
    /// <summary>
    /// Keeps three services for its whole lifetime. The element service fills sub items on the
    /// element path, the business stream service picks the dashboard and documentation variants,
    /// and the user settings supply the country. Both lookup tables are static and built once per
    /// type, so every instance maps keys and view types the same way. Instances differ only in the
    /// business-line and country choices, which they read through their own services on each call.
    /// </summary>
    public class NavigationViewFactory : INavigationViewFactory
    {
        /// <summary>
        /// Used only by SetViewModel, to fill an element's sub items before its view model loads;
        /// the key-based paths and the sticky header path never call it.
        /// </summary>
        private readonly INavigationElementService _navigationElementService;
        /// <summary>
        /// Read on every dashboard and documentation section lookup, and IsCurrentBusinessDefault
        /// is read afresh each time rather than cached, so a business line switch shows on the next
        /// navigation.
        /// </summary>
        private readonly IBusinessStreamService _businessStreamService;
        /// <summary>
        /// Read only inside IsPinyinLanguage, through a null-conditional access, so a null settings
        /// object does not throw there.
        /// </summary>
        private readonly IUserCurrentSettings _userCurrentSettings;

        /// <summary>
        /// Feeds two decisions. It picks which documentation section view model the default
        /// business line gets, and whether the PortfolioFamily content type opens
        /// ChinaProductLineView or ProductLineView. Both are re-evaluated on every call.
        /// </summary>
        private bool IsPinyinLanguage()
        {
            // A null settings object gives a null country, and the comparison then decides the
            // result, so the Chinese variants depend on that comparison being false for null.
            return LocalizationUtil.CompareToString(Countries.China, _userCurrentSettings?.Country);
        }

        /// <summary>
        /// This is built once per type and shared by all instances. Only fixed pairs belong in it;
        /// anything that depends on the user is resolved per call in GetNavigationMetadata.
        /// </summary>
        private static readonly Dictionary<NavigationTypeKey, NavigationMetadata> BaseNavigationDictionary = CreateNavigationDictionary();

        /// <summary>
        /// Dependencies are pulled from the global resolver. The other constructor takes them
        /// directly and stores them without null checks.
        /// </summary>
        public NavigationViewFactory()
        {
            // Each service is resolved once here and kept in a readonly field, so a later change
            // to the resolver's registrations does not reach an instance that already exists.
            _navigationElementService = Resolver.Resolve<INavigationElementService>();
            _businessStreamService = Resolver.Resolve<IBusinessStreamService>();
            _userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
        }

        /// <summary>
        /// Arguments are not checked here. A null business stream service fails at the first
        /// dashboard or documentation lookup, and a null element service fails at the first
        /// element-based view.
        /// </summary>
        public NavigationViewFactory(
            INavigationElementService navigationElementService,
            IBusinessStreamService businessStreamService,
            IUserCurrentSettings userCurrentSettings)
        {
            // Stored as given, with no resolver call on this path, so the instance uses exactly
            // the objects it was handed.
            _navigationElementService = navigationElementService;
            _businessStreamService = businessStreamService;
            _userCurrentSettings = userCurrentSettings;
        }

        /// <summary>
        /// Each read builds a new dictionary, so the portfolio family entry follows the country in
        /// effect at that moment. Callers that cache the result keep the old choice.
        /// </summary>
        public Dictionary<ContentType, Type> ViewTypesForContentTypes
        {
            // Building the dictionary calls IsPinyinLanguage, so each read costs a settings
            // lookup. The key-based GenerateViewWithDataFor reads it only when the key has no
            // route and the parameter is an element with a non-null content item, thanks to the
            // short-circuit of its condition.
            get { return ContentTypeToViewTypeDictionary(); }
        }

        /// <summary>
        /// Element-based entry. The element's ViewType picks the view, the metadata lookup picks
        /// the view model, and SetViewModel fills sub items, loads and binds. A null or unlisted
        /// ViewType (other than DashboardView and DocumentationSectionView) throws from the lookup
        /// before any view is created.
        /// </summary>
        public async Task<ContentView> GenerateViewWithDataFor(NavigationElement navigationElement)
        {
            // The lookup runs before any resolve, so a failure leaves nothing half built. Example:
            // ViewType IndustryView matches the single Industry entry and yields
            // IndustryViewModel; ViewType ApplicationItemView yields ProductLineViewModel.
            var viewMetadata = await GetNavigationMetadata(navigationElement);
            // The view comes from the element's own ViewType, not from the metadata, so the
            // metadata decides only which view model is bound.
            var view = (ContentView)Resolver.Resolve(navigationElement.ViewType);

            // On this path the metadata's ViewType always equals the element's own, since both
            // special branches and the FirstOrDefault match return that same type. Only the view
            // model type therefore needs passing on.
            await SetViewModel(navigationElement, view, viewMetadata.ViewModelType);
            // The view is returned only after OnNavigatedTo has completed. If loading throws, the
            // exception propagates and the view created above is dropped unbound.
            return view;
        }

        /// <summary>
        /// Key-based entry. It tries the content-type detour first, then resolves view and view
        /// model from the key's metadata. A routeless key whose parameter does not qualify for the
        /// detour reaches GetNavigationMetadata and throws InvalidOperationException. Unlike the
        /// element path, sub items are not filled on the direct key route.
        /// </summary>
        public async Task<ContentView> GenerateViewWithDataFor(NavigationTypeKey navigationTypeKey, object navigationParameter)
        {
            // Keys that only say "show this element" (sub-navigation, content, overview) have no
            // route of their own: the element's content type picks the view, as it does when the
            // navigator shows an element.
            if (!HasRoute(navigationTypeKey) && navigationParameter is NavigationElement element
                && element.ContentItem != null && ViewTypesForContentTypes.TryGetValue(element.ContentItem.Type, out var viewType))
            {
                // This writes to the caller's own element, which keeps the new view type after the
                // call returns. Example: an element whose content item is Segment gets
                // IndustryView, which the element path then binds to IndustryViewModel.
                element.ViewType = viewType;
                // From here the key plays no further part. The element alone decides view and view
                // model, and the same element becomes the OnNavigatedTo parameter through
                // SetViewModel.
                return await GenerateViewWithDataFor(element);
            }

            // Reached for every key that has a route. It is also reached for routeless keys whose
            // parameter is not an element, has no content item, or has a content type outside the
            // map, and in those cases this lookup throws.
            var viewMetadata = await GetNavigationMetadata(navigationTypeKey);
            // Here the view comes from the metadata, unlike the element path. For the Dashboard
            // key this is DashboardView, with the variant view model chosen in
            // GetNavigationMetadata. The resolved object must be this project's ContentView, named
            // by the alias at the top, or the cast throws.
            var view = (ContentView)Resolver.Resolve(viewMetadata.ViewType);

            var viewModelType = viewMetadata.ViewModelType;
            // View and view model are resolved independently and are tied only by the metadata
            // pair. Example: the presentation start and end slides resolve different views but the
            // same SalesPageViewModel type.
            var viewModel = Resolver.Resolve(viewModelType);

            // A view model that does not implement INavigable, or a null parameter, is bound
            // without being loaded with any data.
            await SetViewModelData(viewModel as INavigable, navigationParameter);
            // The binding context is set only after the data load is awaited, so bindings first
            // evaluate against a loaded view model.
            view.BindingContext = viewModel;

            // The view returned here has no sub items filled on any element, since only
            // SetViewModel calls FillSubItems.
            return view;
        }

        /// <summary>
        /// This builds only the view model, with no view, so the caller can host it in a sticky
        /// header it already has. It goes through the same key lookup, so an unmapped key throws
        /// here too.
        /// </summary>
        public async Task<object> GenerateStickyHeaderContext(NavigationTypeKey navigationTypeKey, object navigationParameter)
        {
            // Uses the same lookup as the key-based view path, including the alias step. Example:
            // GoToNews maps to EventsView and yields EventsViewModel. For the Dashboard key only
            // the variant view model is returned, and no DashboardView is created.
            var viewMetadata = await GetNavigationMetadata(navigationTypeKey);

            // The metadata's ViewType is ignored here; only the view model type is used.
            var viewModelType = viewMetadata.ViewModelType;
            var viewModel = Resolver.Resolve(viewModelType);

            // No binding happens on this path; hosting the returned object is left to the caller.
            // A view model that is not INavigable, or a null parameter, comes back without
            // OnNavigatedTo having run.
            await SetViewModelData(viewModel as INavigable, navigationParameter);

            // Returned as object because the view model type varies by key.
            return viewModel;
        }

        /// <summary>
        /// The menus, the dashboard tiles and the navigators name views by keys of their own; each
        /// such key shows the view that this factory creates for the key it maps to here.
        /// </summary>
        private static readonly Dictionary<NavigationTypeKey, NavigationTypeKey> KeyAliases = new Dictionary<NavigationTypeKey, NavigationTypeKey>
            {
                // the enum's own names
                { NavigationTypeKey.MyProducts, NavigationTypeKey.OfferingStickyHeaderView },
                { NavigationTypeKey.MyIndustry, NavigationTypeKey.MyIndustryStickyHeaderView },
                { NavigationTypeKey.MyBusiness, NavigationTypeKey.MyBusinessView },
                { NavigationTypeKey.Tools, NavigationTypeKey.MyTools },
                { NavigationTypeKey.MyServices, NavigationTypeKey.MyServicesStickyHeaderView },
                { NavigationTypeKey.Business, NavigationTypeKey.BusinessPageView },
                { NavigationTypeKey.IAServices, NavigationTypeKey.IAServicesStickyHeaderView },
                { NavigationTypeKey.AtoZ, NavigationTypeKey.AZView },
                { NavigationTypeKey.AToZ, NavigationTypeKey.AZView },
                { NavigationTypeKey.FullTextSearch, NavigationTypeKey.FullTextSearchView },
                { NavigationTypeKey.News, NavigationTypeKey.NewsOverviewStickyHeaderView },
                { NavigationTypeKey.MySelection, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.Portfolio, NavigationTypeKey.PortfolioView },
                { NavigationTypeKey.PortfolioDraft, NavigationTypeKey.PortfolioMangerView },
                { NavigationTypeKey.Events, NavigationTypeKey.EventsView },
                { NavigationTypeKey.EventDetails, NavigationTypeKey.EventsDetailsView },
                { NavigationTypeKey.PresentationModeDocument, NavigationTypeKey.PresentationMode },
                { NavigationTypeKey.LanguageAndCountryDownloadSelectorPage, NavigationTypeKey.LanguageAndCountriesView },
                { NavigationTypeKey.ContentDownloadPage, NavigationTypeKey.ContentDownloadView },
                { NavigationTypeKey.SalesModeStartSlide, NavigationTypeKey.SalesPageView },
                { NavigationTypeKey.ContactInformation, NavigationTypeKey.ContactInformationView },
                { NavigationTypeKey.ContactInformationDetails, NavigationTypeKey.ContactInformationDetailView },
                { NavigationTypeKey.BarcodeScanner, NavigationTypeKey.Barcode },
                { NavigationTypeKey.PdfDocumentsList, NavigationTypeKey.CreatedDocumentListView },
                { NavigationTypeKey.MySelectionPdfList, NavigationTypeKey.PdfList },
                { NavigationTypeKey.MySelectionImportedDocumentsList, NavigationTypeKey.ImportedDocument },
                // after a file import (MainActivity) the imported documents are listed
                { NavigationTypeKey.DocumentSearch, NavigationTypeKey.ImportedDocument },
                { NavigationTypeKey.MySelectionStoredPdfList, NavigationTypeKey.StoredDocumentsList },
                { NavigationTypeKey.ContentAvailable, NavigationTypeKey.NewContent },
                { NavigationTypeKey.PortfolioFolder, NavigationTypeKey.PortfolioFolderView },
                { NavigationTypeKey.EditPortfolioFolder, NavigationTypeKey.EditPortfolioFolderView },
                { NavigationTypeKey.RenamePdfFile, NavigationTypeKey.RenamePdfFileName },
                { NavigationTypeKey.Product, NavigationTypeKey.ProductView },
                { NavigationTypeKey.OfferingContent, NavigationTypeKey.OfferingContentView },
                { NavigationTypeKey.ProductLine, NavigationTypeKey.ProductLineView },
                { NavigationTypeKey.SubProductDetail, NavigationTypeKey.ProductDetailView },
                { NavigationTypeKey.SubProductFilter, NavigationTypeKey.ProductFilterView },
                { NavigationTypeKey.Application, NavigationTypeKey.ApplicationArea },
                { NavigationTypeKey.InstallBase, NavigationTypeKey.InstallBaseView },
                { NavigationTypeKey.InstallBaseContent, NavigationTypeKey.InstallBaseContentView },
                { NavigationTypeKey.ServiceOffering, NavigationTypeKey.ServiceOfferingView },
                { NavigationTypeKey.ServiceOfferingContent, NavigationTypeKey.ServiceOfferingContentView },
                { NavigationTypeKey.SalesModeEndSlide, NavigationTypeKey.PresentationEndSlideView },
                { NavigationTypeKey.SearchShowMore, NavigationTypeKey.ShowMoreView },
                { NavigationTypeKey.MyProfile, NavigationTypeKey.MyProfileView },
                { NavigationTypeKey.WechatContact, NavigationTypeKey.WeChatContactView },
                { NavigationTypeKey.Partners, NavigationTypeKey.PartnersView },
                { NavigationTypeKey.NewsOverviewList, NavigationTypeKey.NewsOverview },
                { NavigationTypeKey.TrainingDetail, NavigationTypeKey.TrainingDetailView },
                { NavigationTypeKey.Notifications, NavigationTypeKey.NotificationsOverviewStickyHeaderView },
                { NavigationTypeKey.NewsNotificationsOverviewList, NavigationTypeKey.NotificationsOverview },
                { NavigationTypeKey.NewsNotificationsOverviewContent, NavigationTypeKey.NotificationContent },
                { NavigationTypeKey.BusinessContent, NavigationTypeKey.BusinessViewContent },
                { NavigationTypeKey.OurBusinessPage, NavigationTypeKey.BusinessPageView },
                { NavigationTypeKey.AdHocEvent, NavigationTypeKey.AdHocEventView },
                { NavigationTypeKey.BusinessStreamSelectorView, NavigationTypeKey.BusinessStreamSelector },
                { NavigationTypeKey.UserPreferencesView, NavigationTypeKey.UserPreferences },
                { NavigationTypeKey.ProductComments, NavigationTypeKey.CommentView },
                { NavigationTypeKey.CaseStudy, NavigationTypeKey.CaseStudyWebinar },
                { NavigationTypeKey.LoadingContentView, NavigationTypeKey.LoadingContent },
                { NavigationTypeKey.EFinderSearch, NavigationTypeKey.EFinderSearchView },
                { NavigationTypeKey.PriceList, NavigationTypeKey.PriceListView },
                // the hamburger menu's GoTo keys
                { NavigationTypeKey.GoToUpdateContentAvailable, NavigationTypeKey.NewContent },
                { NavigationTypeKey.GoToMyIndustry, NavigationTypeKey.MyIndustryStickyHeaderView },
                { NavigationTypeKey.GoToServiceDashboard, NavigationTypeKey.IAServicesStickyHeaderView },
                { NavigationTypeKey.GoToNews, NavigationTypeKey.EventsView },
                { NavigationTypeKey.GoToMyTools, NavigationTypeKey.MyTools },
                { NavigationTypeKey.GoToMySelection, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.GoToSettings, NavigationTypeKey.Settings },
                { NavigationTypeKey.GoToDocumentDownloadManager, NavigationTypeKey.DocumentsManager },
                { NavigationTypeKey.GoToDocumentCategories, NavigationTypeKey.DocumentationSection },
                { NavigationTypeKey.GoToContactInfo, NavigationTypeKey.ContactInformationView },
                { NavigationTypeKey.GoToLibrary, NavigationTypeKey.NotificationsOverviewStickyHeaderView },
                { NavigationTypeKey.GoToMyPortfolio, NavigationTypeKey.OfferingStickyHeaderView },
                { NavigationTypeKey.GoToMyOffering, NavigationTypeKey.OfferingStickyHeaderView },
                { NavigationTypeKey.GoToMyBusinessTreeAsPrimary, NavigationTypeKey.MyBusinessView },
                { NavigationTypeKey.GoToEbDownloadSelection, NavigationTypeKey.WebinarsAndCaseStudy },
                { NavigationTypeKey.GoToBarcodeScan, NavigationTypeKey.Barcode },
                { NavigationTypeKey.GoToSearchResult, NavigationTypeKey.FullTextSearchView },
                { NavigationTypeKey.GoToMyProfile, NavigationTypeKey.MyProfileView },
                { NavigationTypeKey.GoToWhatsNew, NavigationTypeKey.WhatsNew },
                { NavigationTypeKey.GoToAHEventBrowser, NavigationTypeKey.AdHocEventView },
                { NavigationTypeKey.GoToService, NavigationTypeKey.MyServicesStickyHeaderView },
                // the dashboard tiles
                { NavigationTypeKey.Home, NavigationTypeKey.Dashboard },
                { NavigationTypeKey.DashboardView, NavigationTypeKey.Dashboard },
                { NavigationTypeKey.MyOfferingTabPage, NavigationTypeKey.OfferingStickyHeaderView },
                { NavigationTypeKey.OfferingPage, NavigationTypeKey.OfferingStickyHeaderView },
                { NavigationTypeKey.MyProductView, NavigationTypeKey.OfferingStickyHeaderView },
                { NavigationTypeKey.IndustriesPage, NavigationTypeKey.MyIndustryStickyHeaderView },
                { NavigationTypeKey.MyIndustryView, NavigationTypeKey.MyIndustryStickyHeaderView },
                { NavigationTypeKey.BusinessesPage, NavigationTypeKey.MyBusinessView },
                { NavigationTypeKey.WebinarsPage, NavigationTypeKey.WebinarsAndCaseStudy },
                { NavigationTypeKey.AdHocEventPage, NavigationTypeKey.AdHocEventView },
                { NavigationTypeKey.EFinder, NavigationTypeKey.EFinderSearchView },
                { NavigationTypeKey.EFinderPage, NavigationTypeKey.EFinderSearchView },
                { NavigationTypeKey.ServicePage, NavigationTypeKey.MyServicesStickyHeaderView },
                { NavigationTypeKey.ToolsPage, NavigationTypeKey.MyTools },
                { NavigationTypeKey.MoreTools, NavigationTypeKey.MyTools },
                { NavigationTypeKey.Scanner, NavigationTypeKey.Barcode },
                { NavigationTypeKey.MySelectionList, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.MySelectionView, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.SharePointPage, NavigationTypeKey.DocumentsBrowser },
                { NavigationTypeKey.DocumentsBrowserContext, NavigationTypeKey.DocumentsBrowser },
                { NavigationTypeKey.Documentation, NavigationTypeKey.DocumentationSection },
                { NavigationTypeKey.NewsList, NavigationTypeKey.NewsOverviewStickyHeaderView },
                { NavigationTypeKey.NewsListView, NavigationTypeKey.NewsOverviewStickyHeaderView },
                { NavigationTypeKey.NewsNotifications, NavigationTypeKey.NotificationsOverviewStickyHeaderView },
                { NavigationTypeKey.EventBrowser, NavigationTypeKey.EventsView },
                { NavigationTypeKey.EventDetailView, NavigationTypeKey.EventsDetailsView },
                { NavigationTypeKey.TrainingListView, NavigationTypeKey.Trainings },
                { NavigationTypeKey.LearningCenter, NavigationTypeKey.Trainings },
                { NavigationTypeKey.TrainingDetails, NavigationTypeKey.TrainingDetailView },
                { NavigationTypeKey.Settings_Contact, NavigationTypeKey.ContactInformationView },
                { NavigationTypeKey.ProfileInfoView, NavigationTypeKey.MyProfileView },
                { NavigationTypeKey.GenericUserProfileView, NavigationTypeKey.MyProfileView },
                { NavigationTypeKey.ChinaPriceList, NavigationTypeKey.PriceListView },
                { NavigationTypeKey.MyPortfolioFolder, NavigationTypeKey.PortfolioView },
                // the pages and views
                { NavigationTypeKey.SplashScreen, NavigationTypeKey.LoadingContent },
                { NavigationTypeKey.Instructions, NavigationTypeKey.WelcomeVelbeVikView },
                { NavigationTypeKey.WelcomeView, NavigationTypeKey.WelcomeVelbeVikView },
                { NavigationTypeKey.AppUpdateView, NavigationTypeKey.NewContent },
                { NavigationTypeKey.Updates, NavigationTypeKey.NewContent },
                { NavigationTypeKey.DocumentDetails, NavigationTypeKey.DocumentDetailView },
                { NavigationTypeKey.DocumentManagerView, NavigationTypeKey.DocumentsManager },
                { NavigationTypeKey.SubViewDocumentsManager, NavigationTypeKey.DocumentsManager },
                { NavigationTypeKey.FullTextSearchShowMore, NavigationTypeKey.ShowMoreView },
                { NavigationTypeKey.FullTextSearchMoreResultsView, NavigationTypeKey.ShowMoreView },
                { NavigationTypeKey.ChangeDocumentNameView, NavigationTypeKey.RenamePdfFileName },
                { NavigationTypeKey.CreateFolder, NavigationTypeKey.EditPortfolioFolderView },
                { NavigationTypeKey.PortfolioRenameOrEdit, NavigationTypeKey.PortfolioMangerView },
                { NavigationTypeKey.PortfolioHomePage, NavigationTypeKey.SalesPageView },
                { NavigationTypeKey.PortfolioContent, NavigationTypeKey.PortfolioView },
                { NavigationTypeKey.SubProduct, NavigationTypeKey.ProductDetailView },
                { NavigationTypeKey.SubProductDetails, NavigationTypeKey.ProductDetailView },
                { NavigationTypeKey.ProductFamily, NavigationTypeKey.ProductFilterView },
                { NavigationTypeKey.ProductCommentList, NavigationTypeKey.CommentView },
                { NavigationTypeKey.ShowWeChatView, NavigationTypeKey.WeChatContactView },
                { NavigationTypeKey.AllPartners, NavigationTypeKey.PartnersView },
                { NavigationTypeKey.LoginModal, NavigationTypeKey.Login },
                { NavigationTypeKey.PresentationEndSlide, NavigationTypeKey.PresentationEndSlideView },
                { NavigationTypeKey.IAServicesContentView, NavigationTypeKey.IAServicesContent },
                { NavigationTypeKey.OurBusinessesList, NavigationTypeKey.BusinessViewContent },
                { NavigationTypeKey.OurBusinessViews, NavigationTypeKey.BusinessView },
                { NavigationTypeKey.AdHocOverview, NavigationTypeKey.AdHocEventOverview },
                { NavigationTypeKey.AdHocHighlights, NavigationTypeKey.AdHocEventHighlights },
                { NavigationTypeKey.AdHocProducts, NavigationTypeKey.AdHocEventProducts },
                { NavigationTypeKey.MyInstallBase, NavigationTypeKey.InstallBaseView },
                { NavigationTypeKey.MyLifecycle, NavigationTypeKey.LifecycleManagement },
                { NavigationTypeKey.NewsOverviewListView, NavigationTypeKey.NewsOverview },
                { NavigationTypeKey.NewsOverviewSecondView, NavigationTypeKey.NewsOverviewContent },
                { NavigationTypeKey.MyJump, NavigationTypeKey.NotificationContent },
                { NavigationTypeKey.Content, NavigationTypeKey.MyIndustryContent },
                { NavigationTypeKey.Overview, NavigationTypeKey.ProductView },
                { NavigationTypeKey.ProductDetails, NavigationTypeKey.ProductView },
                { NavigationTypeKey.PortfolioProductDetail, NavigationTypeKey.ProductView },
                { NavigationTypeKey.ProductLineDetails, NavigationTypeKey.ProductLineView },
                { NavigationTypeKey.PortfolioProductFamily, NavigationTypeKey.ProductLineView },
                // the navigators' sticky-header roots and their content
                { NavigationTypeKey.MyServiceRoot, NavigationTypeKey.MyServicesStickyHeaderView },
                { NavigationTypeKey.MyServiceView, NavigationTypeKey.MyServicesContent },
                { NavigationTypeKey.MyServicesRoot, NavigationTypeKey.MyServicesStickyHeaderView },
                { NavigationTypeKey.BottomMyServices, NavigationTypeKey.MyServicesContent },
                { NavigationTypeKey.OurBusinessRoot, NavigationTypeKey.BusinessView },
                { NavigationTypeKey.BottomMyBusiness, NavigationTypeKey.BusinessViewContent },
                { NavigationTypeKey.NewsRoot, NavigationTypeKey.NewsOverviewStickyHeaderView },
                { NavigationTypeKey.NotificationsRoot, NavigationTypeKey.NotificationsOverviewStickyHeaderView },
                { NavigationTypeKey.AdHocEventsRoot, NavigationTypeKey.AdHocEventView },
                { NavigationTypeKey.AdHocEventList, NavigationTypeKey.AdHocEventContent },
                { NavigationTypeKey.MyIndustryGridRoot, NavigationTypeKey.MyIndustryStickyHeaderView },
                { NavigationTypeKey.MyIndustryListRoot, NavigationTypeKey.MyIndustryStickyHeaderView },
                { NavigationTypeKey.MyIndustryGridView, NavigationTypeKey.MyIndustryContent },
                { NavigationTypeKey.MyIndustryListView, NavigationTypeKey.MyIndustryContent },
                { NavigationTypeKey.MyIndustryProductRoot, NavigationTypeKey.OfferingStickyHeaderView },
                // the keys that the screens, the top bar's selector and the Android head show
                { NavigationTypeKey.DocumentationSearch, NavigationTypeKey.FullTextSearchView },
                { NavigationTypeKey.FullSearch, NavigationTypeKey.FullTextSearchView },
                { NavigationTypeKey.DocumentationFinder, NavigationTypeKey.DocumentationSection },
                { NavigationTypeKey.DocumentationSectionSearchResult, NavigationTypeKey.DocumentationSection },
                { NavigationTypeKey.SparePart, NavigationTypeKey.ProductDetailView },
                { NavigationTypeKey.MySelectionAdd, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.PortfolioAddToMySelection, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.MySelectionSelectTargetFolder, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.AddDocToPortfolios, NavigationTypeKey.MySelectionFilterView },
                { NavigationTypeKey.StoredPdfDetail, NavigationTypeKey.StoredDocumentsList },
                { NavigationTypeKey.LocalPdfDetail, NavigationTypeKey.PdfList },
                { NavigationTypeKey.ImportedDocumentDetail, NavigationTypeKey.ImportedDocument },
                { NavigationTypeKey.PdfPageSelectorToPdfArrangeView, NavigationTypeKey.CreatedDocumentListView },
                { NavigationTypeKey.PdfEditEditor, NavigationTypeKey.EditPdfName },
                // "edit" on a stored document opens the PDF editor on it
                { NavigationTypeKey.Editor, NavigationTypeKey.PdfPageSelector },
                { NavigationTypeKey.EditDocumentEmail, NavigationTypeKey.PdfPageSelector },
                { NavigationTypeKey.EditNote, NavigationTypeKey.PdfPageSelector },
                { NavigationTypeKey.NewPortfolioItemShowDetail, NavigationTypeKey.PdfPageSelector },
                { NavigationTypeKey.ShowDocumentPage, NavigationTypeKey.PdfPageSelector },
                { NavigationTypeKey.NewsDetailsWhatsHappening, NavigationTypeKey.NewsItemView },
                { NavigationTypeKey.OfferingTab, NavigationTypeKey.OfferingStickyHeaderView },
                { NavigationTypeKey.QuickAccessTab, NavigationTypeKey.BirdsEye },
                { NavigationTypeKey.AToZTab, NavigationTypeKey.AZView },
                { NavigationTypeKey.DownloadedDocuments, NavigationTypeKey.DocumentsManager },
                { NavigationTypeKey.DocumentsDownload, NavigationTypeKey.DocumentsManager },
                { NavigationTypeKey.DocumentsRoot, NavigationTypeKey.DocumentDetailView },
                { NavigationTypeKey.DocumentsView, NavigationTypeKey.DocumentDetailView },
                { NavigationTypeKey.ProductDocuments, NavigationTypeKey.DocumentDetailView },
                { NavigationTypeKey.SingleProductDocuments, NavigationTypeKey.DocumentDetailView },
                { NavigationTypeKey.ShowDocuments, NavigationTypeKey.DocumentDetailView },
                { NavigationTypeKey.DocumentManagerOurBusinessItems, NavigationTypeKey.PortfolioFolderView },
                { NavigationTypeKey.LorviRioDocuments, NavigationTypeKey.PortfolioView },
                { NavigationTypeKey.WebView, NavigationTypeKey.PortfolioView },
                { NavigationTypeKey.DocumentSinglePage, NavigationTypeKey.PresentationMode },
                { NavigationTypeKey.IndustryProfile, NavigationTypeKey.MyProfileView },
                { NavigationTypeKey.UserProfile, NavigationTypeKey.MyProfileView },
                { NavigationTypeKey.LoginDone, NavigationTypeKey.MyProfileView },
                { NavigationTypeKey.Partner_Login, NavigationTypeKey.Login },
                { NavigationTypeKey.InitialLoadView, NavigationTypeKey.LoadingContent },
                { NavigationTypeKey.PushDataUpdatePopup, NavigationTypeKey.NewContent },
                { NavigationTypeKey.LicenseDetails, NavigationTypeKey.ContactInformationDetailView },
                { NavigationTypeKey.RangeInfo, NavigationTypeKey.EFinderSearchView },
                { NavigationTypeKey.TrainingApp, NavigationTypeKey.TrainingDetailView },
                { NavigationTypeKey.TrainingMap, NavigationTypeKey.TrainingDetailView },
                { NavigationTypeKey.SingleProducts, NavigationTypeKey.AdHocEventContent }
            };

        /// <summary>
        /// Whether this factory creates a view for the key, under its own name or the key it maps to.
        /// </summary>
        public static bool HasRoute(NavigationTypeKey navigationKey)
        {
            // Aliases are applied first, so a key counts as routed if it is a factory key itself
            // or maps to one. Example: Home maps to Dashboard and is routed; Webinar has its own
            // base entry and no alias.
            navigationKey = ToFactoryKey(navigationKey);
            // Dashboard and DocumentationSection are tested by name because the base dictionary
            // holds no entries for them. Without these two tests they would count as routeless,
            // and the key path could send an element parameter through the content-type detour
            // instead of the variant branches.
            return navigationKey == NavigationTypeKey.Dashboard || navigationKey == NavigationTypeKey.DocumentationSection
                   || BaseNavigationDictionary.ContainsKey(navigationKey);
        }

        /// <summary>
        /// The key under which this factory creates the view for the given key.
        /// </summary>
        public static NavigationTypeKey ToFactoryKey(NavigationTypeKey navigationKey)
        {
            // A single lookup: the mapped key is not looked up again, so an alias that pointed at
            // another alias would stop at the intermediate key. Keys missing from KeyAliases pass
            // through unchanged. Example: AToZTab becomes AZView, and Webinar stays Webinar.
            return KeyAliases.TryGetValue(navigationKey, out var factoryKey) ? factoryKey : navigationKey;
        }

        /// <summary>
        /// Resolves a key to its view and view model types in three stages: the alias step, then
        /// the two variant keys, then the fixed dictionary. It is async only because the dashboard
        /// choice awaits IsChinaDashboardAction; every other path completes without awaiting.
        /// </summary>
        private async Task<NavigationMetadata> GetNavigationMetadata(NavigationTypeKey navigationKey)
        {
            // After this step only factory keys are compared. Example: GoToNews becomes EventsView
            // and is found in the base dictionary with EventsViewModel, while Home becomes
            // Dashboard and takes the branch below.
            navigationKey = ToFactoryKey(navigationKey);

            // These two keys are resolved here and never looked up in the base dictionary, which
            // holds no entry for them. The choice is made on every call, so a change of business
            // line or country takes effect on the next navigation without rebuilding the
            // dictionary.
            if (navigationKey == NavigationTypeKey.Dashboard)
            {
                // Only the default business line reaches the country check; every other business
                // line always gets the industry automation dashboard. The China check is awaited
                // and runs only on that branch.
                return _businessStreamService.IsCurrentBusinessDefault
                           ? await AppConstants.IsChinaDashboardAction()
                                 ? new NavigationMetadata(typeof(DashboardView), typeof(ChineseDashboardViewModel))
                                 : new NavigationMetadata(typeof(DashboardView), typeof(StandardDashboardViewModel))
                           : new NavigationMetadata(typeof(DashboardView), typeof(IndustryAutomationDashboardViewModel));
            }

            // Example: a default-business user whose country compares equal to China gets
            // ChineseDocumentationSectionViewModel, and other countries get
            // StandardDocumentationSectionViewModel. Any non-default business line gets
            // IndustryAutomationDocumentationSectionViewModel without the country being read.
            if (navigationKey == NavigationTypeKey.DocumentationSection)
            {
                // The documentation section uses the user's country setting rather than the
                // dashboard's async check, so the two screens can disagree on whether to show the
                // Chinese variant.
                return _businessStreamService.IsCurrentBusinessDefault
                    ? IsPinyinLanguage()
                        ? new NavigationMetadata(typeof(DocumentationSectionView), typeof(ChineseDocumentationSectionViewModel))
                        : new NavigationMetadata(typeof(DocumentationSectionView), typeof(StandardDocumentationSectionViewModel))
                    : new NavigationMetadata(typeof(DocumentationSectionView), typeof(IndustryAutomationDocumentationSectionViewModel));
            }

            // Any key that is neither special-cased nor in the dictionary throws rather than
            // falling back to a default screen. A new key therefore needs an entry here or a
            // branch above.
            if (!BaseNavigationDictionary.TryGetValue(navigationKey, out var navigationMetadata))
            {
                // The message names the key after aliasing, not the one the caller passed. An
                // alias whose target has no entry therefore reports the target's name.
                throw new InvalidOperationException($"Unhandled NavigationTypeKey: {navigationKey}");
            }

            // Base entries are fixed, so outside the two variant keys a given key yields the same
            // view and view model pair for every user and call.
            return navigationMetadata;
        }

        /// <summary>
        /// Element-based counterpart of the key lookup. It matches on the element's ViewType, with
        /// no alias step. The dashboard and documentation views are recognized by exact type
        /// equality, so a subclass of either goes to the dictionary scan below instead.
        /// </summary>
        private async Task<NavigationMetadata> GetNavigationMetadata(NavigationElement navigationElement)
        {
            // Dashboard and documentation views are matched before the dictionary lookup because
            // neither has a fixed view model: the view is always the same, but the view model
            // depends on the current business line and, for the default business, on the country.
            if (navigationElement.ViewType == typeof(DashboardView))
            {
                // Same three-way choice as the key-based overload. Changing one without the other
                // makes the key and element paths bind different view models to DashboardView.
                return _businessStreamService.IsCurrentBusinessDefault
                         ? await AppConstants.IsChinaDashboardAction()
                               ? new NavigationMetadata(typeof(DashboardView), typeof(ChineseDashboardViewModel))
                               : new NavigationMetadata(typeof(DashboardView), typeof(StandardDashboardViewModel))
                         : new NavigationMetadata(typeof(DashboardView), typeof(IndustryAutomationDashboardViewModel));
            }

            // Matched before the scan because DocumentationSectionView has no base entry; without
            // this test an element of that view type would throw below.
            if (navigationElement.ViewType == typeof(DocumentationSectionView))
            {
                // Mirrors the key-based DocumentationSection branch. The country is read again on
                // every call, so a country change between two navigations can switch the variant.
                return _businessStreamService.IsCurrentBusinessDefault
                        ? IsPinyinLanguage()
                            ? new NavigationMetadata(typeof(DocumentationSectionView), typeof(ChineseDocumentationSectionViewModel))
                            : new NavigationMetadata(typeof(DocumentationSectionView), typeof(StandardDocumentationSectionViewModel))
                        : new NavigationMetadata(typeof(DocumentationSectionView), typeof(IndustryAutomationDocumentationSectionViewModel));
            }

            // Several entries share a view type (StickyHeaderView, StickyHeaderRootView,
            // LocalDocumentsView and others), so this returns whichever matching entry comes first
            // in enumeration order, not one chosen by key. Routing a shared view type through this
            // path yields that first view model; give such screens a NavigationTypeKey route
            // instead.
            var navigationMetadata = BaseNavigationDictionary.Values.FirstOrDefault(e => e.ViewType == navigationElement.ViewType);

            // Only the scan can miss here. DashboardView and DocumentationSectionView never reach
            // it, and every base entry has a non-null view type, so an element with a null
            // ViewType also ends up here.
            if (navigationMetadata == null)
            {
                // Throws before anything is resolved, so the caller never receives a view without
                // a chosen view model.
                throw new InvalidOperationException($"Unhandled ViewType: {navigationElement.ViewType}");
            }

            return navigationMetadata;
        }

        /// <summary>
        /// Resolves the view model, prepares the element, loads it, then binds, which keeps
        /// OnNavigatedTo ahead of the binding as on the key path. The element is never null here
        /// because its ViewType was already read, so loading is skipped only for a view model that
        /// is not INavigable.
        /// </summary>
        private async Task SetViewModel(NavigationElement navigationElement, ContentView view, Type viewModelType)
        {          
            // Resolved from the type alone. Whatever BindingContext the freshly resolved view may
            // carry is replaced below.
            var viewModel = Resolver.Resolve(viewModelType);
            // Sub items are filled on the element before the view model's OnNavigatedTo runs, so
            // the view model sees them when it loads.
            _navigationElementService.FillSubItems(navigationElement);

            // The element itself is passed as the navigation parameter, so a view model reached
            // this way receives a NavigationElement rather than a caller-supplied object.
            await SetViewModelData(viewModel as INavigable, navigationElement);
            // Assigned last, so a throw from FillSubItems or OnNavigatedTo leaves the view unbound
            // and propagates to GenerateViewWithDataFor's caller.
            view.BindingContext = viewModel;
        }

        /// <summary>
        /// Null checks come first so callers can pass an unconverted cast result; the method then
        /// quietly does nothing instead of throwing.
        /// </summary>
        private static async Task SetViewModelData(INavigable viewModel, object navigationParameter)
        {
            // Example: a key-based navigation with a null parameter still resolves and binds its
            // view model, but OnNavigatedTo is never called, so any loading it performs does not
            // happen.
            if (viewModel == null || navigationParameter == null)
            {
                return;
            }

            // Awaited so callers bind only after loading ends. An exception from OnNavigatedTo
            // propagates unchanged to the GenerateViewWithDataFor or GenerateStickyHeaderContext
            // call.
            await viewModel.OnNavigatedTo(navigationParameter);
        }

        /// <summary>
        /// Some content types map to the same view (Industry and Segment both open IndustryView),
        /// and SubIndustry opens the business view rather than an industry view.
        /// </summary>
        private Dictionary<ContentType, Type> ContentTypeToViewTypeDictionary()
        {
            // Rebuilt on each call, so the China check runs every time and a duplicate key would
            // throw on every read. Only content types listed here qualify for the key path's
            // detour. Example: NotificationsOverview opens NewsNotificationsOverviewListView,
            // whose only base entry binds NewsNotificationsOverviewListViewModel. PortfolioFolder
            // opens ProductLineView, bound to ProductLineViewModel.
            return new Dictionary<ContentType, Type>
            {
                {ContentType.PortfolioFolder, typeof(ProductLineView)},
                { ContentType.SubProduct, typeof(ProductView)},
                { ContentType.PortfolioFamily, IsPinyinLanguage() ? typeof(ChinaProductLineView) : typeof(ProductLineView)},
                { ContentType.Industry, typeof(IndustryView)},
                { ContentType.SubIndustry, typeof(MyBusinessView) },
                { ContentType.Segment, typeof(IndustryView)},
                { ContentType.AllProducts, typeof(IndustryView)},
                { ContentType.ApplicationArea, typeof(ApplicationItemView)},
                { ContentType.ServiceOffering, typeof(ServiceOfferingView)},
                { ContentType.PerformanceAgreement, typeof(InstallBaseView)},
                { ContentType.InstallBase, typeof(InstallBaseView)},
                { ContentType.NotificationsOverview, typeof(NewsNotificationsOverviewListView)},
                // the types that the content tables carry
                { ContentType.ProductFamily, typeof(IndustryView)},
                { ContentType.Product, typeof(ProductView)},
                { ContentType.Application, typeof(ApplicationItemView)}
            };
        }

        /// <summary>
        /// Keys must be unique or the initializer throws when the type is first used. View types
        /// may repeat, and SalesPageViewModel and ProductLineViewModel each back two different
        /// views.
        /// </summary>
        private static Dictionary<NavigationTypeKey, NavigationMetadata> CreateNavigationDictionary()
        {
            // Serves two lookups: by key for the key paths and by view type for the element path.
            // Any view type an element can carry, other than the two variant views, needs at least
            // one entry here. Example: LocalDocumentsView appears under both PdfList with
            // PersonalDocumentsViewModel and ImportedDocument with ImportedDocumentsViewModel, so
            // the element path returns whichever entry the scan meets first. Dashboard and
            // DocumentationSection have no entries, and the branches in GetNavigationMetadata
            // return before the dictionary is consulted.
            return new Dictionary<NavigationTypeKey, NavigationMetadata>
            {
                { NavigationTypeKey.Settings, new NavigationMetadata(typeof(SettingsView), typeof(SettingsViewModel))},
                { NavigationTypeKey.Login, new NavigationMetadata(typeof(LoginView), typeof(LoginViewModel))},
                { NavigationTypeKey.Logout, new NavigationMetadata(typeof(LogoutView), typeof(LogoutViewModel))},
                { NavigationTypeKey.MyTools, new NavigationMetadata(typeof(MyToolsView), typeof(MyToolsViewModel))},
                { NavigationTypeKey.OfferingStickyHeaderView, new NavigationMetadata(typeof(StickyHeaderView), typeof(OfferingViewModel))},
                { NavigationTypeKey.MyServicesStickyHeaderView, new NavigationMetadata(typeof(StickyHeaderView), typeof(MyServicesViewModel))},
                { NavigationTypeKey.MyServicesContent, new NavigationMetadata(typeof(StickyHeaderRootView), typeof(MyServicesContentViewModel))},
                { NavigationTypeKey.MyIndustryStickyHeaderView, new NavigationMetadata(typeof(StickyHeaderView), typeof(MyIndustryStickyHeaderViewModel))},
                { NavigationTypeKey.IAServicesStickyHeaderView, new NavigationMetadata(typeof(StickyHeaderView), typeof(IAServicesStickyHeaderViewModel))},
                { NavigationTypeKey.MyIndustryContent, new NavigationMetadata(typeof(StickyHeaderRootView), typeof(MyIndustryContentViewModel))},
                { NavigationTypeKey.IAServicesContent, new NavigationMetadata(typeof(StickyHeaderRootView), typeof(IAServicesContentViewModel))},
                { NavigationTypeKey.MyBusinessView, new NavigationMetadata(typeof(MyBusinessView), typeof(MyBusinessViewModel))},
                { NavigationTypeKey.AZView, new NavigationMetadata(typeof(AZView), typeof(AZViewModel))},
                { NavigationTypeKey.FullTextSearchView, new NavigationMetadata(typeof(FullTextSearchView), typeof(FullTextSearchViewModel))},
                { NavigationTypeKey.EFinderSearchView, new NavigationMetadata(typeof(EFinderSearchView), typeof(EFinderSearchViewModel))},
                { NavigationTypeKey.NewsItemView, new NavigationMetadata(typeof(NewsItemView), typeof(NewsItemViewModel))},
                { NavigationTypeKey.NewsOverviewStickyHeaderView, new NavigationMetadata(typeof(StickyHeaderView), typeof(NewsOverviewViewModel))},
                { NavigationTypeKey.NewsOverviewContent, new NavigationMetadata(typeof(StickyHeaderRootView), typeof(NewsOverviewContentViewModel))},
                { NavigationTypeKey.NotificationContent, new NavigationMetadata(typeof(StickyHeaderRootView), typeof(NewsNotificationsOverviewContentViewModel))},
                { NavigationTypeKey.NewsOverview, new NavigationMetadata(typeof(NewsOverviewListView), typeof(NewsOverviewListViewModel))},
                { NavigationTypeKey.NotificationsOverviewStickyHeaderView, new NavigationMetadata(typeof(StickyHeaderView), typeof(NewsNotificationsOverviewViewModel))},
                { NavigationTypeKey.NotificationsOverview, new NavigationMetadata(typeof(NewsNotificationsOverviewListView), typeof(NewsNotificationsOverviewListViewModel))},
                { NavigationTypeKey.BusinessView, new NavigationMetadata(typeof(StickyHeaderView), typeof(BusinessViewModel))},
                { NavigationTypeKey.BusinessViewContent, new NavigationMetadata(typeof(LorviRioStickyHeaderRootView), typeof(BusinessContentViewModel))},
                { NavigationTypeKey.BusinessPageView, new NavigationMetadata(typeof(BusinessPageView), typeof(BusinessPageViewModel))},
                { NavigationTypeKey.MySelectionFilterView, new NavigationMetadata(typeof(MySelectionView), typeof(MySelectionFilterViewModel))},
                { NavigationTypeKey.PortfolioView, new NavigationMetadata(typeof(PortfolioView), typeof(PortfolioViewModel))},
                { NavigationTypeKey.PortfolioMangerView, new NavigationMetadata(typeof(PortfolioDraftView), typeof(PortfolioDraftViewModel))},
                { NavigationTypeKey.DocumentDetailView, new NavigationMetadata(typeof(DocumentsDetailsView), typeof(DocumentsDetailsViewModel))},
                { NavigationTypeKey.EventsView, new NavigationMetadata(typeof(EventsView), typeof(EventsViewModel))},
                { NavigationTypeKey.EventsDetailsView, new NavigationMetadata(typeof(EventDetailsView), typeof(EventDetailsViewModel))},
                { NavigationTypeKey.PresentationMode, new NavigationMetadata(typeof(PresentationModeBrowserView), typeof(PresentationModeBrowserViewModel))},
                { NavigationTypeKey.LanguageAndCountriesView, new NavigationMetadata(typeof(LanguageAndCountryDownloadSelectorView), typeof(LanguageAndCountryDownloadSelectorPageViewModel))},
                { NavigationTypeKey.ContentDownloadView, new NavigationMetadata(typeof(ContentDownloadView), typeof(ContentDownloadPageViewModel))},
                { NavigationTypeKey.WelcomeVelbeVikView, new NavigationMetadata(typeof(WelcomeVelbeVikView), typeof(WelcomeVelbeVikViewModel))},
                { NavigationTypeKey.LoadingContent, new NavigationMetadata(typeof(LoadingContentView), typeof(LoadingContentViewModel))},
                { NavigationTypeKey.BusinessStreamSelector, new NavigationMetadata(typeof(BusinessStreamSelectorView), typeof(BusinessStreamSelectorPageViewModel))},
                { NavigationTypeKey.UserPreferences, new NavigationMetadata(typeof(UserPreferencesView), typeof(UserPreferencesViewModel))},
                { NavigationTypeKey.SalesPageView, new NavigationMetadata(typeof(PresentationStartSlideView), typeof(SalesPageViewModel))},
                { NavigationTypeKey.ContactInformationView, new NavigationMetadata(typeof(ContactInformationView), typeof(ContactInformationViewModel))},
                { NavigationTypeKey.ContactInformationDetailView, new NavigationMetadata(typeof(ContactInformationDetailView), typeof(ContactInformationDetailViewModel))},
                { NavigationTypeKey.WhatsNew, new NavigationMetadata(typeof(WhatsNewPage), typeof(WhatsNewViewModel))},
                { NavigationTypeKey.PdfPageSelector, new NavigationMetadata(typeof(PdfPageSelector), typeof(PdfPageSelectorViewModel))},
                { NavigationTypeKey.CreatedDocumentListView, new NavigationMetadata(typeof(PdfListView), typeof(PdfListViewModel))},
                { NavigationTypeKey.PdfList, new NavigationMetadata(typeof(LocalDocumentsView), typeof(PersonalDocumentsViewModel))},
                { NavigationTypeKey.StoredDocumentsList, new NavigationMetadata(typeof(StoredDocumentsView), typeof(StoredDocumentsViewModel))},
                { NavigationTypeKey.ImportedDocument, new NavigationMetadata(typeof(LocalDocumentsView), typeof(ImportedDocumentsViewModel))},
                { NavigationTypeKey.EditPdfName, new NavigationMetadata(typeof(EditPdfNameView), typeof(EditPdfNameViewModel))},
                { NavigationTypeKey.DocumentsManager, new NavigationMetadata(typeof(DocumentsManagerView), typeof(DocumentsManagerViewModel))},
                { NavigationTypeKey.Barcode, new NavigationMetadata(typeof(BarcodeScannerView), typeof(BarcodeScannerViewModel))},
                { NavigationTypeKey.BirdsEye, new NavigationMetadata(typeof(BirdsEyeView), typeof(BirdsEyeViewModel))},
                { NavigationTypeKey.NewContent, new NavigationMetadata(typeof(ContentAvailableView), typeof(ContentAvailableViewModel))},
                { NavigationTypeKey.PortfolioFolderView, new NavigationMetadata(typeof(PortfolioFolderView), typeof(PortfolioFolderViewModel))},
                { NavigationTypeKey.EditPortfolioFolderView, new NavigationMetadata(typeof(EditPortfolioFolderView), typeof(EditPortfolioFolderViewModel))},
                { NavigationTypeKey.RenamePdfFileName, new NavigationMetadata(typeof(RenamePdfFileView), typeof(RenamePdfFileViewModel))},
                { NavigationTypeKey.Industry, new NavigationMetadata(typeof(IndustryView), typeof(IndustryViewModel))},
                { NavigationTypeKey.ProductView, new NavigationMetadata(typeof(ProductView), typeof(ProductViewModel))},
                { NavigationTypeKey.OfferingContentView, new NavigationMetadata(typeof(StickyHeaderRootView), typeof(OfferingContentViewModel))},
                { NavigationTypeKey.ProductLineView, new NavigationMetadata(typeof(ProductLineView), typeof(ProductLineViewModel))},
                { NavigationTypeKey.ProductDetailView, new NavigationMetadata(typeof(SubProductDetailView), typeof(SubProductDetailViewModel))},
                { NavigationTypeKey.ProductFilterView, new NavigationMetadata(typeof(SubProductFilterView), typeof(SubProductFilterViewModel))},
                { NavigationTypeKey.ApplicationArea, new NavigationMetadata(typeof(ApplicationItemView), typeof(ProductLineViewModel))},
                { NavigationTypeKey.InstallBaseView, new NavigationMetadata(typeof(InstallBaseView), typeof(InstallBaseViewModel))},
                { NavigationTypeKey.InstallBaseContentView, new NavigationMetadata(typeof(InstallBaseContentView), typeof(InstallBaseContentViewModel))},
                { NavigationTypeKey.ServiceOfferingView, new NavigationMetadata(typeof(ServiceOfferingView), typeof(ServiceOfferingViewModel))},
                { NavigationTypeKey.ServiceOfferingContentView, new NavigationMetadata(typeof(ServiceOfferingContentView), typeof(ServiceOfferingContentViewModel))},
                { NavigationTypeKey.ShowMoreView, new NavigationMetadata(typeof(SearchShowMoreView), typeof(SearchShowMoreViewModel))},
                { NavigationTypeKey.LifecycleManagement, new NavigationMetadata(typeof(LifecycleManagementView), typeof(LifecycleManagementViewModel))},
                { NavigationTypeKey.PresentationEndSlideView, new NavigationMetadata(typeof(PresentationEndSlideView), typeof(SalesPageViewModel))},
                { NavigationTypeKey.MyProfileView, new NavigationMetadata(typeof(MyProfileView), typeof(MyProfileViewModel))},
                { NavigationTypeKey.WeChatContactView, new NavigationMetadata(typeof(WeChatContactView), typeof(WeChatContactViewModel))},
                { NavigationTypeKey.PartnersView, new NavigationMetadata(typeof(PartnersView), typeof(PartnersViewModel))},
                { NavigationTypeKey.Trainings, new NavigationMetadata(typeof(TrainingsView), typeof(TrainingsViewModel))},
                { NavigationTypeKey.TrainingDetailView, new NavigationMetadata(typeof(TrainingDetailsView), typeof(TrainingDetailsViewModel))},
                { NavigationTypeKey.ChinaProductLine, new NavigationMetadata(typeof(ChinaProductLineView), typeof(ChinaProductLineViewModel))},
                { NavigationTypeKey.AdHocEventView, new NavigationMetadata(typeof(StickyHeaderView), typeof(AdHocEventViewModel))},
                { NavigationTypeKey.AdHocEventContent, new NavigationMetadata(typeof(AdHocStickyHeaderRootView), typeof(AdHocEventContentViewModel))},
                { NavigationTypeKey.AdHocEventOverview, new NavigationMetadata(typeof(AdHocEventOverviewView), typeof(AdHocEventOverviewViewModel))},
                { NavigationTypeKey.AdHocEventHighlights, new NavigationMetadata(typeof(AdHocHighlightsView), typeof(AdHocHighlightsViewModel))},
                { NavigationTypeKey.AdHocEventProducts, new NavigationMetadata(typeof(AdHocProductsView), typeof(AdHocProductsViewModel))},
                { NavigationTypeKey.CommentView, new NavigationMetadata(typeof(SubProductCommentsListView), typeof(SubProductCommentsListViewModel))},
                { NavigationTypeKey.WebinarsAndCaseStudy, new NavigationMetadata(typeof(WebinarsAndCaseStudyView), typeof(WebinarsAndCaseStudyViewModel))},
                { NavigationTypeKey.CaseStudyWebinar, new NavigationMetadata(typeof(CaseStudyView), typeof(CaseStudyViewModel))},
                { NavigationTypeKey.Webinar, new NavigationMetadata(typeof(WebinarView), typeof(WebinarViewModel))},
                { NavigationTypeKey.PriceListView, new NavigationMetadata(typeof(PriceListView), typeof(PriceListViewModel))},
                { NavigationTypeKey.DocumentsBrowser, new NavigationMetadata(typeof(DocumentsBrowserView), typeof(DocumentsBrowserViewModel))}
            };
        }
    }
}
