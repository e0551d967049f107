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
        Url = 7
    }
}
