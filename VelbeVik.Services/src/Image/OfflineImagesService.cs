/*
 * Maps image ids to files in the offline images folder, so news, content items, tools and videos
 * can find their stored pictures. The folder is read into a case-insensitive id-to-path map the
 * first time any member needs it. Lookups, listing and deletion all work on that map, and
 * ClearCache drops it so the next access reads the folder again. Each typed overload takes the id
 * from its item and gives null for a null item or a null id.
 */
namespace VelbeVik.Services.Image
{
    using DRAVEVIO.DRASALIN.CommunicationModel;
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;
    using VideoPresentationDto = DRAVEVIO.DRASALIN.CommunicationModel.Model.Videos.VideoInfo;
    using FileSystem;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Tools;

    /// <summary>
    /// The offline images are the files of the offline images folder, each named by its image id
    /// ("&lt;connectImageId&gt;.png"). The folder is listed once and kept until ClearCache; an image
    /// that is not there has no path (null).
    /// </summary>
    public class OfflineImagesService : IOfflineImagesService
    {
        private readonly IPathManager _pathManager;
        /// <summary>
        /// Null until first read, and set back to null by ClearCache.
        /// </summary>
        private ConcurrentDictionary<string, string> _cache;

        public OfflineImagesService(IPathManager pathManager)
        {
            _pathManager = pathManager;
        }

        private ConcurrentDictionary<string, string> Cache
        {
            get
            {
                // Files added to the folder after the first read are not seen until ClearCache
                // runs.
                if (_cache == null)
                {
                    var folder = _pathManager.GetOfflineImagesPath();
                    var files = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
                    // Keyed by file name without extension. When two files differ only in
                    // extension, such as "abc.png" and "abc.jpg", the one Directory.GetFiles lists
                    // first is kept.
                    _cache = new ConcurrentDictionary<string, string>(files.GroupBy(Path.GetFileNameWithoutExtension)
                        .ToDictionary(g => g.Key, g => g.First()), StringComparer.OrdinalIgnoreCase);
                }
                return _cache;
            }
        }

        public string GetImagePathFor(NewsContentDto newsContent) => GetImagePathByConnectImageId(newsContent?.ImageId);

        public string GetImagePathFor(ContentItem.ContentItem contentItem) => GetImagePathByConnectImageId(contentItem?.ConnectImageId);

        public string GetLogoPathFor(ContentItem.ContentItem contentItem) => GetImagePathByConnectImageId(contentItem?.Logo);

        public string GetImagePathFor(ToolItem toolItem) => GetImagePathByConnectImageId(toolItem?.ConnectImageId);

        public string GetImagePathFor(VideoPresentationDto video) => GetImagePathByConnectImageId(video?.ThumbnailImageId);

        public IList<ImageLocalMetaData> GetAllLocalOfflineImages()
        {
            // Lists the map, not the folder, so it reflects deletions made here but not files
            // added since the last read.
            return Cache.Select(i => new ImageLocalMetaData { ConnectImageId = i.Key, Path = i.Value }).ToList();
        }

        public void ClearCache()
        {
            _cache = null;
        }

        public void DeleteOfflineImage(string connectImageId)
        {
            // The entry is removed from the map first, and the file is deleted only when the id
            // was present, so a null or unknown id does nothing.
            if (connectImageId != null && Cache.TryRemove(connectImageId, out var path))
            {
                File.Delete(path);
            }
        }

        public string GetImagePathByConnectImageId(string connectImageId)
        {
            return connectImageId != null && Cache.TryGetValue(connectImageId, out var path) ? path : null;
        }

        /// <summary>
        /// News images are stored under their connectImageId like the others; null while the image
        /// is not stored.
        /// </summary>
        public string GetOfflineImageIdForNews(string connectImageId)
        {
            // Returns the id itself, not the path, and only when a file for it is present.
            return GetImagePathByConnectImageId(connectImageId) != null ? connectImageId : null;
        }
    }
}
