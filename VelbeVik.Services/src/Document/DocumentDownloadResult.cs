/*
 * Outcome of a document download. Downloaded and DocumentDownloadedSuccessfully are aliases of
 * Success (0).
 */
namespace VelbeVik.Services.Document
{
    public enum DocumentDownloadResult
    {
        Success,
        NoVpn,
        InvalidFileType,
        Downloaded = Success,
        DocumentDownloadedSuccessfully = Success
    }
}
