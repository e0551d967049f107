/*
 * Packs one byte array into an in-memory zip archive as a single entry with the given name, using
 * optimal compression.
 */
using System.IO;
using System.IO.Compression;

namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    public class ZipPacker
    {
        public byte[] CreateZipFile(byte[] file, string fileNameInZipArchive)
        {
            using (var outStream = new MemoryStream())
            {
                // leaveOpen is true so that outStream is still readable after the archive is
                // disposed. Disposing the archive before ToArray writes the zip directory into the
                // stream.
                using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
                {
                    using (var fileStreamInZip = archive.CreateEntry(fileNameInZipArchive, CompressionLevel.Optimal).Open())
                    {
                        using (var mStreamToZip = new MemoryStream(file))
                        {
                            mStreamToZip.CopyTo(fileStreamInZip);
                        }
                    }
                }

                return outStream.ToArray();
            }
        }
    }
}
