namespace VelbeVik.Services.Portfolio
{
    /// <summary>
    /// Startup presentation modes; the value chosen decides which screen the app opens first.
    /// </summary>
    public enum PresentationMode
    {
        Dashboard,
        Sales,
        Exception,
        InitialLoad,
        AppUpdated,
        WhatsNew,
        ContentAvailable,
        MessageNotification,

        // The navigators and their callers name the same modes differently: each name below
        // stands for the mode it is set to.
        Boot = InitialLoad,
        InitialLoading = InitialLoad,
        DataUpdateAfterUpdate = AppUpdated,
        AfterAppUpdateDataUpdate = AppUpdated,
        OnlineLoadingRemote = MessageNotification,
        BeforeAppUpdateDataUpdate = MessageNotification,
        OnlineLoadingHelios = ContentAvailable,
        ContentUpdateCheck = ContentAvailable,
        ActiveMobile = Dashboard,
        Standard = Dashboard,
        Default = Dashboard,
        Online = Dashboard,
        OfflineOnly = Dashboard,
        Expert = Dashboard,
        SalesInApp = Sales,
        SalesMode = Sales,
        Active = Sales,

        /// <summary>
        /// The dashboard that then shows the initial load view.
        /// </summary>
        Loading = 8,
        TabletInApp = 9
    }
}
