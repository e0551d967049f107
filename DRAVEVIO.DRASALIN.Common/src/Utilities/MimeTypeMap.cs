/*
 * Picks a file extension for a download from its file name first and from its MIME type second.
 * The name wins even when it disagrees with the type.
 */
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    /// <summary>
    /// File extension for a downloaded file: the one its file name carries, else the one of its
    /// MIME type, else empty.
    /// </summary>
    public static class MimeTypeMap
    {
        /// <summary>
        /// Keys are lower case and are matched against the lowered MIME type. A type with
        /// parameters, such as "text/plain; charset=utf-8", is not a key and gives no match.
        /// </summary>
        private static readonly Dictionary<string, string> Extensions = new Dictionary<string, string>
        {
            { "application/pdf", ".pdf" },
            { "application/zip", ".zip" },
            { "application/json", ".json" },
            { "text/html", ".html" },
            { "text/plain", ".txt" },
            { "image/jpeg", ".jpg" },
            { "image/png", ".png" },
            { "image/svg+xml", ".svg" },
            { "video/mp4", ".mp4" },
            { "application/msword", ".doc" },
            { "application/vnd.ms-excel", ".xls" },
            { "application/vnd.ms-powerpoint", ".ppt" },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ".docx" },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", ".pptx" },
        };

        public static string GetExtension(string mimeType, string fileName)
        {
            // Surrounding quotes are trimmed because Path.GetExtension keeps everything after the
            // dot: "\"report.pdf\"" gives ".pdf" only after trimming. A null name gives empty.
            var fromName = Path.GetExtension(fileName?.Trim('"') ?? string.Empty);
            if (!string.IsNullOrEmpty(fromName))
                return fromName;

            // E.g. name "report" with type "Application/PDF" finds no extension in the name,
            // lowers the type and gives ".pdf"; a null or unknown type gives an empty string.
            return mimeType != null && Extensions.TryGetValue(mimeType.ToLowerInvariant(), out var extension) ? extension : string.Empty;
        }
    }
}
