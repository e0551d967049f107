/*
 * Resolves local image paths for news, content items, tools and videos, and a logo path for
 * content items. It lists all locally stored images with their metadata, and looks up or deletes
 * an image by its connect image id. ClearCache takes no arguments.
 */
namespace VelbeVik.Services.Image
{
    using DRAVEVIO.DRASALIN.CommunicationModel;
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
    using VideoPresentationDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Videos.VideoInfo;
    using System.Collections.Generic;
    using Tools;

    public interface IOfflineImagesService
    {
        string GetImagePathFor(NewsContentDto newsContent);
        string GetImagePathFor(ContentItem.ContentItem contentItem);
        string GetLogoPathFor(ContentItem.ContentItem contentItem);
        string GetImagePathFor(ToolItem toolItem);

        /// <summary>
        /// VideoPresentationDto is an alias for the DRAVEVIO VideoInfo type, set in the using
        /// directive above.
        /// </summary>
        string GetImagePathFor(VideoPresentationDto video);

        IList<ImageLocalMetaData> GetAllLocalOfflineImages();

        void ClearCache();

        void DeleteOfflineImage(string connectImageId);
        string GetImagePathByConnectImageId(string connectImageId);

        string GetOfflineImageIdForNews(string connectImageId);
    }
}
