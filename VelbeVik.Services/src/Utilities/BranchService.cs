/*
 * Abstract source of build metadata: branch name, commit id and build number, each as text.
 */
namespace VelbeVik.Services.Utilities
{
    public abstract class BranchService
    {
        public abstract string GetBranchName();
        public abstract string GetCommitId();
        public abstract string GetBuildNumber();
    }
}
