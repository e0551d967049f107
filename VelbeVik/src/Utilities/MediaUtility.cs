/*
 * Maps a file path's extension to a MediaType. It returns null when there is no extension and
 * MediaType.N when the extension is not recognised.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System.IO;

namespace VelbeVik.Utilities
{
    public class MediaUtility
    {
        public static MediaType? GetFileMediaType(string filePath)
        {
            // Null, empty or extension-less paths return null, which is distinct from the
            // MediaType.N result for unknown extensions.
            if (string.IsNullOrEmpty(filePath) || !Path.HasExtension(filePath))
            {
                return null;
            }

            // Matching is case-sensitive, so "report.PDF" yields ".PDF", misses every case and
            // returns MediaType.N.
            switch(Path.GetExtension(filePath))
            {
                case ".pdf":
                    return MediaType.PDF;

                case ".html":
                case ".htm":
                    return MediaType.HTML;

                case ".mp4":
                    return MediaType.Mp4;

                case ".mov":
                    return MediaType.Mov;

                case ".avi":
                    return MediaType.AVI;

                case ".ppt":
                case ".pptx":
                    return MediaType.PowerPoint;

                case ".xls":
                case ".xlsx":
                    return MediaType.Excel;

                case ".doc":
                case ".docx":
                    return MediaType.Word;

                case ".txt":
                    return MediaType.TextFile;

                case ".usdz":
                    return MediaType.ArFile;
            }

            return MediaType.N;
        }
    }
}
