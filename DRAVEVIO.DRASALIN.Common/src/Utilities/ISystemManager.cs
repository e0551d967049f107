namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    /// <summary>
    /// Called to end the app.
    /// </summary>
    public interface ISystemManager
    {
        /// <summary>
        /// Call method for closing the application.
        /// </summary>
        void CloseApplication();
    }
}
