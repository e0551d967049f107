using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    /// <summary>
    /// The service behind FileSystemGateway. Streams it returns belong to the caller.
    /// </summary>
    public interface IFileSystemGatewayService
    {
        bool FileExists(string filePath);

        Stream GetFile(string filePath);

        void SaveFile(string filePath, byte[] fileContent);

        Stream CreateFile(string filePath);

        void CreateDirectoryIfNotExists(string path);

        IEnumerable<string> ListFiles(string dir);

        /// <summary>
        /// Deletes a file if it exists, does nothing if it does not exist.
        /// </summary>
        /// <param name="filePath"></param>
        void DeleteFile(string filePath);
    }
}
