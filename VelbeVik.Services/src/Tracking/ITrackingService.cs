/*
 * Names the app's usage events and declares the service that records one event at a time. Each
 * EventsToTrack member carries a DescriptionAttribute whose text is the name that gets recorded,
 * but ITrackingService.TrackEvent accepts only a string. A caller therefore reads a member's
 * description and passes that text on. Nothing here ties the enum to the interface by type, so any
 * string can be recorded and nothing checks that it matches a description. Members have no
 * explicit values, so their numbers run from zero in declaration order.
 */
namespace VelbeVik.Services.Tracking
{
    /// <summary>
    /// Events sent to usage tracking; the Description text is the name that gets recorded.
    /// </summary>
    public enum EventsToTrack
    {
        /// <summary>
        /// The descriptions are the stored event names, so renaming one splits the reports into an
        /// old and a new name.
        /// </summary>
        [System.ComponentModel.Description("Register to training")]
        RegisterToTraining,

        /// <summary>
        /// Pairs with RegisterToTraining as the opposite action, recorded under its own separate
        /// name.
        /// </summary>
        [System.ComponentModel.Description("Unregister from training")]
        UnregisterFromTraining,

        [System.ComponentModel.Description("Search field in training section")]
        SearchFieldInTraining,

        /// <summary>
        /// The single quotes are part of the recorded name, so any report that filters on this
        /// event must include them exactly.
        /// </summary>
        [System.ComponentModel.Description("User opens 'show more' on trainings")]
        UserOpensShowMoreTrainings,

        /// <summary>
        /// Profile choices also have members further down (MyProfileChange and ProfileSelect names)
        /// with different description strings. Each string is counted as its own event, so a count
        /// under one name leaves out the others.
        /// </summary>
        [System.ComponentModel.Description("My profile user select industry")]
        MyProfileUserSelectIndustry,

        [System.ComponentModel.Description("My profile user select relationship")]
        MyProfileUserSelectRelationship,

        [System.ComponentModel.Description("My profile user select product")]
        MyProfileUserSelectProduct,

        /// <summary>
        /// Opening an event from the dashboard and from the Event section are told apart only by
        /// which of these two members the caller picks.
        /// </summary>
        [System.ComponentModel.Description("User opens an event from dashboard")]
        UserOpensEventFromDashboard,

        [System.ComponentModel.Description("User opens an event from Event section")]
        UserOpensEventFromEventSection,

        /// <summary>
        /// EventFilterRegion further down has a different description, so it is recorded separately
        /// from this country filter event.
        /// </summary>
        [System.ComponentModel.Description("User uses country filter in event section")]
        UserUsesCountryFilterInEventSection,

        [System.ComponentModel.Description("User opens a news")]
        UserOpensNews,

        [System.ComponentModel.Description("User opens news section")]
        UserOpensNewsSection,

        /// <summary>
        /// As with other quoted section names, the quotes around Technical Support are kept in the
        /// recorded text.
        /// </summary>
        [System.ComponentModel.Description("User opens 'Technical Support'")]
        UserOpensTechnicalSupport,

        /// <summary>
        /// ProductFromRecentlyViewedSection further down drops the leading "User opens a", so the
        /// two are recorded as separate events.
        /// </summary>
        [System.ComponentModel.Description("User opens a product from recently viewed section")]
        UserOpensProductFromRecentlyViewedSection,

        [System.ComponentModel.Description("User opens services section")]
        UserOpensServicesSection,

        [System.ComponentModel.Description("User opens 'Service products and life cycle'")]
        UserOpensServiceProductsAndLifeCycle,

        [System.ComponentModel.Description("User opens 'Browse our service offering'")]
        UserOpensBrowseOurServiceOffering,

        [System.ComponentModel.Description("User opens 'Lifecycle Management'")]
        UserOpensLifecycleManagement,

        [System.ComponentModel.Description("User opens 'Business' section")]
        UserOpensBusinessSection,

        [System.ComponentModel.Description("User opens 'Our Business'")]
        UserOpensOurBusiness,

        [System.ComponentModel.Description("User opens 'My Selection'")]
        UserOpensMySelection,

        /// <summary>
        /// The member name says Click but the description says "clicks"; only the description text
        /// is recorded.
        /// </summary>
        [System.ComponentModel.Description("User clicks on 'Add new presentation'")]
        UserClickAddNewPresentation,

        [System.ComponentModel.Description("User opens KeyDocuments")]
        UserOpensKeyDocuments,

        [System.ComponentModel.Description("User click 'Presentation Mode'")]
        UserClickPresentationMode,

        /// <summary>
        /// The four social network events here have counterparts further down, such as
        /// FacebookOpen, whose shorter descriptions record under different names.
        /// </summary>
        [System.ComponentModel.Description("User opens Facebook")]
        UserOpensFacebook,

        [System.ComponentModel.Description("User opens LinkedIn")]
        UserOpensLinkedIn,

        [System.ComponentModel.Description("User opens Twitter")]
        UserOpensTwitter,

        [System.ComponentModel.Description("User opens Youtube")]
        UserOpensYoutube,

        [System.ComponentModel.Description("User shares application")]
        UserSharesApplication,

        [System.ComponentModel.Description("User clicks section in Industry or in Offering")]
        UserClickSectionInIndustryOrOffering,

        [System.ComponentModel.Description("User opens 'Configure the product'")]
        UserOpensConfigureProduct,

        /// <summary>
        /// The description mentions a product share even though the member name does not; the
        /// recorded name is the description.
        /// </summary>
        [System.ComponentModel.Description("User clicks 'Share' product")]
        UserClickShare,

        [System.ComponentModel.Description("User clicks 'Contacts' tile")]
        UserClickContactsTile,

        [System.ComponentModel.Description("User clicks 'Add to My Selection'")]
        UserClickAddToMySelection,

        /// <summary>
        /// Successful and failed scans are recorded under this pair of names, while
        /// BarcodeScannerSuccess and BarcodeScannerFailed further down carry different strings and
        /// are counted apart.
        /// </summary>
        [System.ComponentModel.Description("User scans the product successfully")]
        UserScansProductSuccessfully,

        [System.ComponentModel.Description("User scans the products unsuccessfully")]
        UserScansProductsUnsuccessfully,

        /// <summary>
        /// Unlike the store event that follows, this description is a full sentence rather than a
        /// short store name.
        /// </summary>
        [System.ComponentModel.Description("User clicks 'Web Page' button to go on product details site")]
        GoToProductWebPageUserClick,

        /// <summary>
        /// The description here does not follow the member name; the recorded name is the
        /// description text.
        /// </summary>
        [System.ComponentModel.Description("Mirakl Store")]
        GoToLojaStorePageUserClick,

        /// <summary>
        /// The six Ad-Hoc event section descriptions share the prefix "Ad-Hoc event section - ",
        /// which keeps them apart from other ad hoc names such as "Ad hoc event landing".
        /// </summary>
        [System.ComponentModel.Description("Ad-Hoc event section - User clicks on Ad-hoc event")]
        AdHocEventSectionUserClicksOnAdHocEvent,

        [System.ComponentModel.Description("Ad-Hoc event section - User clicks on Event tab")]
        AdHocEventSectionUserClicksOnEventTab,

        [System.ComponentModel.Description("Ad-Hoc event section - User clicks on Highlights")]
        AdHocEventSectionUserClicksOnHighlights,

        /// <summary>
        /// The quotes around "go to page" are typographic characters, not plain apostrophes, and a
        /// recorded name only matches text that uses the same characters.
        /// </summary>
        [System.ComponentModel.Description("Ad-Hoc event section - User clicks on ‘go to page’ button in Highlights")]
        AdHocEventSectionUserClicksOnGoToPageButtonInHighlights,

        [System.ComponentModel.Description("Ad-Hoc event section - User clicks on Products tab")]
        AdHocEventSectionUserClicksOnProductsTab,

        [System.ComponentModel.Description("Ad-Hoc event section - User clicks on associated Product")]
        AdHocEventSectionUserClicksOnAssociatedProduct,

        /// <summary>
        /// The Documents section events share a prefix, unlike DocumentationSectionCopyURL and
        /// DocumentationSectionOpenPDF further down, whose shorter descriptions are counted
        /// separately.
        /// </summary>
        [System.ComponentModel.Description("Documents section - User clicks on Documentation section")]
        DocumentsSectionUserClicksOnDocumentationSection,

        [System.ComponentModel.Description("Documents section - User opens document in Documentation section")]
        DocumentsSectionUserOpensDocumentInDocumentationSection,

        [System.ComponentModel.Description("Document - User clicks on Share button on the document")]
        DocumentUserClicksOnShareButtonOnTheDocument,

        [System.ComponentModel.Description("Document - User clicks on e-mail button on the document")]
        DocumentUserClicksOnEmailButtonOnTheDocument,

        [System.ComponentModel.Description("Document - User clicks on share document url button on the document")]
        DocumentUserClicksOnShareDocumentUrlButtonOnTheDocument,

        [System.ComponentModel.Description("User opens Events section")]
        UserOpensEventsSection,

        /// <summary>
        /// Selecting and deselecting the distributor flag form a pair. DistributorSelected further
        /// down uses yet another string.
        /// </summary>
        [System.ComponentModel.Description("Distributor - flag selected")]
        DistributorFlagSelected,

        [System.ComponentModel.Description("Distributor - flag deselected")]
        DistributorFlagDeselected,

        [System.ComponentModel.Description("User opens product from product family")]
        UserOpensProductFromProductFamily,

        [System.ComponentModel.Description("User opens my business Bundling And Packaging")]
        UserOpensBundlingAndPackaging,

        [System.ComponentModel.Description("Tool in product view opened")]
        ToolInProductViewOpened,

        [System.ComponentModel.Description("Tool in tool section opened")]
        ToolInToolSectionOpened,

        [System.ComponentModel.Description("Show more tools clicked")]
        ToolsShowMoreClicked,

        /// <summary>
        /// The two China APK events cover the update prompt's accept and postpone choices.
        /// </summary>
        [System.ComponentModel.Description("User clicked update app - China APK")]
        ChinaAPKupdate,

        [System.ComponentModel.Description("User clicked update later app - China APK")]
        ChinaAPKupdateLater,

        /// <summary>
        /// NotificationOpenedFromTray further down has its own description, so a launch from a
        /// notification and an open from the tray are counted under different names.
        /// </summary>
        [System.ComponentModel.Description("Push Notification App Launch")]
        AppEnteredFromNotification,

        /// <summary>
        /// The two contact form events tell the dashboard tile apart from the app bar shortcut.
        /// </summary>
        [System.ComponentModel.Description("Tile Contact form")]
        UserClickPardotCampaignTile,

        [System.ComponentModel.Description("AppBar Contact form")]
        UserClickPardotCampaignShortcut,

        /// <summary>
        /// The next members break the naming pattern, but only their descriptions are recorded.
        /// </summary>
        [System.ComponentModel.Description("Open Webinars")]
        Webinar_section,

        [System.ComponentModel.Description("Open Case Study")]
        CaseStudy_section,

        [System.ComponentModel.Description("Open Case Study China")]
        CaseStudyChina_section,

        [System.ComponentModel.Description("User opens Training WebPage")]
        UserOpensTrainingWebPage,

        /// <summary>
        /// For this member and the AH members after it, the description equals the member name, so
        /// ToString and the description give the same text. For most other members they differ.
        /// </summary>
        [System.ComponentModel.Description("MarketingSalesTileCN")]
        MarketingSalesTileCN,

        [System.ComponentModel.Description("AHHighlights_Click")]
        AHHighlights_Click,

        [System.ComponentModel.Description("AHOverview_Highlights")]
        AHOverview_Highlights,

        [System.ComponentModel.Description("AHOverview_Overview")]
        AHOverview_Overview,

        [System.ComponentModel.Description("AHOverview_Products")]
        AHOverview_Products,

        [System.ComponentModel.Description("Ability services clicked")]
        AbilityServicesClicked,

        [System.ComponentModel.Description("Ad hoc event landing")]
        AdHocEventLanding,

        [System.ComponentModel.Description("Add product to portfolio")]
        AddProductToPortfolio,

        [System.ComponentModel.Description("Barcode scanner failed")]
        BarcodeScannerFailed,

        [System.ComponentModel.Description("Barcode scanner success")]
        BarcodeScannerSuccess,

        [System.ComponentModel.Description("Building and packing clicked")]
        BuildingAndPackingClicked,

        [System.ComponentModel.Description("Campaign clicked")]
        CampaignClicked,

        [System.ComponentModel.Description("Case studies for china viewed")]
        CaseStudiesForChinaViewed,

        [System.ComponentModel.Description("Case studies viewed")]
        CaseStudiesViewed,

        /// <summary>
        /// Switching into distributor mode and back to default mode form a pair of opposite events.
        /// </summary>
        [System.ComponentModel.Description("Change to channel distributor mode")]
        ChangeToChannelDistributorMode,

        [System.ComponentModel.Description("Change to default mode")]
        ChangeToDefaultMode,

        [System.ComponentModel.Description("Clicked on amount of tools")]
        ClickedOnAmountOfTools,

        [System.ComponentModel.Description("Configure product")]
        ConfigureProduct,

        [System.ComponentModel.Description("Contact")]
        Contact,

        [System.ComponentModel.Description("Contact clicked")]
        ContactClicked,

        [System.ComponentModel.Description("Dashboard marketing sales clicked")]
        DashboardMarketingSalesClicked,

        [System.ComponentModel.Description("Displayed industry page")]
        DisplayedIndustryPage,

        [System.ComponentModel.Description("Distributor selected")]
        DistributorSelected,

        [System.ComponentModel.Description("Documentation section copy URL")]
        DocumentationSectionCopyURL,

        [System.ComponentModel.Description("Documentation section open PDF")]
        DocumentationSectionOpenPDF,

        [System.ComponentModel.Description("Event detail view")]
        EventDetailView,

        [System.ComponentModel.Description("Event filter region")]
        EventFilterRegion,

        [System.ComponentModel.Description("Events page view")]
        EventsPageView,

        [System.ComponentModel.Description("Facebook open")]
        FacebookOpen,

        /// <summary>
        /// The store popup's close and open events are declared close first; their order affects
        /// only the numeric values, not the recorded names.
        /// </summary>
        [System.ComponentModel.Description("Hma open store popup close")]
        HmaOpenStorePopupClose,

        [System.ComponentModel.Description("Hma open store popup open")]
        HmaOpenStorePopupOpen,

        [System.ComponentModel.Description("Linked in open")]
        LinkedInOpen,

        [System.ComponentModel.Description("My lifecycle")]
        MyLifecycle,

        [System.ComponentModel.Description("My profile change industry")]
        MyProfileChangeIndustry,

        [System.ComponentModel.Description("My profile change product group")]
        MyProfileChangeProductGroup,

        /// <summary>
        /// The recorded text keeps "relation ship" as two words, so queries must use that spelling
        /// to match.
        /// </summary>
        [System.ComponentModel.Description("My profile change relation ship")]
        MyProfileChangeRelationShip,

        [System.ComponentModel.Description("My services")]
        MyServices,

        [System.ComponentModel.Description("My services install base")]
        MyServicesInstallBase,

        [System.ComponentModel.Description("My services offerings")]
        MyServicesOfferings,

        [System.ComponentModel.Description("News click")]
        NewsClick,

        [System.ComponentModel.Description("News details view")]
        NewsDetailsView,

        [System.ComponentModel.Description("Notification opened from tray")]
        NotificationOpenedFromTray,

        [System.ComponentModel.Description("Open a tool")]
        OpenATool,

        [System.ComponentModel.Description("Open a upcoming event")]
        OpenAUpcomingEvent,

        [System.ComponentModel.Description("Open in news feed")]
        OpenInNewsFeed,

        [System.ComponentModel.Description("Our business section viewed")]
        OurBusinessSectionViewed,

        /// <summary>
        /// Like the AH members above, this description is identical to the member name, including
        /// the underscore.
        /// </summary>
        [System.ComponentModel.Description("PAGE_AHOverview")]
        PAGE_AHOverview,

        [System.ComponentModel.Description("Pardot menu entry clicked")]
        PardotMenuEntryClicked,

        [System.ComponentModel.Description("Product from recently viewed section")]
        ProductFromRecentlyViewedSection,

        [System.ComponentModel.Description("Profile product group")]
        ProfileProductGroup,

        [System.ComponentModel.Description("Profile select industry")]
        ProfileSelectIndustry,

        [System.ComponentModel.Description("Profile select relationship")]
        ProfileSelectRelationship,

        [System.ComponentModel.Description("Sales mode activated")]
        SalesModeActivated,

        [System.ComponentModel.Description("Share app via email")]
        ShareAppViaEmail,

        [System.ComponentModel.Description("Subproduct detail mirakle store url given")]
        SubproductDetailMirakleStoreUrlGiven,

        [System.ComponentModel.Description("Subproduct detail web link given")]
        SubproductDetailWebLinkGiven,

        [System.ComponentModel.Description("Tool open")]
        ToolOpen,

        [System.ComponentModel.Description("Training website visited")]
        TrainingWebsiteVisited,

        [System.ComponentModel.Description("Trainings banner clicked")]
        TrainingsBannerClicked,

        [System.ComponentModel.Description("Twitter open")]
        TwitterOpen,

        [System.ComponentModel.Description("Webinars viewed")]
        WebinarsViewed,

        [System.ComponentModel.Description("Youtube open")]
        YoutubeOpen,

        /// <summary>
        /// The last three members describe screens and favorites. A new member added after
        /// AllFavoritesNew leaves every earlier value unchanged, while one inserted higher up
        /// shifts the values of all members below it.
        /// </summary>
        [System.ComponentModel.Description("All favorites screen")]
        AllFavoritesScreen,

        [System.ComponentModel.Description("Key documents screen")]
        KeyDocumentsScreen,

        [System.ComponentModel.Description("All favorites new")]
        AllFavoritesNew,
    }

    /// <summary>
    /// Records one usage event by name, usually an EventsToTrack description.
    /// </summary>
    public interface ITrackingService
    {
        /// <summary>
        /// Takes a plain string, not an EventsToTrack value. A caller that passes a member's
        /// ToString records the member name instead of its description. For example, UserOpensNews
        /// would be recorded as "UserOpensNews" rather than "User opens a news", which splits it
        /// from the events recorded under the description.
        /// </summary>
        void TrackEvent(string eventName);
    }
}
