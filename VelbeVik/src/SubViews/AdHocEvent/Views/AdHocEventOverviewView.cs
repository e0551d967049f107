/*
 * Shows one overview layout inside the base class's scroll stack and fills it from the bound view
 * model. AddContent creates the layout, and the binding handler writes to it, so the layout must
 * exist before a binding context arrives. When the context changes, a view model that is not yet
 * initialized is first taken through OnNavigatedTo, and only then are its title, subtitle,
 * description, image path and banner text copied into the layout. RefreshView recycles reusable
 * tiles and forces a new layout pass.
 */
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.AdHocEvent;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.AdHocEvent.ViewModels;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.StickyHeader;
using Xamarin.Forms;

namespace VelbeVik.SubViews.AdHocEvent.Views
{
    public class AdHocEventOverviewView : BindableContextBase<AdHocEventOverviewViewModel>, IStickyHeaderContent
    {
        private AdHocEventOverviewLayout _adHocEventOverviewLayout;

        public AdHocEventOverviewView()
        {
            // Publishes the base class's scroll view and stack through the public properties.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
        }

        public ScrollView Scroller { get; set; }
        public BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
            var children = ScrollerStack.Children;
            // Only children that implement IReusableTileButton are recycled, and any other
            // children are left as they are.
            foreach (IReusableTileButton control in children.OfType<IReusableTileButton>())
            {
                control.RecycleControl();
            }

            // The stack is marked dirty before ForceLayout so that the recycled tiles are measured
            // again rather than reused at their old sizes.
            ScrollerStack.MakeDirty();
            ForceLayout();
        }

        protected override void AddContent()
        {
            base.AddContent();
            _adHocEventOverviewLayout = new AdHocEventOverviewLayout();
            ScrollerStackBase.Children.Add(_adHocEventOverviewLayout);
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context or any other type leaves the layout showing its previous values.
            if (!(BindingContext is AdHocEventOverviewViewModel context)) return;
            if (!context.IsInitialized)
            {
                //we have to initialize, as Navigation Container sets ViewModel and calls View.BindingContext before it calls OnNavigatedTo to initialize data
                await ((INavigable)context).OnNavigatedTo(true);
            }
            // The copy happens after the awaited initialization, so the layout receives the loaded
            // values and not the defaults of an uninitialized view model.
            AutomationId = context.ViewAutomationId;

            _adHocEventOverviewLayout.Title = context.Title;
            _adHocEventOverviewLayout.Subtitle = context.Subtitle;
            _adHocEventOverviewLayout.Description = context.Description;
            _adHocEventOverviewLayout.ImagePath = context.ImagePath;
            _adHocEventOverviewLayout.BannerText = context.BannerText;
        }
    }
}
