/*
 * Contract for a drop target: AllowDrop gates it, and it receives drag enter, drag over, drag
 * leave and drop notifications.
 */
namespace VelbeVik.Base.DragDrop
{
    public interface IDropContainer
    {
        bool AllowDrop { get; set; }

        void OnDragEnter(DragContext context);
        void OnDragLeave(DragContext context);
        void OnDragOver(DragContext context);
        void OnDrop();
    }
}
