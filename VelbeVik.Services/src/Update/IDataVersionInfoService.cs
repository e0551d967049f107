/*
 * Interface for fetching a VersionItem from a server, given an optional client version id, and for
 * content-length lookups with a clearable cache.
 */
using DRAVEVIO.DRASALIN.CommunicationModel;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update
{
    /// <summary>
    /// 数据版本信息读取
    /// </summary>
    public interface IDataVersionInfoService
    {
        Task<VersionItem> GetVersionInformationFromServer(int? currentClientVersionId);

        void ClearContentLengthCache();

        int? GetContentLengthFromVersionInfo(string fullUrl, bool isGzip);

        /// <summary>
        /// Overload of the string-URL lookup that takes a Uri; both take a gzip flag.
        /// </summary>
        int? GetContentLengthFromVersionInfo(Uri uri, bool isGzip);
    }
}
