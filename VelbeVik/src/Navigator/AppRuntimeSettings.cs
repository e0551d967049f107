namespace VelbeVik.Navigator
{
    /// <summary>
    /// Settings of the running app that the navigators read.
    /// </summary>
    public static class AppRuntimeSettings
    {
        /// <summary>
        /// True while the user came through the quick access path, whose first breadcrumb leads
        /// back to the root.
        /// </summary>
        public static bool IsQuicksAccessPath { get; set; }
    }
}
