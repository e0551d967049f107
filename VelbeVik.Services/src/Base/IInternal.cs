namespace VelbeVik.Services.Base
{
    /// <summary>
    /// Marks objects kept for internal use only.
    /// </summary>
    public interface IInternal
    {
        /// <summary>
        /// Is this object used only for internal purposes
        /// </summary>
        /// <returns>True if this type is used only for internal purposes  - i.e. do not display it in to user</returns>
        bool IsInternal { get; }
    }
}
