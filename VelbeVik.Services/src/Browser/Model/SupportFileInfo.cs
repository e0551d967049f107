/*
 * A three-state answer about file support, with one alias.
 */
namespace VelbeVik.Services.Browser.Model
{
    public enum SupportFileInfo
    {
        Supported,
        NoSupported,
        NoInfo,
        /// <summary>
        /// No is an alias that shares NoSupported's value, 1, so the two compare equal.
        /// </summary>
        No = NoSupported
    }
}
