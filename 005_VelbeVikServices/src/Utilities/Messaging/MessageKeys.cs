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
        AutomaticUpdateFinished
    }
}
