/*
 * A navigable page on a light gray background whose content is a WebViewContent hosting the app's
 * WebView. It shares the page's binding context with that content. It takes no part in view
 * switching: the view-change overrides do nothing, and SwitchView returns a task that has already
 * completed.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Pages.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Pages.Browser
{
    public class BrowserPage : NavigablePage
    {
        public BrowserPage()
        {
            this.BackgroundColor = Color.LightGray;
            this.Content = new WebViewContent<VelbeVik.Controls.BasicControls.WebView>();
        }

        protected override void OnBindingContextChanged()
        {
            // Passes the context down so the web view content binds to the same view model as the
            // page.
            this.Content.BindingContext = this.BindingContext;


        }

        public override void RefreshView(VelbeVik.Base.GenericView.ContentView newView)
        {

        }

        public override void SetStartView(VelbeVik.Base.GenericView.ContentView newView)
        {

        }

        public override Task SwitchView(VelbeVik.Base.GenericView.ContentView newView, bool forward, Func<Task> beforeViewAction = null)
        {
            return Task.FromResult(false);
        }
    }
}
