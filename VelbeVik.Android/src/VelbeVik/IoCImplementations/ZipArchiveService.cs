/*
 * Extracts every entry of an archive stream into a directory, keeping each entry's folder path and
 * overwriting existing files. SharpCompress's ReaderFactory detects the archive format and reads
 * the stream forward once.
 */
using System.IO;
using VelbeVik.Services.Utilities;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace VelbeVik.IoCImplementations
{
    public class ZipArchiveService : IZipArchiveService
    {
        public void ExtractZipToSpecifiedPath(Stream stream, string path)
        {
            using (var reader = ReaderFactory.Open(stream))
            {
                while (reader.MoveToNextEntry())
                {
                    reader.WriteEntryToDirectory(path, new ExtractionOptions()
                    {
                        ExtractFullPath = true,
                        Overwrite = true
                    });
                }
            }
        }
    }
}
