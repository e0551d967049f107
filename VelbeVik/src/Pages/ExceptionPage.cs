/*
 * Shows the exception control inside a scroll view and sets the control's command from the bound
 * ExceptionPageModel. View navigation requests are ignored.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Pages.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.Pages
{
    public class ExceptionPage : NavigablePage
    {
        private readonly ExceptionControl _control;

        public ExceptionPage()
        {
            _control = new ExceptionControl();
            Content = new ScrollView { Content = _control };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is ExceptionPageModel model))
            {
                return;
            }

            // On UWP the control's command exits the app. On other platforms it proceeds to the
            // initial application mode.
            _control.Command = Device.RuntimePlatform == Device.UWP ? model.ExitCommand : model.ProceedCommand;
        }

        public override void RefreshView(ContentView newView) { }
        public override void SetStartView(ContentView newView) { }

        /// <summary>
        /// Returns a completed task, so callers awaiting a switch continue without any view change.
        /// </summary>
        public override Task SwitchView(ContentView newView, bool forward, Func<Task> beforeViewAction = null)
        {
            return Task.FromResult(true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _control.SafeArea = SafeArea;
            // The content starts below the top safe-area inset, and its height shrinks by the same
            // amount.
            base.LayoutChildren(x, SafeArea.Top, width, height - SafeArea.Top);
        }
    }
}
