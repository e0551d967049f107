/*
 * Four overlay positions. Left is 0 and therefore the default value.
 */
namespace VelbeVik.SubViews.Business
{
    public enum ImageOverlayAlignment
    {
        Left,
        Right,
        Bottom,
        Entire
    }
}
