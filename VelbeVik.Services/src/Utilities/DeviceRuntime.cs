/*
 * Platforms the code distinguishes: Android is 0, iOS 1 and UWP 2.
 */
namespace VelbeVik.Services.Utilities
{
    public enum DeviceRuntime
    {
        Android,
        iOS,
        UWP
    }
}
