namespace VelbeVik.Services.ClientSettings
{
    /// <summary>
    ///     Please BE CAREFUL! It should not be renamed because it's serialized to the database.
    /// </summary>
    public enum ClientSettingType
    {
        /// <summary>
        /// Values are persisted as keys in the database, so never renumber or reuse one. They are
        /// not in numeric order: LastUpdatePerformed is 23 while DocumentETag is 20. The numbers
        /// 28, 32, 37 and 42 are unused. A new setting should take a number above the current
        /// highest, which is 70.
        /// </summary>
        MiddleLayerServiceUrl = 0,
        ApplicationLanguage = 1,
        ApplicationCountry = 2,
        ContentETag = 3,
        NewsETag = 4,
        EventETag = 5,
        EnableVacuum = 6,
        LabelETag = 7,
        ConfidentialMode = 8,
        InternalDravevioLibraryUrl = 9,
        ExternalDravevioLibraryUrl = 10,
        ConnectivityCheckTimeout = 11,
        ConnectivityCheckInterval = 12,
        ToolETag = 13,
        CountryETag = 14,
        LanguageETag = 15,
        NavigationETag = 16,
        Username = 17,
        ClientAuthenticationToken = 18,
        LastUpdateSize = 19,
        /// <summary>
        /// Keeps value 23 even though it is listed before 20; changing it would orphan stored rows.
        /// </summary>
        LastUpdatePerformed = 23,
        DocumentETag = 20,
        PresentationMode = 21,
        SelectedPortfolio = 22,
        FullUsername = 24,
        ImagesZipETag = 25,
        ClientTokenDate = 26,
        PortfolioUserId = 27, // GUID of the ApplicationUser on the server
        CurrentVersionId = 29, // Equals the VersionId of the current Portfolio
        DataVersionIdForDownload = 30,
        AutomaticUpdate = 31,
        ServerDataVersionDate = 33,
        LabelsVersion = 34,
        ServerDataVersionForDownloadDate = 35,
        PortfolioUpdateScheduled = 36,
        DocumentUpdateId = 38,
        DocumentSnapshotVersion = 39,
        ServerDocumentSnapshotVersion = 40,
        UserPortfolioEtag = 41,
        SelectedPortfolioFolder = 43,
        CdnSource = 44,
        ImageQuality = 45,
        WhatsNewSeenVersion = 46,
        WhatsNewHiddenVersion = 47,
        DataBaseVersion = 48,
        PushToken = 49,
        UserProfile = 50,
        AllowNotifications = 51,
        UserProfileLastModifiedDate = 52,
        PredefiniedPortfolioEtag = 53,
        AppConfigurationEtag = 54,
        SelectedNewsCategories = 55,
        NewNewsContentAlreadyViewed = 56,
        NewEventsContentAlreadyViewed = 57,
        DmpConsentVersion = 58,
        DmpConsentAccepted = 59,
        DmpIsConsentSynchronized = 60,
        NewNewsNotificationsContentAlreadyViewed = 61,
        BusinessStream = 62,
        CurrentServer = 63,
        TestTrackingMode = 64,
        DistributorKey = 65,
        ServerSource = 66,
        SelectedAppTheme = 67,
        EFinderEnabled = 68,
        NoDownloadedPopOutKey = 69,
        NotificationsProvider = 70,
    }
}
