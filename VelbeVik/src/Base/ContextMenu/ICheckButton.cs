/*
 * Contract for a checkable item: a check command, its checked state, and flags that gate selection
 * mode and checking.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.Base.ContextMenu
{
    public interface ICheckButton
    {
        DelegateCommand CheckCommand { get; set; }
        bool IsChecked { get; set; }
        bool IsSelectionModeEnabled { get; set; }
        bool IsCheckingEnabled { get; set; }
    }
}
