namespace VelbeVik.Services.FileSystem
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    /// <summary>
    /// File access kept behind an interface so platforms supply their own implementation.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Gets the file extension.
        /// WAGGY! Method defined to not use Path which is .NET host-based
        /// </summary>
        string GetFileExtension(string filePath);
        bool FileExists(string filePath);

        /// <summary>
        /// Get the file with the specified mode and access rights.
        /// The file will be created if it is not found.
        /// </summary>
        Stream GetFile(string filePath, FileMode fileMode, AccessType accessType);
        /// <summary>
        /// Get the file for with the specified mode and access rights.
        /// The file will NOT be created if it is not found.
        /// Writing can not take place on this file if it is not found.
        /// This method is also used for special cases in file streaming module
        /// where write through caching option needs to be disabled.
        /// </summary>
        Stream GetUnbufferedFile(string filePath, FileMode fileMode, AccessType accessType);
        /// <summary>
        /// Open the specified file as a resource
        /// </summary>
        Stream GetResourceFile(string filePath);

        Stream CreateFile(string filePath);

        /// <summary>
        /// By default an existing destination is not overwritten.
        /// </summary>
        void CopyFile(string sourcePath, string destinationPath, bool overwrite = false);

        void MoveFile(string sourcePath, string destinationPath);

        void SaveFile(string filePath, byte[] fileContent);

        void CreateEmptyDirectory(string directoryPath);

        bool DirectoryExists(string directoryPath);

        void DeleteFile(string filePath);

        long GetFileSize(string filename);

        /// <summary>
        /// compress = true wraps the stream for writing compressed data, false for reading it.
        /// </summary>
        Stream OpenGZipStream(Stream stream, bool compress);

        IEnumerable<string> Files(string dir);

        System.DateTime GetLastWriteTimeUtc(string filePath);

        /// <summary>
        /// When assembly is null, the implementation chooses which assembly to read from.
        /// </summary>
        Stream GetResourceStream(string name, Assembly assembly = null);

        string TempPath { get; }

        /// <summary>
        /// Returns false when the copy did not succeed.
        /// </summary>
        bool CopyStreamToFile(Stream stream, string path);

        bool CheckIfFileExistsInResources(string filename);
    }
}
