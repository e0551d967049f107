// ReSharper disable InconsistentNaming

namespace DRAVEVIO.DRASALIN.Common.Enums
{
    /// <summary>
    /// Every key carries an explicit number, so new keys take the next free number rather than
    /// reusing or shifting one. Invalid = 0 is the default(AppConfigKey) value.
    /// </summary>
    public enum AppConfigKey
    {
        Invalid = 0,
        BusinessTemplate = 1,
        NewsTemplate = 2,
        ProductTemplate = 3,
        OnlineProductPage = 4,
        OnlineProductBrowser = 5,
        EventTemplate = 6,
        ExternalDravevioLibraryUrl = 7,
        InternalDravevioLibraryUrl = 8,
        ClientLibMinVersion = 9,
        ClientLibMaxVersion = 10,
        ClientUiMinVersion = 11,
        ClientUiMaxVersion = 12,
        WindowsClientVersion = 13,
        ContactInformation = 14,
        CountryLanguageMapping = 15,
        NavigationChina = 16,
        VideoInfo = 17,
        ChinaDocumentsUrl = 18,
        DefaultVideoInfo = 19,
        OnlineProductPageLV = 20,
        OnlineProductPageMV = 21,
        RelationshipKeys = 22,
        MyProfileIndustries = 23,
        NotificationsAllowedDevices = 24,
        AppsFlyerId = 25,
        LifeCycleManagementDocumentKey = 26,
        MyLearningLanguageCodeMap = 27,
        PartnersLastSync = 28,
        ProductGroupKeys = 29,
        ShowControlForClient = 30,
        MyProfileIAIndustries = 31,
        AndroidVersionForChina = 32,
        CdnSourceList = 33,
        ServerSourceList = 34,
        StaticAddresses = 35,
        //Things not to share with client side
        JiraConfiguration = 36,
        /// <summary>
        /// ProfileRelationship, EnhancedProfileMetadataRelationship and Relationship all equal
        /// RelationshipKeys (22), so a stored or parsed value is 22 whichever name was used, and
        /// ToString on it may give back any one of the four names.
        /// </summary>
        ProfileRelationship = RelationshipKeys,
        EnhancedProfileMetadataRelationship = RelationshipKeys,
        Relationship = RelationshipKeys,
        /// <summary>
        /// The two names here equal MyProfileIndustries (23), and the two below equal
        /// MyProfileIAIndustries (31), so the name used to set a value cannot be recovered from it.
        /// </summary>
        ProfileIndustries = MyProfileIndustries,
        ProfileSignInIndustries = MyProfileIndustries,
        ProfileIndustriesEof = MyProfileIAIndustries,
        ProfileSignInIndustriesIA = MyProfileIAIndustries,
        ProfileProductGroups = ProductGroupKeys,
        ProductGroupsProfileMetadataRelationship = ProductGroupKeys,
        /// <summary>
        /// Aliases share their target's number, so a switch with case labels for both CdnSourceUrls
        /// and CdnSourceList fails to compile as a duplicate case.
        /// </summary>
        CdnSourceUrls = CdnSourceList,
        GetCdnSourceItems = CdnSourceList,
        ServerSourceUrls = ServerSourceList,
        GetServerSourceItems = ServerSourceList,
        StaticUrlMapping = StaticAddresses,
        LifeCycleManagementDocument = LifeCycleManagementDocumentKey,
        LIFE_CYCLE_MANAGEMENT_DOCUMENT_KEY = LifeCycleManagementDocumentKey,
        ShowUserControl = ShowControlForClient,
        AppsFlyerDevKey = AppsFlyerId,
        /// <summary>
        /// ABPDIndustries, ACPDIndustries and HMAAppVersion take new numbers (37, 38, 40) instead
        /// of aliasing, and no member has 39.
        /// </summary>
        ABPDIndustries = 37,
        ACPDIndustries = 38,
        LanguageLocalizationMapping = CountryLanguageMapping,
        HMAAppVersion = 40,
        ChinaProxyUrlForDocStore = ChinaDocumentsUrl,
        NewsVideo = VideoInfo
    }
}
