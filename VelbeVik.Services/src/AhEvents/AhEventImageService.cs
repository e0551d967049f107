/*
 * Downloads and deletes event images on local storage, one operation at a time. Both public
 * methods take a single-slot semaphore, so a download run and a removal never interleave over the
 * shared _toDownloadImages list or the offline image cache. A download first builds a trimmed,
 * de-duplicated list of images not yet on disk, then fetches it in batches of
 * MaxParallelDownloads. Whether a call succeeds, fails or is cancelled, the offline image cache is
 * cleared and the semaphore released.
 */
using VelbeVik.Services.Download;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Image;
using DRAVEVIO.DRASALIN.Common.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.AhEvents
{
    public class AhEventImageService : IAhEventImageService
    {
        private readonly IOfflineImagesService _offlineImagesService;
        private readonly IFileSystem _fileSystem;
        private readonly IDownloadService _downloadService;
        /// <summary>
        /// Count of 1, which serializes DownloadImagesAsync and RemoveImagesAsync across all
        /// callers.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;

        private const int MaxParallelDownloads = 5;
        /// <summary>
        /// Working list for the current download run; it is only meaningful while the semaphore is
        /// held and is emptied in the finally block.
        /// </summary>
        private readonly List<ImageInfo> _toDownloadImages;

        public AhEventImageService(IOfflineImagesService offlineImagesService, IFileSystem fileSystem, IDownloadService downloadService)
        {
            _offlineImagesService = offlineImagesService;
            _fileSystem = fileSystem;
            _downloadService = downloadService;
            _semaphore = new SemaphoreSlim(1);
            _toDownloadImages = new List<ImageInfo>();
        }

        public async Task DownloadImagesAsync(IEnumerable<ImageInfo> imageIds, CancellationToken ctx = default(CancellationToken))
        {
            // The wait can be cancelled. If the token fires here, the method throws before
            // entering try, so nothing is cleared or released.
            await _semaphore.WaitAsync(ctx);

            try
            {
                PrepareDownloadList(imageIds);
                await ChunkAndDownload(ctx);
            }
            finally
            {
                ClearImageCache();
                ClearDownloadList();
                _semaphore.Release();
            }
        }

        public async Task RemoveImagesAsync(IEnumerable<string> imageIds, CancellationToken ctx = default(CancellationToken))
        {
            // A null list returns at once, without taking the semaphore or clearing the cache.
            if (imageIds == null) { return; }

            await _semaphore.WaitAsync(ctx);

            try
            {
                // Trimming plus Distinct collapse " a" and "a" into one deletion. Whitespace-only
                // ids become empty and are skipped by RemoveImageById.
                var cleanIds = imageIds
                    .Select(x => x?.Trim())
                    .Distinct();
                foreach (var imageId in cleanIds)
                {
                    RemoveImageById(imageId);
                }
            }
            finally
            {
                ClearImageCache();
                _semaphore.Release();
            }
        }

        private async Task ChunkAndDownload(CancellationToken ctx)
        {
            var chunked = _toDownloadImages;
            // For example, 12 queued images download as batches of 5, 5 and 2, and each batch must
            // finish before the next starts.
            while (chunked.Any())
            {
                await Task.WhenAll(chunked
                        .Take(MaxParallelDownloads)
                        .Select(x => DownloadImage(x, ctx)));
                chunked = chunked.Skip(MaxParallelDownloads)
                    .ToList();
                // Cancellation is checked between batches, so a cancel stops further batches once
                // the running batch ends.
                ctx.ThrowIfCancellationRequested();
            }
        }

        private async Task DownloadImage(ImageInfo imageInfo, CancellationToken ctx)
        {
            if (imageInfo == null) { return; }
            var fileName = ImageFileNameHelper.GetAhEventImageFileName(imageInfo.ImageId);
            ctx.ThrowIfCancellationRequested();
            try
            {
                await _downloadService.DownloadImageFromUrl(imageInfo.ImageUrl, fileName, ctx);
            }
            catch (System.OperationCanceledException)
            {
                throw;
            }
            catch (System.Exception)
            {
                //ignore silently, because being able to download images from url
                // is a bit flakey at this moment, it might change the MediaAService 
                // will handle the Download.
            }
        }

        private void RemoveImageById(string imageId)
        {
            if (string.IsNullOrEmpty(imageId)) { return; }
            var regularPath = _offlineImagesService.GetImagePathByConnectImageId(imageId);
            // With no stored path there is nothing to delete. Delete errors are ignored so that
            // one failure doesn't stop the remaining ids.
            if (string.IsNullOrEmpty(regularPath)) { return; }
            try
            {
                _fileSystem.DeleteFile(regularPath);
            }
            catch (System.Exception)
            {
                //ignore silently
            }
        }

        private void PrepareDownloadList(IEnumerable<ImageInfo> infos)
        {
            _toDownloadImages.Clear();
            if (infos == null) { return; }
            // After trimming, entries are compared with ImageInfo's own equality. Empty entries
            // and images already found locally by their AhEvent file name are dropped.
            var cleanInfos = infos.Select(x => new ImageInfo(x.ImageId?.Trim(), x.ImageUrl?.Trim()))
                .Distinct()
                .Where(x => !x.IsEmpty && !LocalImageExists(x.ImageId));
            _toDownloadImages.AddRange(cleanInfos);
        }

        private bool LocalImageExists(string imageId)
        {
            var fileName = ImageFileNameHelper.GetAhEventImageFileName(imageId);
            return !string.IsNullOrEmpty(_offlineImagesService.GetImagePathByConnectImageId(fileName));
        }

        private void ClearDownloadList()
        {
            _toDownloadImages.Clear();
        }

        private void ClearImageCache()
        {
            _offlineImagesService.ClearCache();
        }
    }
}
