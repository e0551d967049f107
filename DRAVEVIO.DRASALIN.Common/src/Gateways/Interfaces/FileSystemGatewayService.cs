using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    /// <summary>
    /// The file system behind FileSystemGateway, over System.IO. ListFiles gives full paths, and
    /// nothing for a folder that does not exist yet.
    /// </summary>
    public class FileSystemGatewayService : IFileSystemGatewayService
    {
        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public Stream GetFile(string filePath)
        {
            return File.OpenRead(filePath);
        }

        public void SaveFile(string filePath, byte[] fileContent)
        {
            File.WriteAllBytes(filePath, fileContent);
        }

        public Stream CreateFile(string filePath)
        {
            return File.Create(filePath);
        }

        public void CreateDirectoryIfNotExists(string path)
        {
            Directory.CreateDirectory(path);
        }

        public IEnumerable<string> ListFiles(string dir)
        {
            return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        }

        public void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }
    }
}
