/*
 * Shows a centred label and a running activity indicator while an update runs. The label's text
 * comes from binding to a "Status" property on whatever binding context the page receives, so the
 * page holds no state of its own.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Pages.Base;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.Pages
{
    /// <summary>
    /// Status screen shown while migrations run; view switching is a no-op because the page never
    /// changes content.
    /// </summary>
    public class AfterAppUpdateDataUpdatePage : NavigablePage
    {
        public AfterAppUpdateDataUpdatePage()
        {
            // The stack fills the page width and sits in the vertical middle, and CenterAndExpand
            // keeps the label horizontally centred within it.
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                        {
                            new Label
                            {
                                FontSize = 18,
                                HorizontalOptions = LayoutOptions.CenterAndExpand
                            }.Bind("Status"),

                            new ActivityIndicator
                            {
                                IsRunning = true,
                                Color = Colors.ActivityIndicatorColor()
                            }
                        }
            };
        }

        public override void RefreshView(ContentView newView)
        {
        }

        public override void SetStartView(ContentView newView)
        {
        }

        /// <summary>
        /// Returns an already completed task, so callers awaiting a view switch continue at once,
        /// and beforeViewAction is never invoked.
        /// </summary>
        public override Task SwitchView(ContentView newView, bool forward, Func<Task> beforeViewAction = null)
        {
            return Task.CompletedTask;
        }
    }
}
