/*
 * Declares a rate request contract: a start call, a condition check returning bool, sleep and
 * resume hooks, and saving app crash information.
 */
namespace VelbeVik.VmServices.Rate
{
    public interface IRateRequestService
    {
        void Start();

        bool CheckAllConditions();

        void OnSleep();

        void OnResume();

        void SaveAppCrashedInfo();
    }
}
