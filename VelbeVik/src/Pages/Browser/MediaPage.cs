/*
 * Modal page that hosts a MediaPresenter inside a PopOutLayout and passes its own binding context
 * down to it. Layout records the screen size and shifts content below the top safe area. The
 * view-switching overrides do nothing. The hardware back button is always consumed: it runs the
 * MediaViewModel's CloseCommand when one is bound, otherwise closes the modal, and in both cases
 * marks the navigator's back press as handled.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using Autofac;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.Pages.Browser
{
    public class MediaPage : Base.NavigablePage
    {
        public MediaPage()
        {
            var layout = new PopOutLayout
            {
                Content = new MediaPresenter()
            };
            Content = layout;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            AppConstants.SetScreenSize(width, height);
            // The height shrinks by the same inset, so the content still ends at the bottom edge.
            base.LayoutChildren(x, SafeArea.Top, width, height - SafeArea.Top);
        }

        protected override void OnBindingContextChanged()
        {
            Content.BindingContext = BindingContext;
        }

        public override void RefreshView(ContentView newView)
        {

        }

        public override void SetStartView(ContentView newView)
        {
        }

        public override Task SwitchView(ContentView newView, bool forward, Func<Task> beforeViewAction = null)
        {
            return Task.FromResult(false);
        }

        protected override bool OnBackButtonPressed()
        {
            var navigator = Resolver.Resolve<INavigator>();
            if (BindingContext is MediaViewModel mediaViewModel)
            {
                mediaViewModel.CloseCommand?.Execute(null);
            }
            else
            {
                navigator.CloseModal();
            }
            navigator.IsBackButtonPressHandled = true;
            return true;
        }
    }
}
