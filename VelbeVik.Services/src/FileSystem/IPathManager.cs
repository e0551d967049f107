/*
 * Extends the DRAVEVIO path gateway with getters for the application, data, document, image, PDF,
 * partial-download and log folders. SetSkipBackup takes a single file name.
 */
namespace VelbeVik.Services.FileSystem
{
    public interface IPathManager : DRAVEVIO.DRASALIN.Common.Gateways.Interfaces.IPathGatewayService
    {
        string GetOfflineDocumentsPath();
        string GetApplicationPath();
        string GetLocalApplicationDataPath();
        string GetOfflineImagesPath();
        string GetSubProductImagesPath();
        string GetPartialDownloadPath();
        string GetLocalPdfPath();
        string GetPdfThumbnailsPath();
        string GetLogPath();

        void SetSkipBackup(string fileName);
        string GetImportedDocumentsPath();
    }
}
