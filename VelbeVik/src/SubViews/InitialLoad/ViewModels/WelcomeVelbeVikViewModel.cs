using System;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.UserProfile;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.InitialLoad.ViewModels
{
    /// <summary>
    /// Welcome step of the first start: the user logs in or skips it, then goes on
    /// to the business stream selector (internal users) or to the country and language choice.
    /// The distributor check box is stored as the distributor key of the user profile.
    /// </summary>
    public class WelcomeVelbeVikViewModel : ViewModelBase
    {
        private readonly INavigator _navigator;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IUserProfileService _userProfileService;
        private readonly IUserLoginRefreshService _userLoginRefreshService;

        public WelcomeVelbeVikViewModel(INavigator navigator, IAuthenticationManager authenticationManager, IUserProfileService userProfileService, IUserLoginRefreshService userLoginRefreshService)
        {
            _navigator = navigator;
            _authenticationManager = authenticationManager;
            _userProfileService = userProfileService;
            _userLoginRefreshService = userLoginRefreshService;

            LoginCommand = new DelegateCommand(async () => await LoginAction());
            SkipLoginCommand = new DelegateCommand(async () => await ProceedAction());
            IsDistributorCheckBoxSelected = userProfileService.GetDistributorKey();
        }

        /// <summary>
        /// Raised when the login flow has ended, so the view shows its content again.
        /// </summary>
        public event EventHandler NavigatedBack;

        public DelegateCommand LoginCommand { get; }

        public DelegateCommand SkipLoginCommand { get; }

        public bool IsDistributorCheckBoxSelected { get; private set; }

        public async void SetDistributorConfigKeyValue(bool value)
        {
            IsDistributorCheckBoxSelected = value;
            await _userProfileService.SetDistributorConfigKeyValue(value);
        }

        private async Task LoginAction()
        {
            // RefreshLogin completes when the login view or browser is done: true once logged in.
            var loggedIn = await _userLoginRefreshService.RefreshLogin();
            NavigatedBack?.Invoke(this, EventArgs.Empty);
            if (loggedIn)
            {
                await ProceedAction();
            }
        }

        private Task<bool> ProceedAction()
        {
            return _navigator.ShowView(_authenticationManager.IsInternalUserLoggedIn
                ? NavigationTypeKey.BusinessStreamSelector
                : NavigationTypeKey.LanguageAndCountriesView);
        }
    }
}
