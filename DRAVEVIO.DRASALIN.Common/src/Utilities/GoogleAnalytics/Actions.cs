/*
 * Names each user action that GoogleAnalyticsGateway.TrackAction hands to the analytics client as
 * an enum value, and pairs it with a readable label in its Description attribute. The numbers run
 * from 0 to 95 with none skipped. Several actions look alike but are kept apart by number, such as
 * OpenTool and OpenATool. Member name and label often differ, so code that matches on a label must
 * use the Description text, not the name.
 */
using System.ComponentModel;

namespace DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics
{
	/// <summary>
	/// Tracked action names. Every member has an explicit number, so new actions take the next free
	/// number and existing ones keep theirs. The Description text is read by reflection for a
	/// label.
	/// </summary>
	public enum Actions
	{
        /// <summary>
        /// PageShared is 0 and so is default(Actions), which means an Actions field that was never
        /// set reads as PageShared.
        /// </summary>
        [Description("Page shared")]
		PageShared = 0,

        [Description("Page shared via e-mail")]
		PageSharedViaEmail = 1,

        [Description("Added to my selection")]
		AddedToMySelection = 2,

        [Description("Added to favorites")]
		AddedToFavorites = 3,

        /// <summary>
        /// Counted apart from AddedToMySelection (2). The label marks the click rather than the
        /// finished add.
        /// </summary>
        [Description("User clicked add to my selection")]
		ClickedAddToMySelection = 4,

        [Description("Presentation created")]
		PresentationCreated = 5,

        [Description("PDF created")]
		PdfCreated = 6,

        /// <summary>
        /// This and ToolInToolSectionOpened (8) record the same kind of event from two places, so
        /// each has its own number.
        /// </summary>
        [Description("Tool in product view opened")]
		ToolInProductViewOpened = 7,

        [Description("Tool in tool section opened")]
		ToolInToolSectionOpened = 8,

        [Description("Show more tools clicked")]
		ToolsShowMoreClicked = 9,

        [Description("Event added to calendar")]
		EventAddedToCalendar = 10,

        [Description("Searching")]
		Searching = 11,

        [Description("Documents filtered")]
		DocumentsFiltered = 12,

        /// <summary>
        /// The label "Push Notification App Launch" shares no words with the member name, so
        /// searching labels for the name finds nothing.
        /// </summary>
        [Description("Push Notification App Launch")]
		AppEnteredFromNotification = 13,

        [Description("Industry and relationships selected")]
		ExternalUserMyIndustryAndRelationshipSelected = 14,

        /// <summary>
        /// The missing spaces around = here and on the next member do not change the value, which
        /// is still 15.
        /// </summary>
        [Description("Barcode scan successful")]
		BarcodeScanSuccessful=15,

        [Description("Barcode scan failed")]
		BarcodeScanFailed=16,

        [Description("File download")]
		FileDownload = 17,

        [Description("My profile list of selected industries")]
		MyProfileSaveIndustries = 18,
        
        [Description("News selected categories")]
		NewsSelectedCategories = 19,

        /// <summary>
        /// The double space in the description is part of the text and is kept as is.
        /// </summary>
        [Description("News  user opens URL")]
        NewsUrl = 20,

        [Description("Open trainings section")]
        OpenTrainingsSection = 21,

        [Description("Open events section")]
        OpenEventsSection = 22,

        [Description("Distributor Flag")]
		DistributorFlag = 23,

        /// <summary>
        /// The spelling "Abbility" appears in both the name and the label. Correcting the label
        /// changes the text read for number 24.
        /// </summary>
        [Description("Open Dravevio Abbility")]
		DravevioAbbility = 24,
        
        [Description("Open Dravevio Abbility category")]
        DravevioAbbilityCategory = 25,

        [Description("AdHocEvent Section user clicked on go to page button in highlights")]
        AdHocEventSectionUserClicksOnGoToPageButtonInHighlights = 26,

        /// <summary>
        /// The description and the member name differ. Go by the description when you need the
        /// label.
        /// </summary>
        [Description("Mirakl Store")]
		GoToLojaStorePageUserClick = 27,
        
        [Description("User clicks 'Contacts' tile")]
        UserClickContactsTile = 28,

        /// <summary>
        /// This label and the next one say "Contact form" while the names say "PardotCampaign".
        /// Only the label text is read as the label.
        /// </summary>
        [Description("Tile Contact form")]
        UserClickPardotCampaignTile = 29,

        [Description("AppBar Contact form")]
        UserClickPardotCampaignShortcut = 30,

        /// <summary>
        /// The underscore in the name does not appear in the label "Open Webinars".
        /// </summary>
        [Description("Open Webinars")]
		Webinar_section = 31,

        [Description("Open Case Study")]
		CaseStudy_section = 32,

        /// <summary>
        /// Not the same action as DocumentUserClicksOnShareButton (59), although the labels are
        /// close. They are reported under different numbers.
        /// </summary>
        [Description("Document - User clicks on Share button on the document")]
        DocumentUserClicksOnShareButtonOnTheDocument = 33,

        [Description("Open Case Study China")]
        CaseStudyChina_section = 34,

        [Description("Open product from notification")]
		OpenProductFromNotification = 35,

        [Description("Navigation in Industry")]
		IndustryNavigation = 36,

        [Description("Document opened")]
        DocumentOpened = 37,

        [Description("Document downloaded")]
        DocumentDownloaded = 38,
        
        [Description("Portfolio shared")]
        PortfolioShare = 39,

        [Description("User opens document item from documentation list item")]
        DocumentOpenedFromDocumentationListItem = 40,

        [Description("User opens subproduct details")]
        ShowSubProductAction = 41,

        [Description("User opens subproduct details from SubProductFilter view")]
        ShowSubProductFromFilterViewAction = 42,

        /// <summary>
        /// Same description as ShowSubProductFromFilterViewAction, so the two share a label and
        /// only the number tells them apart.
        /// </summary>
        [Description("User opens subproduct details from SubProductFilter view")]
        ShowContentFromStickyHeaderTile = 43,

        /// <summary>
        /// The description is the member name itself.
        /// </summary>
        [Description("MarketingSalesTileCN")]
        MarketingSalesTileCN = 44,

        /// <summary>
        /// A separate number from EventAddedToCalendar (10). The label copies the name in upper
        /// snake case.
        /// </summary>
        [Description("ADD_EVENT_TO_CALENDAR")]
		ADD_EVENT_TO_CALENDAR = 45,

        [Description("Add product to portfolio")]
		AddProductToPortfolio = 46,

        [Description("Case studies for china viewed")]
		CaseStudiesForChinaViewed = 47,

        [Description("Case studies viewed")]
		CaseStudiesViewed = 48,

        [Description("Click on document")]
		ClickOnDocument = 49,

        [Description("Click sub product from search list")]
		ClickSubProductFromSearchList = 50,

        [Description("Click sub product link")]
		ClickSubProductLink = 51,

        /// <summary>
        /// Like ADD_EVENT_TO_CALENDAR, the label repeats the member name exactly.
        /// </summary>
        [Description("DOCUMENT_OPEN_PDF")]
		DOCUMENT_OPEN_PDF = 52,

        [Description("Dashboard campaign tile clicked")]
		DashboardCampaignTileClicked = 53,

        [Description("Dashboard contact tile clicked")]
		DashboardContactTileClicked = 54,

        [Description("Dashboard marketing sales tile clicked")]
		DashboardMarketingSalesTileClicked = 55,

        [Description("Display more tools")]
		DisplayMoreTools = 56,

        [Description("Displayed industry name")]
		DisplayedIndustryName = 57,

        [Description("Document user clicks on email button")]
		DocumentUserClicksOnEmailButton = 58,

        [Description("Document user clicks on share button")]
		DocumentUserClicksOnShareButton = 59,

        [Description("Download document")]
		DownloadDocument = 60,

        [Description("Download pdf lifecycle management")]
		DownloadPdfLifecycleManagement = 61,

        [Description("Download products from see more view")]
		DownloadProductsFromSeeMoreView = 62,

        [Description("Edit document")]
		EditDocument = 63,

        [Description("Favorites")]
		Favorites = 64,

        [Description("Filters on document and product section")]
		FiltersOnDocumentAndProductSection = 65,

        [Description("Hamburger menu item selected")]
		HamburgerMenuItemSelected = 66,

        [Description("My information")]
		MyInformation = 67,

        [Description("My portfolio portfolio created")]
		MyPortfolioPortfolioCreated = 68,

        [Description("My profile distributor mode changed")]
		MyProfileDistributorModeChanged = 69,

        [Description("My selection")]
		MySelection = 70,

        [Description("News item")]
		NewsItem = 71,

        [Description("On documents manager show details")]
		OnDocumentsManagerShowDetails = 72,

        [Description("Open a tool")]
		OpenATool = 73,

        [Description("Open business page in mobile app")]
		OpenBusinessPageInMobileApp = 74,

        /// <summary>
        /// OpenDocument (75), DocumentOpened (37) and ClickOnDocument (49) each keep their own
        /// number, so each is counted apart.
        /// </summary>
        [Description("Open document")]
		OpenDocument = 75,

        [Description("Open tool")]
		OpenTool = 76,

        [Description("PAGE_AhHighlights")]
		PAGE_AhHighlights = 77,

        [Description("Portfolio user clicks on share button")]
		PortfolioUserClicksOnShareButton = 78,

        [Description("Product information notification")]
		ProductInformationNotification = 79,

        [Description("Product price store website")]
		ProductPriceStoreWebsite = 80,

        [Description("Profile selected values")]
		ProfileSelectedValues = 81,

        /// <summary>
        /// Scan and ScanFailed are numbered apart from BarcodeScanSuccessful (15) and
        /// BarcodeScanFailed (16).
        /// </summary>
        [Description("Scan")]
		Scan = 82,

        [Description("Scan failed")]
		ScanFailed = 83,

        [Description("Search document")]
		SearchDocument = 84,

        [Description("Search documentation filter")]
		SearchDocumentationFilter = 85,

        [Description("Select from list")]
		SelectFromList = 86,

        [Description("Set industry")]
		SetIndustry = 87,

        [Description("Show docs taken")]
		ShowDocsTaken = 88,

        [Description("Text search")]
		TextSearch = 89,

        [Description("View events")]
		ViewEvents = 90,

        [Description("View lorvi rio")]
		ViewLorviRio = 91,

        [Description("Webinars viewed")]
		WebinarsViewed = 92,

        [Description("News selected")]
		NewsSelected = 93,

        /// <summary>
        /// The label is a single generic word, so it says nothing about what was viewed.
        /// </summary>
        [Description("View")]
		View = 94,

        /// <summary>
        /// This is the highest number, so the next new action takes 96. It has no trailing comma,
        /// so adding a member after it needs one here.
        /// </summary>
        [Description("Select and download content distributor")]
		SelectAndDownloadContentDistributor = 95
    }
}
