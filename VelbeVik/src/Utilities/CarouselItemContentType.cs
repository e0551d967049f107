using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.Utilities
{
    /// <summary>
    /// The content types of the items in a selection carousel.
    /// </summary>
    public static class CarouselItemContentType
    {
        public const ContentType WebLinkItem = ContentType.WebLink;
    }
}
