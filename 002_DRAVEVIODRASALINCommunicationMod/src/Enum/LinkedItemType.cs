namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum LinkedItemType
    {
        /// <summary>
        /// Kind of item a link points to.
        /// </summary>
        ContentItem = 0,
        EventItem = 1,
        NewsItem = 2,
        ToolItem = 3,
        LocalDocument = 4,
        Folder = 5,
        SubProduct = 6,
        Url = 7,
        SUBPRODUCT = SubProduct,
        PortfolioFolder = Folder,
        Link = Url,
        Document = 8,
        DOCUMENT = Document,
        None = 9,
        Content = 10,
        ContentPackage = 11,
        DRAVEVIO_DOCUMENT = 12,
        DRAVEVIO_DOCUMENT_PART = 13,
        DRAVEVIO_DOCUMENT_PART_PAGE = 14,
        Def = 15,
        EdgeModule = 16,
        Exclusive = 17,
        File = 18,
        IServiceArticle = 19,
        IServiceChecklist = 20,
        LocalFile = 21,
        Offline = 22,
        PredefinedFolder = 23,
        PredefinedSubproduct = 24,
        ProductComponent = 25,
        User = 26,
        UserDocument = 27
    }
}
