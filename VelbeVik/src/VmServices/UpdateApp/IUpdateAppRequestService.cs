/*
 * Declares an update request contract with a start call and sleep and resume lifecycle hooks.
 */
namespace VelbeVik.VmServices.UpdateApp
{
    public interface IUpdateAppRequestService
    {
        void Start();

        void OnSleep();

        void OnResume();
    }
}
