/*
 * Numbers the kinds of content items, from the tree root (0) through product, document, news and
 * support kinds to a block of sequential values starting at 524288. Some names are aliases that
 * share another member's value, so such a number carries more than one name and cannot tell them
 * apart. The System import serves the Obsolete attributes.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    /// <summary>
    /// Most values are powers of two, but the groups after 256 and 262144 continue with +1, +2 and
    /// so on, so values must not be tested as bit flags.
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Root is 0, the value a ContentType field holds when nothing was set.
        /// </summary>
        Root = 0,
        ProductFamily = 1,
        ProductLine = 2,
        ProductList = 4,
        Product = 8,
        /// <summary>
        /// From here values are small consecutive numbers, so a mask test gives wrong answers:
        /// Application (9) &amp; Product (8) equals 8, and NewTreeElement (12) contains the
        /// ProductList bit 4.
        /// </summary>
        Application = 9,
        InstallBase = 10,
        ServiceOffering = 11,
        NewTreeElement = 12,
        /// <summary>
        /// 13 is unused, and 14 also overlaps the bits of ProductLine, ProductList and Product (2 +
        /// 4 + 8).
        /// </summary>
        LifeCycleManagementFamily = 14,

        /// <summary>
        /// Kept so serialized values still map to a member.
        /// </summary>
        [Obsolete("To be removed after 5.0")]
        ObsoleteIndustry = 16,

        /// <summary>
        /// ObsoleteApplication (32) is a separate value from Application (9); the Obsolete
        /// attribute only makes code that uses it raise a compiler warning.
        /// </summary>
        [Obsolete("To be removed after 5.0")]
        ObsoleteApplication = 32,
        Solution = 64,
        Business = 128,

        // Document
        Document = 256,
        /// <summary>
        /// Document subtypes directly follow Document = 256.
        /// </summary>
        LocalDocument = 257,
        Folder = 258,
        PortfolioUrl = 259,

        SalesTool = 512,

        // Website
        Website = 1024,

        //KeyDocuments
        KeyDocument = 2048,

        AtoZ = 4096,

        // Training
        Training = 8192,

        // E-Shop
        EShop = 16384,

        // Sub-Product
        SubProduct = 32768,

        // News
        NewsOverviewList = 65536,
        NewsNotificationsOverviewList = 131072,
        OurBusiness = 262144,
        /// <summary>
        /// Follow-up values after OurBusiness = 262144.
        /// </summary>
        LorviRio = 262145,
        Campaign = 262146,

        Contacts = 262147,

        // Support Center
        FAQ = 262148,
        /// <summary>
        /// These aliases add no new values: InstalledBase is 10, Contact is 262147, InternalFAQ is
        /// 262148 and LifecycleManagementFamily is 14, so a switch cannot list an alias and its
        /// target as separate cases.
        /// </summary>
        InstalledBase = InstallBase,
        Contact = Contacts,
        InternalFAQ = FAQ,
        LifecycleManagementFamily = LifeCycleManagementFamily,
        /// <summary>
        /// Unspecified is 2^19 (524288), and every member after it counts up by one, ending at
        /// CoreStudio (524371).
        /// </summary>
        Unspecified = 524288,
        None = 524289,
        Null = 524290,
        NA = 524291,
        Invalid = 524292,
        Pdf = 524293,
        AhOverviewFolder = 524294,
        AllOffers = 524295,
        AllProducts = 524296,
        AnyDocumentation = 524297,
        ApplicationArea = 524298,
        Base = 524299,
        Branch = 524300,
        Category = 524301,
        Composition = 524302,
        CostInformation = 524303,
        Custom = 524304,
        CustomerChallenges = 524305,
        Dashboard = 524306,
        Divider = 524307,
        DocumentLibrary = 524308,
        EdgeModule = 524309,
        ExternalDocument = 524310,
        Feature = 524311,
        File = 524312,
        FilesGroup = 524313,
        Frame = 524314,
        Gallery = 524315,
        Group = 524316,
        Html = 524317,
        IServiceArticle = 524318,
        IServiceChecklist = 524319,
        /// <summary>
        /// Industry (524320) is a different value from ObsoleteIndustry (16).
        /// </summary>
        Industry = 524320,
        JourneyConnect = 524321,
        JourneyConnectPowerCookingFormula = 524322,
        JourneyConnectPowerIn = 524323,
        LifeCycle = 524324,
        LifeCycleStage = 524325,
        LifeCycleSubStage = 524326,
        Link = 524327,
        List = 524328,
        LocalSaved = 524329,
        Marketing = 524330,
        MarketingDocuments = 524331,
        Menu = 524332,
        MyBusiness = 524333,
        NavigationNode = 524334,
        NewsNotifications = 524335,
        NewsOverview = 524336,
        Note = 524337,
        NotificationsOverview = 524338,
        ObjectData = 524339,
        OtherNavigation = 524340,
        ParameterDataConfiguration = 524341,
        PdfCatalog = 524342,
        PdfExternal = 524343,
        PerformanceAgreement = 524344,
        Pictures = 524345,
        PisProduct = 524346,
        PisProductVersion = 524347,
        Plain = 524348,
        Plugin = 524349,
        Portfolio = 524350,
        PortfolioContainer = 524351,
        PortfolioFamily = 524352,
        PortfolioFolder = 524353,
        PredefinedFolder = 524354,
        ProductDetail = 524355,
        Range = 524356,
        ReferenceCode = 524357,
        ScrollLinkExternal = 524358,
        Segment = 524359,
        Service = 524360,
        SoftwareUpdatesCategory = 524361,
        SubIndustry = 524362,
        SystemPackage = 524363,
        TecDoc = 524364,
        UserCreated = 524365,
        UserDocument = 524366,
        Video = 524367,
        WebLink = 524368,
        WhyJourneyConnect = 524369,
        /// <summary>
        /// PDF is an alias of Pdf (524293), not a new value, so CustomUrl continues the count at
        /// 524370.
        /// </summary>
        PDF = Pdf,
        CustomUrl = 524370,
        CoreStudio = 524371
    }
}
