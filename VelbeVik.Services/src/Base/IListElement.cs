namespace VelbeVik.Services.Base
{
    /// <summary>
    /// List element with read-only flag and optional subtitle.
    /// </summary>
    public interface IListElement : ISelectable
    {
        /// <summary>
        /// Element is read only - use for UI optimization - do not show fields for changes
        /// </summary>
        bool IsReadOnly();

        /// <summary>
        /// Gets one more text as sub title - for example a description.
        /// </summary>
        /// <returns>A text or null if not set</returns>
        string GetSubTitle();
    }
}
