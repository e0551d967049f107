/*
 * Three image positions. Left is 0 and therefore the default value.
 */
namespace VelbeVik.SubViews.Business
{
    public enum ImageAlignment
    {
        Left,
        Right,
        Top
    }
}
