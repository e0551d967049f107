/*
 * Resolves the starting PresentationMode asynchronously from a branch name; aliases such as Boot
 * compare equal to InitialLoad.
 */
using System.Threading.Tasks;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.StartupAndConfig
{
    public interface IApplicationModeResolver
    {
        Task<PresentationMode> ResolveInitialMode(string branchName);
    }
}
