/*
 * Places the preferences layout inside a scroll view and passes the view's binding context on to
 * that layout.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.SubViews.InitialLoad.ViewModels;
using VelbeVik.Controls;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.SubViews.InitialLoad.Views
{
    public class UserPreferencesView : ContentView
    {
        /// <summary>
        /// Kept as a field so later binding-context changes can reach the layout.
        /// </summary>
        private readonly UserPreferencesLayout _layout;

        public UserPreferencesView()
        {
            BackgroundColor = Colors.BackgroundColor();

            _layout = new UserPreferencesLayout();
            var actualLayout = new PositionScrollView
            {
                Content = _layout
            };
            Content = actualLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Only a UserPreferencesViewModel is passed on; any other context leaves the layout's
            // binding unchanged.
            if (BindingContext is UserPreferencesViewModel viewModel)
            {
                _layout.BindingContext = viewModel;
            }
        }
    }
}
