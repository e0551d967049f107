/*
 * Update checking: StartService and the awaitable UpdateCheckerLoop run the checks, and
 * UpdateStatus exposes a ContentStatus. Two events report update availability as a bool and
 * progress as UpdateProgressEventsArgs.
 */
using VelbeVik.Services.Update.Model;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.Update
{
    public interface IUpdateCheckerService
    {
        ContentStatus UpdateStatus { get; }

        void StartService();

        Task UpdateCheckerLoop();

        event EventHandler<bool> UpdateAvailablePropertyChanged;
        event EventHandler<UpdateProgressEventsArgs> ProgressChanged;
    }
}
