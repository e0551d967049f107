/*
 * Carries per-drag state; CanDrop starts true until code clears it.
 */
namespace VelbeVik.Base.DragDrop
{
    public class DragContext
    {
        public bool CanDrop { get; set; } = true;
    }
}
