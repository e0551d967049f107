/*
 * Extracts a zip from a stream into a given path, synchronously.
 */
using System.IO;

namespace VelbeVik.Services.Utilities
{
    public interface IZipArchiveService
    {
        void ExtractZipToSpecifiedPath(Stream stream, string path);
    }
}
