/*
 * Observable description of one download: url, destination, headers, status with details, and byte
 * counts stored as floats. PropertyChanged signals changes, and only FileName can be set.
 */
namespace VelbeVik.Services.Download.DownloadManager
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IDownloadFile : INotifyPropertyChanged
    {
        string Url { get; }
        string DestinationPath { get; }
        IDictionary<string, string> Headers { get; }
        DownloadFileStatus Status { get; }
        string StatusDetails { get; }
        float TotalBytesExpected { get; }
        float TotalBytesWritten { get; }

        string FileName { get; set; }
        int Id { get; }
    }
}
