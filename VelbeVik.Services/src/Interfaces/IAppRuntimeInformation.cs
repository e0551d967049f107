/*
 * Exposes the device runtime and a redirection URL string for the application.
 */
namespace VelbeVik.Services.Interfaces
{
    using Utilities;

    public interface IAppRuntimeInformation
    {
        DeviceRuntime DeviceRuntime { get; }
        string AppRedirectionUrl { get; }
    }
}
