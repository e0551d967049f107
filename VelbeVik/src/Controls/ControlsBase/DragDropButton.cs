/*
 * A tile button that can act both as a drop target and as a draggable item. AllowDrop and CanDrag
 * are plain settable flags, and every drag hook is an empty virtual method that subclasses
 * override.
 */
using VelbeVik.Base.DragDrop;

namespace VelbeVik.Controls.ControlsBase
{
    public class DragDropButton : BasicControls.TileButton2, IDropContainer, IDraggable
    {
        public bool AllowDrop { get; set; }

        public bool CanDrag { get; set; }

        public virtual void OnDragStarting()
        {
        }

        public virtual void OnDropCompleted()
        {
        }

        public virtual void OnDragEnter(DragContext context)
        {
        }

        public virtual void OnDragLeave(DragContext context)
        {
        }

        public virtual void OnDragOver(DragContext context)
        {
        }

        public virtual void OnDrop()
        {
        }
    }
}
