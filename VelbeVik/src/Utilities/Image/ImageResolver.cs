namespace VelbeVik.Utilities.Image
{
    /// <summary>
    /// How a bundled image is found.
    /// </summary>
    public static class ImageResolver
    {
        public enum LoadingMode
        {
            /// <summary>
            /// A file path.
            /// </summary>
            ImagePath,

            /// <summary>
            /// A resource bundled with the platform project.
            /// </summary>
            ImageResource
        }
    }
}
