/*
 * Scope of document visibility: Internal is 0, External is 1 and All is 2.
 */
namespace VelbeVik.Services.Document
{
    public enum DocumentAvailabilityType
    {
        Internal,
        External,
        All,
        /// <summary>
        /// The aliases share values: Both equals All, General and PublicOnly equal External, and
        /// InternalTypeOnly equals Internal.
        /// </summary>
        Both = All,
        General = External,
        PublicOnly = External,
        InternalTypeOnly = Internal
    }
}
