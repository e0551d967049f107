/*
 * Gives each navigable view and navigation target a fixed number. Values 1 to 88 form the first
 * block, each member with an EnumDescription text. Values 89 to 377 form a second block with no
 * descriptions, listed in ordinal name order so that the numbers rise with the names. Zero has two
 * names, Empty and None, so both compare equal and default(NavigationTypeKey) matches either. C#
 * lets any int be cast to this enum, so a stored or received number outside 0 to 377 still
 * converts without error; Enum.IsDefined is the check that rejects it.
 */
using VelbeVik.Services.Network;

namespace VelbeVik.Services.Navigation
{
    /// <summary>
    /// Identifies every navigable view. Each member has an explicit number, so adding or reordering
    /// members does not shift existing values. New entries should take the next free number, and an
    /// existing number should never be reused for another view.
    /// </summary>
    public enum NavigationTypeKey
    {
        /// <summary>
        /// Zero is the default value of the enum, so an unset NavigationTypeKey reads as Empty
        /// rather than as a real view.
        /// </summary>
        Empty = 0,

        // 1 - 30
        [EnumDescription("Dashboard View")] Dashboard = 1,

        /// <summary>
        /// MyProducts (2) and MyProductView (248) are separate members with separate values, so a
        /// switch or comparison written for one does not catch the other.
        /// </summary>
        [EnumDescription("My Products View")] MyProducts = 2,

        [EnumDescription("My Industry View")] MyIndustry = 3,

        [EnumDescription("IAServices View")] IAServices = 4,

        [EnumDescription("My Business View")] MyBusiness = 5,

        /// <summary>
        /// AtoZ (6) and AToZ (89) differ only in the case of one letter. C# treats them as two
        /// members with different values, but any case-insensitive comparison of their names cannot
        /// tell them apart.
        /// </summary>
        [EnumDescription("A to Z View")] AtoZ = 6,

        [EnumDescription("Tools View")] Tools = 7,

        [EnumDescription("Full Text Search View")] FullTextSearch = 8,

        /// <summary>
        /// Settings (9), GoToSettings (200) and SettingsSearchResult (335) are three distinct
        /// values, so code that reacts to the settings view must name each key it is meant to
        /// handle.
        /// </summary>
        [EnumDescription("Settings View")] Settings = 9,

        [EnumDescription("News View")] News = 10,

        [EnumDescription("My Selection View")] MySelection = 11,

        [EnumDescription("Portfolio View")] Portfolio = 12,

        /// <summary>
        /// A portfolio that has been created but not yet saved gets its own view, separate from
        /// Portfolio.
        /// </summary>
        [EnumDescription("Newly created and unsaved portfolio's view")] PortfolioDraft = 13,

        [EnumDescription("Document Selection View")] DocumentsSelection = 14,

        [EnumDescription("Events View")] Events = 15,

        [EnumDescription("Event Details View")] EventDetails = 16,

        [EnumDescription("Presentation Mode View")] PresentationModeDocument = 17,

        /// <summary>
        /// LanguageAndCountryDownloadSelectorPage and ContentDownloadPage share the same
        /// description, so that text cannot tell them apart.
        /// </summary>
        [EnumDescription("Welcome Page View")] LanguageAndCountryDownloadSelectorPage = 18,

        /// <summary>
        /// ContentDownloadPage (19) and ContentDownloadView (131) are distinct values, so a check
        /// against one misses the other.
        /// </summary>
        [EnumDescription("Welcome Page View")] ContentDownloadPage = 19,

        [EnumDescription("Sales Mode Start View")] SalesModeStartSlide = 20,

        [EnumDescription("Contact Information View")] ContactInformation = 21,

        [EnumDescription("Contact Information detail View")] ContactInformationDetails = 22,

        [EnumDescription("Barcode Scanner View")] BarcodeScanner = 23,

        [EnumDescription("PDF Page Selector View")] PdfPageSelector = 24,

        [EnumDescription("PDF Documents List View")] PdfDocumentsList = 25,

        /// <summary>
        /// The attribute sits on its own line but still applies to the member that follows it,
        /// MySelectionPdfList, in the same way as the single-line entries.
        /// </summary>
        [EnumDescription("My Selection PDF List View")]
        MySelectionPdfList = 26,

        [EnumDescription("My Selection Imported Documents List View")]
        MySelectionImportedDocumentsList = 27,

        [EnumDescription("Edit PDF Name View")] EditPdfName = 28,

        [EnumDescription("Document Manager View")] DocumentsManager = 29,

        [EnumDescription("Documentation Section View")] DocumentationSection = 30,

        [EnumDescription("Bird's Eye View")] BirdsEye = 31,

        [EnumDescription("Content Available View")] ContentAvailable = 32,

        [EnumDescription("Portfolio Folder View")] PortfolioFolder = 33,

        [EnumDescription("Edit Portfolio Folder View")]
        EditPortfolioFolder = 34,

        /// <summary>
        /// RenamePdfFile (35) and RenamePdfFileName (328) are separate keys, so they do not match
        /// each other in comparisons.
        /// </summary>
        [EnumDescription("Rename File")] RenamePdfFile = 35,

        // 36 - 50
        [EnumDescription("Industry View")] Industry = 36,

        [EnumDescription("My Industry Root View")]
        MyIndustryContent = 37,

        [EnumDescription("IAServices Root View")]
        IAServicesContent = 38,

        [EnumDescription("Product View")] Product = 39,

        [EnumDescription("Offering Root View")]
        OfferingContent = 40,

        [EnumDescription("Product Line View")] ProductLine = 41,

        [EnumDescription("Product List View")] ProductList = 42,

        [EnumDescription("SubProduct detail View")]
        SubProductDetail = 43,

        [EnumDescription("SubProduct filter View")]
        SubProductFilter = 44,

        [EnumDescription("Application View")] Application = 45,

        [EnumDescription("MyServices View")] MyServices = 46,

        [EnumDescription("InstallBase View")] InstallBase = 47,

        [EnumDescription("InstallBase placeholder View")]
        InstallBaseContent = 48,

        [EnumDescription("MyServicesContent Root View")]
        MyServicesContent = 49,

        [EnumDescription("SeriveOffering View")]
        ServiceOffering = 50,

        // 51 - 60
        [EnumDescription("SeriveOffering placeholder View")]
        ServiceOfferingContent = 51,

        /// <summary>
        /// Login (52), LoginDone (225), LoginModal (226) and Partner_Login (288) each have their
        /// own number, so a test for one does not cover the others.
        /// </summary>
        [EnumDescription("Login View")] Login = 52,

        [EnumDescription("SalesMode End View")]
        SalesModeEndSlide = 53,

        [EnumDescription("Lifecycle management View")]
        LifecycleManagement = 54,

        [EnumDescription("What's new View")] WhatsNew = 55,

        [EnumDescription("Show more details View")]
        SearchShowMore = 56,

        [EnumDescription("My profile View")] MyProfile = 57,

        /// <summary>
        /// Shows a Wechat QR code for contact.
        /// </summary>
        [EnumDescription("Displays China Wechat QR code")]
        WechatContact = 58,

        [EnumDescription("List of Partners")] Partners = 59,

        [EnumDescription("News overview view")]
        NewsOverview = 60,

        // 61 - 70

        [EnumDescription("News overview content Root View")]
        NewsOverviewContent = 61,

        [EnumDescription("News overview list View")]
        NewsOverviewList = 62,

        /// <summary>
        /// Trainings (63), TrainingListView (361) and TrainingDetail (64) versus TrainingDetailView
        /// (359) and TrainingDetails (360) are all distinct values.
        /// </summary>
        [EnumDescription("List of Trainings")] Trainings = 63,

        [EnumDescription("Training detail")] TrainingDetail = 64,

        [EnumDescription("Notifications list")]
        Notifications = 65,

        [EnumDescription("News notifications overview list View")]
        NewsNotificationsOverviewList = 66,

        [EnumDescription("Our business")] Business = 67,

        [EnumDescription("Our business content")]
        BusinessContent = 68,

        [EnumDescription("Our business page")]
        OurBusinessPage = 69,

        [EnumDescription("My selection stored pdf list")]
        MySelectionStoredPdfList = 70,

        /// <summary>
        /// The ad-hoc event views run from 71 to 75; a new view for that feature would take the
        /// next free number.
        /// </summary>
        [EnumDescription("Ad-hoc event view")]
        AdHocEvent = 71,

        [EnumDescription("Ad-hoc event content root view")]
        AdHocEventContent = 72,

        [EnumDescription("Ad-hoc event overview view")]
        AdHocEventOverview = 73,

        [EnumDescription("Ad-hoc event highlights list view")]
        AdHocEventHighlights = 74,

        [EnumDescription("Ad-hoc event products view")]
        AdHocEventProducts = 75,

        // initial page navigation
        [EnumDescription("Welcome VelbeVik Initial Page View")]
        WelcomeVelbeVikView = 76,

        [EnumDescription("Choose the business stream Initial Page View")]
        BusinessStreamSelectorView = 77,

        [EnumDescription("User Preferences Initial Page View")]
        UserPreferencesView = 78,

        [EnumDescription("News notifications overview content View")]
        NewsNotificationsOverviewContent = 79,

        /// <summary>
        /// Logout (80) is the only member in the enum whose name mentions logging out.
        /// </summary>
        [EnumDescription("Logout View")] Logout = 80,

        [EnumDescription("Product Comments List View")]
        ProductComments = 81,

        [EnumDescription("Webinar and Case Study")]
        WebinarsAndCaseStudy = 82,

        [EnumDescription("Case Study")] CaseStudy = 83,

        /// <summary>
        /// Used for a blank view that shows an activity indicator.
        /// </summary>
        [EnumDescription("Blank view with activity indicator")]
        LoadingContentView = 84,

        /// <summary>
        /// Webinar (85), WebinarsAndCaseStudy (82), CaseStudyWebinar (121) and WebinarsPage (374)
        /// are four distinct values.
        /// </summary>
        [EnumDescription("Webinar")] Webinar = 85,

        /// <summary>
        /// EFinderSearch (86) is separate from EFinder (159), EFinderPage (160), EFinderResultsPage
        /// (161), EFinderSearchPage (162) and EFinderSearchView (163).
        /// </summary>
        [EnumDescription("eFinder search")] EFinderSearch = 86,

        /// <summary>
        /// PriceList (87), ChinaPriceList (123) and PriceListView (306) are different values. This
        /// is the last first-block member before DocumentsBrowser (88).
        /// </summary>
        [EnumDescription("PriceList")] PriceList = 87,
        
        /// <summary>
        /// The last of the original views; the members after it take the next free numbers.
        /// </summary>
        [EnumDescription("New documents browser")]
        DocumentsBrowser = 88,

        /// <summary>
        /// No view: the same value as Empty, which callers also test under this name.
        /// </summary>
        None = Empty,

        // keys that the callers use; NavigationViewFactory maps the menu, tile and root keys onto the views it creates
        AToZ = 89,
        /// <summary>
        /// From this member down, the name order follows ordinal character codes: upper-case
        /// letters sort before lower-case ones, which is why AToZ, AToZTab and AZView come before
        /// AccessoriesPresentation. If a new key is placed at its alphabetical position and given
        /// 378, every existing value stays the same, but the numbers are no longer in rising order.
        /// </summary>
        AToZTab = 90,
        /// <summary>
        /// AZView (91) and EmptyAZView (168) are separate keys, and neither one equals AtoZ (6),
        /// AToZ (89) or AtoZRoot (109).
        /// </summary>
        AZView = 91,
        AccessoriesPresentation = 92,
        AccessoriesSearchResult = 93,
        AdHocEventList = 94,
        AdHocEventPage = 95,
        AdHocEventView = 96,
        AdHocEventsRoot = 97,
        AdHocHighlights = 98,
        AdHocOverview = 99,
        AdHocProducts = 100,
        AddDocToPortfolios = 101,
        AllOffers = 102,
        AllOffersAtoZViewSecondLevel = 103,
        AllPartners = 104,
        AppUpdateView = 105,
        ApplicationArea = 106,
        ApplicationContentList = 107,
        ApplicationList = 108,
        AtoZRoot = 109,
        Barcode = 110,
        Basket = 111,
        BottomMyBusiness = 112,
        BottomMyServices = 113,
        Browser = 114,
        BrowserHeader = 115,
        BusinessPageView = 116,
        BusinessStreamSelector = 117,
        BusinessView = 118,
        BusinessViewContent = 119,
        BusinessesPage = 120,
        CaseStudyWebinar = 121,
        ChangeDocumentNameView = 122,
        ChinaPriceList = 123,
        ChinaProductLine = 124,
        CommentView = 125,
        CompositionView = 126,
        Connect3DWeb = 127,
        ContactInformationDetailView = 128,
        ContactInformationView = 129,
        Content = 130,
        ContentDownloadView = 131,
        ContentEntry = 132,
        ContentList = 133,
        ContractElement = 134,
        CreateFolder = 135,
        CreatedDocumentListView = 136,
        CrossWord = 137,
        CrossWordStart = 138,
        CustomNavigationList = 139,
        /// <summary>
        /// DashboardView (140) is a different value from Dashboard (1), so comparing against either
        /// key matches only its own number.
        /// </summary>
        DashboardView = 140,
        /// <summary>
        /// A member named Default (141) is not default(NavigationTypeKey). The language default is
        /// 0, which is Empty or None, so an unset field never equals Default.
        /// </summary>
        Default = 141,
        DemoContentEntry = 142,
        DocumentDetailView = 143,
        DocumentDetails = 144,
        DocumentManagerOurBusinessItems = 145,
        DocumentManagerView = 146,
        DocumentMasterView = 147,
        DocumentSearch = 148,
        DocumentSinglePage = 149,
        Documentation = 150,
        DocumentationFinder = 151,
        DocumentationSearch = 152,
        DocumentationSectionSearchResult = 153,
        DocumentsBrowserContext = 154,
        DocumentsDownload = 155,
        DocumentsRoot = 156,
        DocumentsView = 157,
        DownloadedDocuments = 158,
        /// <summary>
        /// EFinder (159) has no description, unlike EFinderSearch (86) in the first block.
        /// </summary>
        EFinder = 159,
        EFinderPage = 160,
        EFinderResultsPage = 161,
        EFinderSearchPage = 162,
        EFinderSearchView = 163,
        EditDocumentEmail = 164,
        EditNote = 165,
        EditPortfolioFolderView = 166,
        Editor = 167,
        EmptyAZView = 168,
        EmptyBirdsEyeView = 169,
        EquipmentGroupingList = 170,
        EquipmentRoot = 171,
        EventBrowser = 172,
        EventDetailView = 173,
        EventsDetailsView = 174,
        EventsView = 175,
        FullSearch = 176,
        FullTextSearchMoreResultsView = 177,
        FullTextSearchShowMore = 178,
        FullTextSearchView = 179,
        GalleryView = 180,
        GenericUserProfileView = 181,
        GoToAHEventBrowser = 182,
        GoToBarcodeScan = 183,
        GoToContactInfo = 184,
        GoToDocumentCategories = 185,
        GoToDocumentDownloadManager = 186,
        GoToEbDownloadSelection = 187,
        GoToLibrary = 188,
        GoToMyBusinessTreeAsPrimary = 189,
        GoToMyIndustry = 190,
        GoToMyOffering = 191,
        GoToMyPortfolio = 192,
        GoToMyProfile = 193,
        GoToMySelection = 194,
        GoToMyTools = 195,
        GoToNews = 196,
        GoToSearchResult = 197,
        GoToService = 198,
        GoToServiceDashboard = 199,
        GoToSettings = 200,
        GoToUpdateContentAvailable = 201,
        GoToWhatsNew = 202,
        Home = 203,
        IAServicesContentView = 204,
        IAServicesStickyHeaderView = 205,
        Import = 206,
        ImportedDocument = 207,
        ImportedDocumentDetail = 208,
        IndustrialBuildingsDocumentDetail = 209,
        IndustriesPage = 210,
        IndustryProfile = 211,
        /// <summary>
        /// Initial (212) and InitialLoadView (213) are separate values, and neither one equals the
        /// initial-page views 76 to 78.
        /// </summary>
        Initial = 212,
        InitialLoadView = 213,
        InstallBaseContentView = 214,
        InstallBaseView = 215,
        Instructions = 216,
        InstructionsDocumentDetail = 217,
        IntroductionView = 218,
        LanguageAndCountriesView = 219,
        LearningCenter = 220,
        Library = 221,
        LicenseDetails = 222,
        LoadingContent = 223,
        LocalPdfDetail = 224,
        LoginDone = 225,
        LoginModal = 226,
        LorviRioDocuments = 227,
        LowVoltageDocumentDetail = 228,
        MainFrame = 229,
        MediaGallery = 230,
        ModalWeb = 231,
        MoreTools = 232,
        MyBusinessRoot = 233,
        MyBusinessView = 234,
        MyIndustryGridRoot = 235,
        MyIndustryGridView = 236,
        MyIndustryListRoot = 237,
        MyIndustryListView = 238,
        MyIndustryProductRoot = 239,
        MyIndustryStickyHeaderView = 240,
        MyIndustryView = 241,
        MyInstallBase = 242,
        MyJump = 243,
        MyLifeCycleSubStage = 244,
        MyLifecycle = 245,
        MyOfferingTabPage = 246,
        MyPortfolioFolder = 247,
        MyProductView = 248,
        MyProfileView = 249,
        MySelectionAdd = 250,
        MySelectionFilterView = 251,
        MySelectionList = 252,
        MySelectionSelectTargetFolder = 253,
        MySelectionView = 254,
        MyServiceRoot = 255,
        MyServiceView = 256,
        MyServicesLifecycle = 257,
        MyServicesRoot = 258,
        MyServicesStickyHeaderView = 259,
        MyTools = 260,
        Navigation = 261,
        NewContent = 262,
        NewPortfolioItemShowDetail = 263,
        NewsDetailsWhatsHappening = 264,
        NewsDocumentDetail = 265,
        NewsItemView = 266,
        NewsList = 267,
        NewsListView = 268,
        NewsNotifications = 269,
        NewsOverviewContentList = 270,
        NewsOverviewListView = 271,
        NewsOverviewSecondView = 272,
        NewsOverviewStickyHeaderView = 273,
        NewsRoot = 274,
        NotificationContent = 275,
        NotificationsOverview = 276,
        NotificationsOverviewStickyHeaderView = 277,
        NotificationsRoot = 278,
        /// <summary>
        /// NullView (279) is an ordinary non-zero key. It does not equal None or Empty, so a test
        /// for "no view" against 0 does not catch it.
        /// </summary>
        NullView = 279,
        OfferingContentView = 280,
        OfferingPage = 281,
        OfferingStickyHeaderView = 282,
        OfferingTab = 283,
        OurBusinessRoot = 284,
        OurBusinessViews = 285,
        OurBusinessesList = 286,
        Overview = 287,
        /// <summary>
        /// The underscore is part of the member name, so Enum.ToString and Enum.Parse use the text
        /// Partner_Login exactly. It sorts before PartnersView because the underscore's character
        /// code is lower than that of the letter s.
        /// </summary>
        Partner_Login = 288,
        PartnersView = 289,
        PdfEditEditor = 290,
        PdfList = 291,
        PdfPageSelectorToPdfArrangeView = 292,
        PortfolioAddToMySelection = 293,
        PortfolioContent = 294,
        PortfolioFolderView = 295,
        PortfolioHomePage = 296,
        PortfolioMangerView = 297,
        PortfolioPresentation = 298,
        PortfolioProductDetail = 299,
        PortfolioProductFamily = 300,
        PortfolioRenameOrEdit = 301,
        PortfolioView = 302,
        PresentationEndSlide = 303,
        PresentationEndSlideView = 304,
        PresentationMode = 305,
        PriceListView = 306,
        ProductAndDetailMaster = 307,
        ProductCommentList = 308,
        ProductDetailView = 309,
        ProductDetails = 310,
        ProductDocuments = 311,
        ProductFamily = 312,
        ProductFilterView = 313,
        ProductLineDetails = 314,
        ProductLineView = 315,
        ProductMap = 316,
        ProductOptions = 317,
        ProductSearch = 318,
        ProductSearchResult = 319,
        ProductView = 320,
        ProfileInfoView = 321,
        Provisioning = 322,
        PushDataUpdatePopup = 323,
        QrScan = 324,
        QuickAccessTab = 325,
        RangeInfo = 326,
        ReferenceCodeView = 327,
        RenamePdfFileName = 328,
        SalesPageView = 329,
        Scanner = 330,
        SelectedContentDetails = 331,
        ServiceOfferingContentView = 332,
        ServiceOfferingView = 333,
        ServicePage = 334,
        SettingsSearchResult = 335,
        /// <summary>
        /// Settings_Contact (336) follows SettingsSearchResult (335) in ordinal order because the
        /// character code of upper-case S is lower than that of the underscore.
        /// </summary>
        Settings_Contact = 336,
        SharePointPage = 337,
        ShowDocumentPage = 338,
        ShowDocuments = 339,
        ShowMoreView = 340,
        ShowWeChatView = 341,
        SingleProduct = 342,
        SingleProductDocuments = 343,
        SingleProducts = 344,
        SoldToDetailsView = 345,
        SparePart = 346,
        /// <summary>
        /// Splash (347) and SplashScreen (348) are adjacent but separate values.
        /// </summary>
        Splash = 347,
        SplashScreen = 348,
        StickyHeaderContent = 349,
        StoredDocumentsList = 350,
        StoredPdfDetail = 351,
        SubNavigation = 352,
        SubProduct = 353,
        SubProductDetails = 354,
        SubViewDocumentsManager = 355,
        TestCaseSearchResult = 356,
        ToolsPage = 357,
        TrainingApp = 358,
        TrainingDetailView = 359,
        TrainingDetails = 360,
        TrainingListView = 361,
        TrainingMap = 362,
        UpdateAvailable = 363,
        UpdateContent = 364,
        Updates = 365,
        UpdatesRoot = 366,
        UserPreferences = 367,
        UserProfile = 368,
        UserQuiz = 369,
        VideoDetail = 370,
        VideoView = 371,
        WeChatContactView = 372,
        WebView = 373,
        WebinarsPage = 374,
        WelcomeView = 375,
        WordSearch = 376,
        /// <summary>
        /// WordSearchStart holds the highest value, 377, so the next free number is 378.
        /// Enum.GetValues lists None and Empty both at 0, and Enum.ToString of 0 may return either
        /// name.
        /// </summary>
        WordSearchStart = 377
    }
}
