/*
 * Factory that DownloadStatGateway asks for a service on every call.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.DownloadStatistics;

namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    public interface IDownloadStatsServiceFactory
    {
        IDownloadStatsService GetInstance();
    }
}
