namespace VelbeVik.Base.DragDrop
{
    /// <summary>
    /// Interface that defines functionality for UI elements that supports drag and drop operation
    /// </summary>
    public interface IDraggable
    {
        /// <summary>
        /// Settable, so dragging can be turned on or off for each element while it is shown.
        /// </summary>
        bool CanDrag { get; set; }

        /// <summary>
        /// This method is invoked on the draggable item when the drag operation starts
        /// </summary>
        void OnDragStarting();

        /// <summary>
        /// This method is invoked on the draggable item when the drop operation is completed (either successfully or unsuccessfuly
        /// </summary>
        void OnDropCompleted();
    }
}
