using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    /// <summary>
    /// Most values are powers of two, but the groups after 256 and 262144 continue with +1, +2 and
    /// so on, so values must not be tested as bit flags.
    /// </summary>
    public enum ContentType
    {
        Root = 0,
        ProductFamily = 1,
        ProductLine = 2,
        ProductList = 4,
        Product = 8,
        Application = 9,
        InstallBase = 10,
        ServiceOffering = 11,
        NewTreeElement = 12,
        LifeCycleManagementFamily = 14,

        /// <summary>
        /// Kept so serialized values still map to a member.
        /// </summary>
        [Obsolete("To be removed after 5.0")]
        ObsoleteIndustry = 16,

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
        FAQ = 262148
    }
}
