using System;

namespace VelbeVik.Services.Download
{
    /// <summary>
    /// Adds no state of its own; both constructors pass their arguments straight to Exception.
    /// </summary>
    public class DataDownloadException : Exception
    {
        public DataDownloadException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing error as InnerException, so its details survive the wrap.
        /// </summary>
        public DataDownloadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
