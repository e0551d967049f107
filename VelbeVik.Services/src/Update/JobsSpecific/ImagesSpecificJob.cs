/*
 * Static update steps for offline images, using static services from SpecificJobBase.
 * GetImagesToDownloadAsync compares the server list with local metadata and puts the result in a
 * DTO. PrepareImageDownloadUrls makes one download job per image in that DTO, and builds the DTO
 * itself when none is passed. SaveImages writes each finished download to disk and records its
 * size. RemoveOldImageFiles deletes the DTO's FilesToRemove and clears the offline-image cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel;
using VelbeVik.Services.Download;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Update.Model;

namespace VelbeVik.Services.Update.JobsSpecific
{
    /// <summary>
    /// The offline images of an update: which ones the server has anew, their download addresses,
    /// storing them as "&lt;ConnectImageId&gt;.png" in the offline images folder (with their pixel
    /// sizes), and removing the ones the server no longer lists.
    /// </summary>
    public class ImagesSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// Used both for the saved file names and, ignoring case, for choosing which zip entries to
        /// store.
        /// </summary>
        private const string ImageExtension = ".png";

        /// <summary>
        /// Compares the server's image list with the local images: new or changed (other ETag)
        /// ones are to download (a changed one overwrites its file), local ones the server no
        /// longer lists are to remove.
        /// </summary>
        public static async Task<UpdateService.UpdateImagesToDownloadDTO> GetImagesToDownloadAsync(int? dataVersionId, CancellationToken cancellationToken,
            IProgress<DownloadBytesProgress> progressReporter)
        {
            // A null list from the server counts as empty, and then every local image is marked
            // for removal.
            var serverImages = await _downloadService.GetAsync<List<ImageUpdateData>>(_urlGenerator.GetImageListUrl(dataVersionId), UrlType.Absolute, cancellationToken)
                               ?? new List<ImageUpdateData>();
            var localImages = _offlineImagesService.GetAllLocalOfflineImages() ?? new List<ImageLocalMetaData>();
            // An image is unchanged when both sides have the same id and the same ETag. For
            // example, local A(e1), B(e2) against server A(e1), B(e3), C(e4) leaves only A
            // unchanged, so B and C are downloaded.
            var unchanged = new HashSet<string>(localImages
                .Where(local => serverImages.Any(server => server.ConnectImageId == local.ConnectImageId && server.ETag == local.ETag))
                .Select(local => local.ConnectImageId));

            // Removal matches by id alone, so in the example above nothing is removed. With no
            // version given, the version from VersionSpecificJob is used, or 0 when that is null
            // too.
            return new UpdateService.UpdateImagesToDownloadDTO
            {
                ImagesToDownload = serverImages.Where(server => !unchanged.Contains(server.ConnectImageId)).ToList(),
                FilesToRemove = localImages.Where(local => serverImages.All(server => server.ConnectImageId != local.ConnectImageId)).Select(local => local.Path).ToList(),
                DataVersionId = dataVersionId ?? VersionSpecificJob.GetDataVersionIdForDownload(true) ?? 0
            };
        }

        /// <summary>
        /// One download per image; the image goes with its job as ExtraJobData.
        /// </summary>
        public static async Task<IEnumerable<UpdateService.UpdateJobToDownload>> PrepareImageDownloadUrls(UpdateType updateType, int? dataVersionId,
            UpdateService.UpdateJob job, UpdateService.UpdateImagesToDownloadDTO imagesToDownload, CancellationToken cancellationToken,
            IProgress<DownloadBytesProgress> progressReporter)
        {
            // A DTO computed earlier is reused; the server list is fetched again only when none is
            // passed.
            imagesToDownload = imagesToDownload ?? await GetImagesToDownloadAsync(dataVersionId, cancellationToken, progressReporter);
            return imagesToDownload.ImagesToDownload.Select(image => new UpdateService.UpdateJobToDownload
            {
                UpdateJob = job,
                Url = _urlGenerator.GetImageItemDownloadUrl(image.SubVersionId, image.ConnectImageId),
                ExtraJobData = image
            }).ToList();
        }

        /// <summary>
        /// Stores one downloaded image, or every image of the single zip (entries named
        /// "&lt;ConnectImageId&gt;.png").
        /// </summary>
        public static async Task SaveImages(IProgress<UpdateJobProgress> updateJobProgressReporter, UpdateService.DownloadedJobData downloadedData,
            int totalJobs, int completedJobs, UpdateService.UpdateImagesToDownloadDTO imagesToDownload, CancellationToken cancellationToken)
        {
            var folder = _pathManager.GetOfflineImagesPath();
            // The folder is created first because both branches below write straight into it.
            if (!_fileSystem.DirectoryExists(folder))
            {
                _fileSystem.CreateEmptyDirectory(folder);
            }

            if (downloadedData.UpdateJob == UpdateService.UpdateJob.ImagesSingleZip)
            {
                using (var archive = new ZipArchive(new MemoryStream(downloadedData.Content)))
                {
                    // The zip is read from the in-memory content. Each .png entry is stored with
                    // its name minus the extension as the image id, and cancellation is checked
                    // before each entry.
                    foreach (var entry in archive.Entries.Where(e => e.Name.EndsWith(ImageExtension, StringComparison.OrdinalIgnoreCase)))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        using (var stream = entry.Open())
                        using (var bytes = new MemoryStream())
                        {
                            stream.CopyTo(bytes);
                            await SaveImage(folder, Path.GetFileNameWithoutExtension(entry.Name), bytes.ToArray());
                        }
                    }
                }
            }
            else if (downloadedData.ExtraJobData is ImageUpdateData image && downloadedData.Content != null)
            {
                // A single download is stored only when its job carries ImageUpdateData and
                // content arrived. Progress is reported either way.
                await SaveImage(folder, image.ConnectImageId, downloadedData.Content);
            }

            updateJobProgressReporter?.Report(new UpdateJobProgress(completedJobs, totalJobs, null));
        }

        public static void RemoveOldImageFiles(UpdateService.UpdateImagesToDownloadDTO imagesToDownload)
        {
            // A null list deletes nothing; empty paths and files that no longer exist are skipped.
            foreach (var path in imagesToDownload.FilesToRemove ?? new List<string>())
            {
                if (!string.IsNullOrEmpty(path) && _fileSystem.FileExists(path))
                {
                    _fileSystem.DeleteFile(path);
                }
            }

            // The cache is cleared whether or not any file was deleted.
            _offlineImagesService.ClearCache();
            LogHelper.UpdateSimpleLog("RemoveOldImageFiles: " + (imagesToDownload.FilesToRemove?.Count ?? 0));
        }

        private static async Task SaveImage(string folder, string connectImageId, byte[] content)
        {
            // The path depends only on the id, so a changed image is written to its old file name.
            var path = Path.Combine(folder, connectImageId + ImageExtension);
            _fileSystem.SaveFile(path, content);
            await _offlineImagesSizesService.CalculateAndFillDatabaseWithSize(connectImageId, path);
        }
    }
}
