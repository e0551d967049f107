/*
 * Three outcomes: supported, not supported, or no information.
 */
namespace VelbeVik.Services.Model
{
    public enum SupportFileInfo
    {
        Supported = 0,
        NoSupported = 1,
        NoInfo = 2
    }
}
