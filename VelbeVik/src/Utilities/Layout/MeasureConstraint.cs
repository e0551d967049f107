/*
 * Six kinds of measuring constraint. None is 0 and therefore the default value.
 */
namespace VelbeVik.Utilities.Layout
{
    public enum MeasureConstraint
    {
        None,
        Width,
        Height,
        WidthUpTo,
        HeightUpTo,
        WidthAndHeightUpTo
    }
}
