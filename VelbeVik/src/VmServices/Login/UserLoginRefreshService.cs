/*
 * Starts an interactive login and waits for its result, first on the main thread. China on Android
 * and platforms that cannot open a browser in the app show the partner-login modal; otherwise the
 * login URL opens in the browser service. Two completion sources separate "login UI started" from
 * "login finished".
 */
using System.Threading.Tasks;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Browser;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.VmServices.Login
{
    public class UserLoginRefreshService : IUserLoginRefreshService
    {
        private readonly IBrowserService _browserService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IUserCurrentSettings _userCurrentSettings;

        public UserLoginRefreshService(IBrowserService browserService, IUrlGenerator urlGenerator, IUserCurrentSettings userCurrentSettings)
        {
            _browserService = browserService;
            _urlGenerator = urlGenerator;
            _userCurrentSettings = userCurrentSettings;
        }

        public async Task<bool> RefreshLogin()
        {
            // navigationCompletedTask signals that the UI step has been dispatched; ts is handed
            // to the modal or browser, which sets the login result.
            var navigationCompletedTask = new TaskCompletionSource<bool>();
            var ts = new TaskCompletionSource<bool>();

            // China on Android always uses the partner-login modal, even when an in-app browser is
            // possible.
            if (Countries.China.CompareToString(_userCurrentSettings.Country) && Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await Resolver.Resolve<Navigator.INavigator>().ShowModal(NavigationTypeKey.Partner_Login, ts);
                    navigationCompletedTask.SetResult(true);
                });
            }
            else if (_browserService.PossibleToOpenBrowserInApp)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<IBrowserService>().OpenUri(_urlGenerator.GetLoginUrl(),ts);
                    navigationCompletedTask.SetResult(true);
                });
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await Resolver.Resolve<Navigator.INavigator>().ShowModal(NavigationTypeKey.Partner_Login, ts);
                    navigationCompletedTask.SetResult(true);
                });
            }

            // Waits for the main-thread dispatch first, then for the login outcome set through ts.
            await navigationCompletedTask.Task;
            return await ts.Task;
        }
    }
}
