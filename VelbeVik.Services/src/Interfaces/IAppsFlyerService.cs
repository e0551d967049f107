/*
 * Declares a single parameterless call that initializes the integration the interface is named
 * for.
 */
namespace VelbeVik.Services.Interfaces
{
    public interface IAppsFlyerService
    {
        void InitializeAppsFlyer();
    }
}
