/*
 * Computes DownloadInformation for a DownloadUnit. Init takes a flag for additional processing
 * actions during the download.
 */
namespace VelbeVik.Services.Download
{
    using Document;

    public interface IDownloadInformationCalculationService
    {
        DownloadInformation GetDownloadInformation(DownloadUnit downloadUnit);
        void Init(bool areAdditionalProcessingActionsDuringDownload);
    }
}
