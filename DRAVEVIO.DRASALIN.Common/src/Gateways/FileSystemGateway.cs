/*
 * Static wrapper that forwards file existence checks, reads, writes, directory creation, deletion
 * and listing to the IFileSystemGatewayService set by _initialize. The gateway adds no logic of
 * its own and no null check. Calling any member before _initialize therefore throws
 * NullReferenceException, and a later _initialize replaces the service for all callers.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using System.IO;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    public static class FileSystemGateway
    {
        private static IFileSystemGatewayService _fileSystemGatewayService;

        public static void _initialize(IFileSystemGatewayService fileSystemGatewayService)
        {
            _fileSystemGatewayService = fileSystemGatewayService;
        }

        public static bool FileExists(string filePath)
        {
            return _fileSystemGatewayService.FileExists(filePath);
        }

        /// <summary>
        /// The returned Stream is not kept by the gateway, so disposing it falls to the caller; the
        /// same holds for CreateFile.
        /// </summary>
        public static Stream GetFile(string filePath)
        {
            return _fileSystemGatewayService.GetFile(filePath);
        }

        /// <summary>
        /// The whole content is passed as one byte array, so it must already be held in memory.
        /// </summary>
        public static void SaveFile(string filePath, byte[] fileContent)
        {
            _fileSystemGatewayService.SaveFile(filePath, fileContent);
        }

        public static Stream CreateFile(string filePath)
        {
            return _fileSystemGatewayService.CreateFile(filePath);
        }

        public static void CreateDirectoryIfNotExists(string path)
        {
            _fileSystemGatewayService.CreateDirectoryIfNotExists(path);
        }

        public static void DeleteFile(string path)
        {

            _fileSystemGatewayService.DeleteFile(path);

        }

        /// <summary>
        /// Returns the service's enumerable as is; if that enumerable is lazy, the directory is
        /// read when the caller enumerates it, not here.
        /// </summary>
        public static IEnumerable<string> ListFiles(string dir)
        {
            return _fileSystemGatewayService.ListFiles(dir);
        }
    }
}
