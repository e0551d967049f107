/*
 * Static helpers that load a local image file as a Xamarin.Forms image source, format a date range
 * in the current UI culture, and decide whether a URL points at a downloadable document.
 * CreateImageSource resolves the file system service on each call. On UWP it copies the file into
 * memory inside the shared FileLock. CheckIfOpenInWebView sends a real, synchronous HTTP request
 * and turns any exception into false.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services;
using VelbeVik.Services.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Forms;
using FileMode = VelbeVik.Services.FileSystem.FileMode;

namespace VelbeVik.Utilities
{
    public static class ConnectUtils
    {
        /// <summary>
        /// used for lock any operation with files
        /// </summary>
        private static readonly object FileLock = new object();

        /// <summary>
        /// create image source compatible across all application supported platforms
        /// </summary>
        public static ImageSource CreateImageSource(string fileName)
        {
            var fs = Resolver.Resolve<IFileSystem>();
            // A missing file returns null before any platform check, so callers must handle a null
            // source.
            if (!fs.FileExists(fileName))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                if (Device.RuntimePlatform == Device.UWP)
                {
                    // On UWP the source is a stream factory that runs each time the image loads.
                    // It copies the whole file into a MemoryStream, so the file stream is disposed
                    // before the image reads the data.
                    return ImageSource.FromStream(() =>
                    {
                        MemoryStream msResult = new MemoryStream();

                        lock (FileLock)
                        {
                            using (Stream sTemp = fs.GetFile(fileName, FileMode.Open, AccessType.ReadWrite))
                            {
                                sTemp.CopyTo(msResult);
                            }
                        }

                        // Rewinding is required; without it the consumer would read from the end
                        // and get no bytes.
                        msResult.Position = 0;

                        return msResult;
                    });
                }
                else
                {
                    // Other platforms load the image directly by path.
                    return ImageSource.FromFile(fileName);
                }
            }

            return null;
        }

        public static string FormatDate(DateTime startDate, DateTime endDate)
        {
            // Only the date parts are compared, so two times on the same day give a single short
            // date. Different days give two short dates joined by an en dash.
            if (startDate.Date != endDate.Date)
            {
                return string.Format(System.Globalization.CultureInfo.DefaultThreadCurrentUICulture, "{0:d}–{1:d}", startDate, endDate); // en dash
            }
            else
            {
                return string.Format(System.Globalization.CultureInfo.DefaultThreadCurrentUICulture, "{0:d}", startDate);
            }
        }

        public static bool CheckIfOpenInWebView(string url)
        {
            try
            {
                // A URL containing Download.aspx counts as a download without sending any request.
                if (url.Contains("Download.aspx"))
                {
                    return true;
                }

                // The cast yields null for a non-HTTP request type, such as one created for an ftp
                // URL, and the method then returns false.
                var request = WebRequest.Create(url) as HttpWebRequest;

                if (request == null)
                {
                    return false;
                }

                // GetResponse blocks the calling thread. Any Content-Disposition header on the
                // response is enough to return true.
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    if (response?.Headers["Content-Disposition"] != null)
                    {
                        return true;
                    }

                    string contentType = response?.ContentType;

                    var extensionTypes = new List<string> 
                    {
                        "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", 
                        "application/vnd.openxmlformats-officedocument.spreadsheetml.template", 
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                        "application/pdf"
                    };
                    // Otherwise the result is true only when the content type string exactly
                    // equals one of these spreadsheet, Word or PDF types.
                    return extensionTypes.Contains(contentType);
                }
            }
            catch
            {
                // Any exception, including a null url or a network failure, gives false.
                return false;
            }
        }
    }
}
