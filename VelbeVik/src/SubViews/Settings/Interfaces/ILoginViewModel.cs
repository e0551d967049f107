/*
 * Read-only login state plus a command for going to login.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Settings.Interfaces
{
    public interface ILoginViewModel
    {
        DelegateCommand GoToLoginCommand { get; }
        bool UserLoggedIn { get; }
    }
}
