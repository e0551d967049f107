/*
 * Fetches a VersionItem from the server for a current client version id that may be null. It also
 * looks up content lengths by URL string or Uri with a gzip flag, and ClearContentLengthCache
 * clears their cache.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update.Interfaces
{
    public interface IDataVersionInfoService
    {
        Task<VersionItem> GetVersionInformationFromServer(int? currentClientVersionId, CancellationToken token = default);

        void ClearContentLengthCache();

        int? GetContentLengthFromVersionInfo(string fullUrl, bool isGzip);

        int? GetContentLengthFromVersionInfo(Uri uri, bool isGzip);
    }
}
