namespace VelbeVik.Services.Utilities.Messaging
{
    /// <summary>
    /// Keys for app-wide messages; a sender and its subscribers must use the same key.
    /// </summary>
    public enum MessageKeys
    {
        BrowserGoForward,
        PortfolioChangeNotification,
        UpdateStateChanged,
        NavigationChanged,
        ReceiveMemoryWarning,
        BeforeNavigationChanged,
        NewsListChanged,
        SystemBackPressed,
        NavigationFinished,
        FatalException,
        OnSleep,
        OnResume,
        UpdateCompleted,
        NavigationBack,
        UserLoggedStateChanged,
        ImportedDocumentsChanged,
        ExclusivesShouldReload,
        DocumentationFiltersButtonClicked,
        DocumentationSectionIsAnyFilterSelected,
        UserProfileChanged,
        RefresHamburgerMenuButtons,
        RefreshDocumentsManagerList,
        AdHocEventChanged,
        /// <summary>
        /// Sent in pairs around long running work so listeners can show and hide progress.
        /// </summary>
        LongRunningTaskStarted,
        LongRunningTaskEnded,
        BrowserUriUpdated,
        SetSearchKeys,
        AutomaticUpdateFinished,

        // keys that the senders and subscribers use
        ApplicationInitialized,
        ApplicationUpdateComplete,
        ChangeLanguage,
        ChangeSorting,
        ClearCacheCompleted,
        ConnectivityChanged,
        ContentDownloadPage_CancelUpdateInPage,
        CurrentDetailChanged,
        CurrentUserChanged,
        DashboardReload,
        DataReloaded,
        DocumentListChanged,
        DocumentationSectionIsAnySearchDone,
        EFinderSearch,
        EditingEnabledChanged,
        FahrenheitReceived2,
        FavoritePdfAddedToBriefingCenter,
        HamburgerMenu_LayoutCommandIsDirty,
        LanguageChanged,
        MediaBrowserUpdateUriOnTopBar,
        ModalClose,
        NavigatedBackView,
        NavigatedToView,
        NavigationDone,
        NewsAlreadyViewed,
        OpenDocumentationFilters,
        PortfolioChanged,
        PortfolioDataChanged,
        RefreshViews,
        ReloadDocuments,
        SetFiltersPaneMargin,
        SetSearchText,
        ShowFilterFrame,
        ShowSearchCancelButton,
        SysLocalized,
        TrainingsChanged,
        UserMessageChanged,
        WhatsNewRead,
        OnBackButtonPress,

        ReceivedMemoryWarning = ReceiveMemoryWarning,

        // The navigators send these under other names than their subscribers use.
        NavigationChanging = BeforeNavigationChanged,
        ChangeViewBefore = BeforeNavigationChanged,
        ChangeViewAfter = NavigationChanged,
        BackForAllViews = NavigationBack,
        CBNavigationBack = NavigationBack,
        BackClosePage = NavigationBack,
        UpdateFinished = UpdateCompleted,
        OnSystemBackNavigation = SystemBackPressed,

        // The dashboard's reload and Settings listen for the end of a content update under other names than the update sends.
        SettingsChanged = UpdateCompleted,
        ContentIsUpdated = UpdateCompleted,

        // The login service and settings send the login state under one name, the menu listens under another.
        RefreshAccessKey = UserLoggedStateChanged,
        UserLoggedOut = UserLoggedStateChanged
    }
}
