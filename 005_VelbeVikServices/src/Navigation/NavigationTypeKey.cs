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

        [EnumDescription("My Products View")] MyProducts = 2,

        [EnumDescription("My Industry View")] MyIndustry = 3,

        [EnumDescription("IAServices View")] IAServices = 4,

        [EnumDescription("My Business View")] MyBusiness = 5,

        [EnumDescription("A to Z View")] AtoZ = 6,

        [EnumDescription("Tools View")] Tools = 7,

        [EnumDescription("Full Text Search View")] FullTextSearch = 8,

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

        [EnumDescription("Welcome Page View")] ContentDownloadPage = 19,

        [EnumDescription("Sales Mode Start View")] SalesModeStartSlide = 20,

        [EnumDescription("Contact Information View")] ContactInformation = 21,

        [EnumDescription("Contact Information detail View")] ContactInformationDetails = 22,

        [EnumDescription("Barcode Scanner View")] BarcodeScanner = 23,

        [EnumDescription("PDF Page Selector View")] PdfPageSelector = 24,

        [EnumDescription("PDF Documents List View")] PdfDocumentsList = 25,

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

        [EnumDescription("Webinar")] Webinar = 85,

        [EnumDescription("eFinder search")] EFinderSearch = 86,

        [EnumDescription("PriceList")] PriceList = 87,
        
        /// <summary>
        /// The highest value in use. Any new member should come after it.
        /// </summary>
        [EnumDescription("New documents browser")]
        DocumentsBrowser = 88
    }
}
