/*
 * Visibility levels; InternalOnly is an alias with the same value as Internal (1).
 */
namespace DRAVEVIO.DRASALIN.Common.Enums
{
    public enum AccessibilityType
    {
        Public = 0,
        Internal = 1,
        All = 2,
        InternalOnly = Internal
    }
}
