namespace VelbeVik.Services.FileSystem
{
    /// <summary>
    /// These values start at 1 and are this project's own enum, not System.IO.FileMode, so a cast
    /// between the two does not map by name.
    /// </summary>
    public enum FileMode
    {
        /// <summary>
        /// Specifies a value that directs the operating system to create 
        /// a new file. This requires ReadWrite permission. If the file 
        /// already exists, an IOException will be thrown
        /// </summary>
        CreateNew = 1,

        /// <summary>
        /// Specifies a value that directs the operating system to create 
        /// a new file. If the file already exists, it will be overwritten
        /// when using Create mode.
        /// </summary>
        Create = 2,

        /// <summary>
        /// Specifies a value that directs the operating system to open an 
        /// existing file. DirectoryNotFoundException will be thrown if 
        /// file not found
        /// </summary>
        Open = 3,

        /// <summary>
        /// Specifies a value that directs the operating system to open a 
        /// file if it exists; otherwise, a new file is created. That is, 
        /// this will either open a file or create one.
        /// </summary>
        OpenOrCreate = 4,

        /// <summary>
        /// Specifies a value that directs the operating system to open an 
        /// existing file. When the file is opened, it should be
        /// truncated so that its size is zero bytes.
        /// </summary>
        Truncate = 5,

        /// <summary>
        ///  Opens the file if it exists and seeks to the end of the file, 
        /// or creates a new file. This corresponds to FileMode.CreateNew.
        /// </summary>
        Append = 6,
        OpenExisting = Open
    }
}
