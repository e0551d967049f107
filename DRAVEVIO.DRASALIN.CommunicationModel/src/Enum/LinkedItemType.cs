/*
 * Numbers the kinds of target a link can have; many names are aliases, so for example Document,
 * DOCUMENT, Content and User all resolve to ContentItem (0).
 */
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
        Document = ContentItem,
        DOCUMENT = Document,
        /// <summary>
        /// None is 9, not 0, so an unset field reads as ContentItem; the numbers 8, 10 and 11 are
        /// not assigned to any member.
        /// </summary>
        None = 9,
        Content = ContentItem,
        ContentPackage = SubProduct,
        DRAVEVIO_DOCUMENT = 12,
        DRAVEVIO_DOCUMENT_PART = 13,
        DRAVEVIO_DOCUMENT_PART_PAGE = 14,
        Def = LocalDocument,
        EdgeModule = 16,
        Exclusive = 17,
        File = LocalDocument,
        IServiceArticle = 19,
        IServiceChecklist = 20,
        LocalFile = LocalDocument,
        Offline = LocalDocument,
        PredefinedFolder = Folder,
        PredefinedSubproduct = SubProduct,
        ProductComponent = 25,
        User = ContentItem,
        UserDocument = 27
    }
}
