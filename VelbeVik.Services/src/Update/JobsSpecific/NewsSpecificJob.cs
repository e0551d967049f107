/*
 * Works out which news items to fetch and which to drop by comparing the local store with the
 * server list for a data version, then applies that plan. GetNewsDownloadInfoAsync builds a
 * NewsDownloadInfo that DeserializeNews later expects to find as the downloaded job's
 * ExtraJobData. DeserializeNews uses it to delete stale items from the update copy and to stamp
 * ETags on freshly decompressed items. SaveNewsToDb then copies read state from the current
 * database and writes the merged list into the update copy. All database and download access goes
 * through static services inherited from SpecificJobBase.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Download;
using VelbeVik.Services.News;
using VelbeVik.Services.Update.Helpers;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;

namespace VelbeVik.Services.Update.JobsSpecific
{
    public class NewsSpecificJob : SpecificJobBase
    {
        /// <summary>
        /// Chooses the database to compare against: the current one when inCurrent is true,
        /// otherwise the update copy. The unit of work is disposed only after the awaited overload
        /// completes.
        /// </summary>
        public static async Task<NewsDownloadInfo> GetNewsDownloadInfoAsync(
            bool inCurrent,
            CancellationToken currentCancellationToken,
            IProgress<DownloadBytesProgress> progressReporter,
            int? targetVersionId)
        {
            using (IUnitOfWork uow = inCurrent
                ? _unitOfWorkFactory.Create()
                : _unitOfWorkFactory.CreateForUpdateCopy())
            {
                return await GetNewsDownloadInfoAsync(uow, currentCancellationToken, progressReporter, targetVersionId);
            }
        }

        public static async Task<NewsDownloadInfo> GetNewsDownloadInfoAsync(
            IUnitOfWork uow,
            CancellationToken currentCancellationToken,
            IProgress<DownloadBytesProgress> progressReporter,
            int? targetVersionId)
        {
            // A null target falls back to the version VersionSpecificJob picks for download.
            if (targetVersionId == null)
            {
                targetVersionId = VersionSpecificJob.GetDataVersionIdForDownload(uow);
            }

            var localNews = await new NewsItemRepository(uow).GetAll();
            var url = _urlGenerator.GetNewsListUrl(targetVersionId.Value);
            var newsOnServer = await _downloadUpdateHelper.GetItemsFromDownloadedJsonAsync<NewsDownloadItem>(url,
                false, currentCancellationToken, progressReporter);

            // A null server list yields an empty plan that keeps the target version, so callers
            // download and delete nothing.
            if (newsOnServer == null)
            {
                LogHelper.UpdateSimpleLog("Server Error on news download");
                return new NewsDownloadInfo
                {
                    DataVersionId = targetVersionId,
                    DownloadSize = 0,
                    NewsToDownload = new List<NewsDownloadItem>(),
                    NewsToRemove = new List<string>(),
                };
            }

            // An item matches only when both NewsId and ETag are equal, so a changed ETag puts the
            // server item in NewsToDownload and the local one in NewsToRemove. Example: local A/e1
            // and B/e2, server A/e1, B/e3 (size 500), C/e4 (size 300), D/e5 (no size).
            // NewsToDownload is B and C, since D lacks a size. DownloadSize is 500 + 300 + 0 =
            // 800, because a missing size counts as zero. NewsToRemove is B.
            var newsDownloadInfo = new NewsDownloadInfo
            {
                DataVersionId = targetVersionId,
                NewsToDownload = newsOnServer.Where(sn =>
                    !localNews.Any(ln => sn.ETag == ln.ETag && sn.NewsId == ln.NewsId)
                    && sn.CompressedNewsSize.HasValue).ToList(),
                DownloadSize = newsOnServer.Where(sn =>
                    !localNews.Any(ln => sn.ETag == ln.ETag && sn.NewsId == ln.NewsId))
                    .Sum(ntd => ntd.CompressedNewsSize.GetValueOrDefault()),
                NewsToRemove = localNews.Where(ln =>
                    !newsOnServer.Any(sn => sn.ETag == ln.ETag && sn.NewsId == ln.NewsId))
                    .Select(ln => ln.NewsId)
                    .ToList(),
            };

            PrintNewsDownloadDebugInfo(localNews, newsOnServer, newsDownloadInfo);

            return newsDownloadInfo;
        }

        public static async Task<UpdateService.DeserializedJobData> DeserializeNews(
            UpdateService.DownloadedJobData downloadedData,
            UpdateService.UpdateJob job)
        {
            // Null content still returns a result with the news item type and null Data.
            if (downloadedData.Content == null)
            {
                return new UpdateService.DeserializedJobData
                {
                    UpdateJob = job,
                    Data = null,
                    ItemType = typeof(NewsItem),
                };
            }

            // Stale items are deleted from the update copy before the new content is parsed, so
            // they are gone even if parsing later throws. When ExtraJobData is not a
            // NewsDownloadInfo, nothing is removed.
            var newsDownloadInfo = downloadedData.ExtraJobData as NewsDownloadInfo;
            if (newsDownloadInfo != null)
            {
                LogHelper.UpdateSimpleLog("News to remove: " + newsDownloadInfo.NewsToRemove.Count);
                if (newsDownloadInfo.NewsToRemove.Any())
                {
                    using (IUnitOfWork uow = _unitOfWorkFactory.CreateForUpdateCopy())
                    {
                        var newsRepo = new NewsItemRepository(uow);
                        foreach (var newsId in newsDownloadInfo.NewsToRemove)
                        {
                            LogHelper.UpdateSimpleLog("Removing news with id: " + newsId);
                            await newsRepo.DeleteByKey(newsId);
                        }
                    }
                }
            }

            List<NewsItem> news = new List<NewsItem>();
            using (MemoryStream ms = new MemoryStream(downloadedData.Content))
            {
                string contentString = await new StreamReader(ms).ReadToEndAsync();
                // The payload is a JSON array of byte arrays, and each element is one compressed
                // JSON NewsItem.
                var newsCompressed = JsonConvert.DeserializeObject<List<byte[]>>(contentString);
                foreach (var newsItemCompressed in newsCompressed)
                {
                    byte[] decompressedContent = await ContentSpecificJob.DecompressContentAsync(newsItemCompressed);

                    using (MemoryStream newsMemoryStream = new MemoryStream(decompressedContent))
                    {
                        string newsContentString = await new StreamReader(newsMemoryStream).ReadToEndAsync();
                        NewsItem newsItem = JsonConvert.DeserializeObject<NewsItem>(newsContentString);
                        newsItem.IsFromTheLastUpdate = true;
                        // The ETag comes from the plan entry with the same NewsId. With no plan or
                        // no matching entry it is an empty string, which will not equal a server
                        // ETag in the next comparison.
                        newsItem.ETag = newsDownloadInfo?.NewsToDownload?
                            .FirstOrDefault(newsInfo => newsInfo.NewsId == newsItem.NewsId)?.ETag ?? string.Empty;

                        news.Add(newsItem);
                    }
                }
            }

            return new UpdateService.DeserializedJobData
            {
                UpdateJob = job,
                Data = news,
                ItemType = typeof(NewsItem),
            };
        }

        /// <summary>
        /// Logs each local id and ETag, then one line per server item with its size, whether it
        /// exists locally, whether the ETag changed and which actions the plan holds for it. A
        /// changed ETag logs both remove and download.
        /// </summary>
        public static void PrintNewsDownloadDebugInfo(
            IList<NewsItem> localNews,
            List<NewsDownloadItem> newsOnServer,
            NewsDownloadInfo downloadInfo)
        {
            LogHelper.UpdateSimpleLog("Local newsIds");
            foreach (var ln in localNews)
            {
                LogHelper.UpdateSimpleLog("Local news " + ln.NewsId + " etag " + (ln.ETag ?? "ETAG == NULL"));
            }

            LogHelper.UpdateSimpleLog("News download debug info:");
            foreach (var newsDownloadItem in newsOnServer)
            {
                // Any exception for one server item is logged by message and the loop continues.
                // An example is Single finding two local entries with the same id.
                try
                {
                    string message = $"News on server {newsDownloadItem.NewsId}, comp. size: {newsDownloadItem.CompressedNewsSize}, " +
                                     $"etag {newsDownloadItem.ETag}, ";
                    if (localNews.Any(ln => ln.NewsId == newsDownloadItem.NewsId))
                    {
                        var newsItem = localNews.Single(ln => ln.NewsId == newsDownloadItem.NewsId);
                        if (newsItem != null)
                        {
                            message += "Exist in localdb ";
                            if (newsItem.ETag == newsDownloadItem.ETag)
                            {
                                message += "with the same etag, ";
                            }
                            else
                            {
                                message += "Etag change (local " + (newsItem.ETag ?? "ETAG == NULL") + " != remote " +
                                  (newsDownloadItem.ETag ?? "ETAG == NULL") + "), ";
                            }
                        }
                    }

                    if (downloadInfo.NewsToRemove.Contains(newsDownloadItem.NewsId))
                    {
                        message += "Action: remove ";
                    }

                    if (downloadInfo.NewsToDownload.Any(n => n.NewsId == newsDownloadItem.NewsId))
                    {
                        message += "Action: download ";
                    }

                    LogHelper.UpdateSimpleLog(message);
                }
                catch (Exception ex)
                {
                    LogHelper.UpdateSimpleLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// The check is a case-sensitive substring test on the path. Paths without "news" are
        /// ignored.
        /// </summary>
        public static async Task FillSizeDataInDbIfItsNews(string imageId, string imagePath)
        {
            if (imagePath.Contains("news"))
            {
                await _offlineImagesSizesService.CalculateAndFillDatabaseWithSize(imageId, imagePath);
            }
        }

        public static async Task SaveNewsToDb(IEnumerable deserializedDataData)
        {
            if (deserializedDataData == null)
            {
                LogHelper.UpdateSimpleLog(
                    "SaveNewsToDb  - deserializedDataData is null. Nothing to save.");
            }
            else
            {
                try
                {
                    // If Data is not a List<NewsItem>, news is null and the loop below throws. The
                    // outer catch logs that exception and rethrows it.
                    List<NewsItem> news = deserializedDataData as List<NewsItem>;
                    // Read state comes from the current database, not the update copy. An item
                    // already present keeps HasBeenRead and loses IsFromTheLastUpdate; a new one
                    // is unread and flagged.
                    using (IUnitOfWork unitOfWork = _unitOfWorkFactory.Create())
                    {
                        var repo = new NewsItemRepository(unitOfWork);
                        foreach (var newsItem in news)
                        {
                            try
                            {
                                var existingNewsItem = repo.GetByKey(newsItem.NewsId);
                                newsItem.HasBeenRead = existingNewsItem?.HasBeenRead ?? false;
                                newsItem.IsFromTheLastUpdate = existingNewsItem == null;
                            }
                            catch (InvalidOperationException e)
                            {
                                LogHelper.UpdateSimpleLog("NewsSpecificJob exception: " + newsItem.NewsId + e);
                            }

                        }
                    }

                    // Duplicate NewsIds are collapsed to the first occurrence before the
                    // insert-or-replace.
                    news = news
                        .GroupBy(newsItem => newsItem.NewsId)
                        .Select(group => group.First()).ToList();


                    using (var uow = _unitOfWorkFactory.CreateForUpdateCopy())
                    {
                        var newsRepo = new NewsItemRepository(uow);
                        // Old items lose the last-update flag before the new list is written, so
                        // only this batch carries it.
                        await newsRepo.RemoveIsFromTheLastUpdateFlagInOldNews();

                        await newsRepo.InsertOrReplaceAll(news);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.UpdateSimpleLog(e);
                    throw;
                }
            }
        }
    }
}
