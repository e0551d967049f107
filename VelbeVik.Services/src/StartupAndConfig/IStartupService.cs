/*
 * Startup steps: an awaitable label load, and an awaitable lookup of the initial PresentationMode
 * by branch name.
 */
using VelbeVik.Services.Portfolio;
using System.Threading.Tasks;

namespace VelbeVik.Services.StartupAndConfig
{
    public interface IStartupService
    {
        Task LoadLabelsIfNecessary();

        Task<PresentationMode> GetInitialMode(string branchName);
    }
}
