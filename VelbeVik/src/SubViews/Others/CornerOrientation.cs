/*
 * Four corners. TopLeft is 0 and therefore the default value.
 */
namespace VelbeVik.SubViews.Others
{
    public enum CornerOrientation
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
