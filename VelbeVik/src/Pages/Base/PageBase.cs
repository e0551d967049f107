/*
 * Base content page that hides the navigation bar, reloads app colours on system theme changes
 * while the page is shown, and forces a re-layout when its safe-area value changes.
 */
using VelbeVik.Navigator;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;

namespace VelbeVik.Pages.Base
{
    public class
        PageBase : ContentPage
    {
        private SafeArea _safeArea = SafeArea.Empty;

        public PageBase()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed only while the page is visible and removed in OnDisappearing, so hidden
            // pages don't reload colours.
            Application.Current.RequestedThemeChanged += CurrentOnRequestedThemeChanged;
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            Application.Current.RequestedThemeChanged -= CurrentOnRequestedThemeChanged;
        }
        
        private static void CurrentOnRequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            Colors.ReloadAppTheme();
        }
        
        internal SafeArea SafeArea
        {
            get => _safeArea;
            set
            {
                // Skips the re-layout when AppConstants.Compare reports the old and new values as
                // matching.
                if (AppConstants.Compare(_safeArea, value)) return;
                _safeArea = value;
                ForceLayout();
            }
        }
    }
}
