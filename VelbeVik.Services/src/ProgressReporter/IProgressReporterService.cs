/*
 * Progress reporting. StartReporting takes a total size and returns two Progress objects, one for
 * download bytes and one for update job progress. ProgressChanged carries a pair of doubles, and
 * Enable, Disable, IsReporting and EnabledStateChanged expose the on/off state.
 */
using System;
using VelbeVik.Services.Download;
using VelbeVik.Services.Update.Model;

namespace VelbeVik.Services.ProgressReporter
{
    public interface IProgressReporterService
    {
        event EventHandler<Tuple<double, double>> ProgressChanged;
        event EventHandler<bool> EnabledStateChanged;

        void Enable();

        void Disable();

        Tuple<Progress<DownloadBytesProgress>, Progress<UpdateJobProgress>> StartReporting(long totalSize);

        bool IsReporting { get; }
    }
}
