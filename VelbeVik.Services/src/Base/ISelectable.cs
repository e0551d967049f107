namespace VelbeVik.Services.Base
{
    /// <summary>
    /// Object that can be shown in a dropdown.
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// gets presentation for UI
        /// </summary>
        /// <returns>how this object should look if shown in dropdown</returns>
        string GetDisplayName();
    }

    /// <summary>
    /// Selectable item that also gives back a value.
    /// </summary>
    public interface ISelectable<out T> : ISelectable
    {
        /// <summary>
        /// gets value 
        /// </summary>
        /// <returns>A value</returns>
        T SelectValue();
    }
}
