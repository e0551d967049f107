namespace VelbeVik.SubViews.News
{
    /// <summary>
    /// Values of NewsItemContainer.ScalingMode: zero fills the area, any other value fits the image into it.
    /// </summary>
    public static class ScalingMode
    {
        public const int StickToDisplaySize = 1;
    }
}
