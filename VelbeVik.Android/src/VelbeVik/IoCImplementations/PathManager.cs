/*
 * Maps each kind of stored file to a folder under the ApplicationData special folder;
 * GetLocalApplicationDataPath uses LocalApplicationData instead. Paths are built with
 * Path.Combine. Only GetPartialDownloadPath creates its folder; the others return the path whether
 * or not it exists. SetSkipBackup does nothing on this platform.
 */
using System.IO;
using Android.OS;
using VelbeVik.Services.FileSystem;

namespace VelbeVik.IoCImplementations
{
    public class PathManager : IPathManager
    {
        /// <summary>
        /// A place to store documents offline
        /// </summary>
        public string GetOfflineDocumentsPath()
        {
            return System.IO.Path.Combine(GetApplicationPath(), "Documents");
        }

        public string GetApplicationPath()
        {
            return global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData);
        }

        public string GetLocalApplicationDataPath()
        {
            return global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.LocalApplicationData);
        }

        /// <summary>
        /// A place to store images offline
        /// </summary>
        public string GetOfflineImagesPath()
        {
            return System.IO.Path.Combine(GetApplicationPath(), "Images");
        }

        /// <summary>
        /// A place to store product images offline
        /// </summary>
        public string GetSubProductImagesPath()
        {
            return System.IO.Path.Combine(GetApplicationPath(), "SubProductImages");
        }

        public string GetLogPath()
        {
            return System.IO.Path.Combine(GetApplicationPath(), "LogFile");
        }

        public string GetPartialDownloadPath()
        {
            var path = System.IO.Path.Combine(GetApplicationPath(), "Download");
            // The folder is created on first request; CreateDirectory also makes any missing
            // parent folders.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public string GetLocalPdfPath()
        {
            return System.IO.Path.Combine(GetApplicationPath(), "LocalPdf");
        }

        public string GetPdfThumbnailsPath()
        {
            return System.IO.Path.Combine(GetApplicationPath(), "PdfThumb");
        }

        /// <summary>
        /// Empty on Android; no file is excluded from backup here.
        /// </summary>
        public void SetSkipBackup(string fileName)
        {
        }

        public string GetImportedDocumentsPath()
        {
            return System.IO.Path.Combine(GetApplicationPath(), "ImportedDocuments");
        }
    }
}
