/*
 * Merges two progress streams, downloaded bytes and completed update jobs, into a single
 * ProgressChanged event. Each event carries the pair (download fraction, job fraction).
 * StartReporting enables the service if needed, creates fresh Progress objects and an information
 * unit for the total size, subscribes its handlers, and returns both Progress objects for
 * producers to report into. Disable unsubscribes, drops those objects and clears IsReporting. The
 * latest value of each fraction is kept in a field, so each event carries both.
 */
using VelbeVik.Services.Download;
using VelbeVik.Services.Update.Model;
using System;

namespace VelbeVik.Services.ProgressReporter
{
    public class ProgressReporterService : IProgressReporterService
    {
        #region Private fields

        private bool _enabled;
        private DownloadProcessInformationUnit _informationUnit;
        private double _processProgress;
        private Progress<DownloadBytesProgress> _progress;
        private Progress<UpdateJobProgress> _updateJobsProgress;
        /// <summary>
        /// Fraction of update jobs completed, from 0 to 1.
        /// </summary>
        private double _updatePartProgress;

        #endregion

        #region Public events and properties

        public event EventHandler<Tuple<double, double>> ProgressChanged;
        public event EventHandler<bool> EnabledStateChanged;

        public bool IsReporting { get; private set; }

        #endregion

        #region Public methods

        public void Enable()
        {
            // Calling Enable again while already enabled raises no event.
            if (_enabled)
            {
                return;
            }

            _enabled = true;

            OnEnabledStateChanged();
        }

        /// <summary>
        /// Disable raises EnabledStateChanged on every call, even when the service was already
        /// disabled.
        /// </summary>
        public void Disable()
        {
            if (_progress != null)
            {
                _progress.ProgressChanged -= OnProgressReported;
                _progress = null;
            }

            if (_updateJobsProgress != null)
            {
                _updateJobsProgress.ProgressChanged -= OnUpdateJobProgressReported;
                _updateJobsProgress = null;
            }

            _informationUnit = null;
            IsReporting = false;
            _enabled = false;

            OnEnabledStateChanged();
        }

        public Tuple<Progress<DownloadBytesProgress>, Progress<UpdateJobProgress>> StartReporting(long totalSize)
        {
            if (IsReporting)
            {
                // Only one session runs at a time. While reporting, callers get null instead of a
                // pair and must handle that.
                return null;
            }

            if (!_enabled)
            {
                Enable();
            }

            IsReporting = true;
            // Progress<T> captures the current SynchronizationContext when it is constructed and
            // raises ProgressChanged there. The handlers below therefore run on the context of the
            // thread that called StartReporting.
            _progress = new Progress<DownloadBytesProgress>();
            _informationUnit = new DownloadProcessInformationUnit(totalSize);
            _updateJobsProgress = new Progress<UpdateJobProgress>();

            _progress.ProgressChanged += OnProgressReported;
            _updateJobsProgress.ProgressChanged += OnUpdateJobProgressReported;

            return new Tuple<Progress<DownloadBytesProgress>, Progress<UpdateJobProgress>>(_progress, _updateJobsProgress);
        }

        #endregion

        #region Private methods

        private void OnEnabledStateChanged()
        {
            EnabledStateChanged?.Invoke(this, _enabled);
        }

        private void OnProgressReported(object sender, DownloadBytesProgress downloadBytesProgress)
        {
            // The information unit converts a byte report into a fraction of the totalSize given
            // to StartReporting.
            _processProgress =
                _informationUnit.GetDownloadProgress(downloadBytesProgress);

            ProgressChanged?.Invoke(this, new Tuple<double, double>(_processProgress, _updatePartProgress));
        }

        private void OnUpdateJobProgressReported(object sender, UpdateJobProgress arg)
        {
            // A job total of zero or less would make the division meaningless, so such reports are
            // dropped without raising an event.
            if (arg.TotalJobs <= 0)
            {
                return;
            }

            // The cast avoids integer division. For example, 3 of 4 jobs gives 0.75, while 3/4 as
            // integers would give 0.
            _updatePartProgress = (double)arg.CompletedJobs / arg.TotalJobs;
            ProgressChanged?.Invoke(this, new Tuple<double, double>(_processProgress, _updatePartProgress));
        }

        #endregion
    }
}
