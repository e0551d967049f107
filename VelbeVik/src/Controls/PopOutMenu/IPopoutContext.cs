/*
 * Contract for a context that exposes a command to close a popout.
 */
using VelbeVik.Utilities;

namespace VelbeVik.Controls.PopoutMenu
{
    public interface IPopoutContext
    {
        DelegateCommand CloseCommand { get; }
    }
}
