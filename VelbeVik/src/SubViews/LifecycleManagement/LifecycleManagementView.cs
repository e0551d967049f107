/*
 * Hosts the lifecycle screen: a scroll area on top, the search header below it and the tabbed
 * result list underneath, all placed by hand in one absolute layout. Binding a view model
 * subscribes to its busy and removal events and starts the first search. Each busy change posts a
 * result update that turns on the empty-results warning when the count is zero. When the view
 * model reports removal, the list is cleaned up and both handlers are detached.
 */
namespace VelbeVik.SubViews.LifecycleManagement
{
    using VelbeVik.Base.GenericView;
    using VelbeVik.Controls;
    using VelbeVik.Controls.ControlsBase;
    using VelbeVik.Services.Language;
    using VelbeVik.SubViews.Base;
    using VelbeVik.SubViews.StickyHeader;
    using VelbeVik.Utilities;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class LifecycleManagementView : BindableContextBaseCustom<LifecycleManagementViewModel>, IStickyHeaderContent
    {
        private readonly SimpleAbsolute _mainLayout;
        private readonly LifecycleManagementHeader _header;
        private readonly TabbedListWithSwitcher _tabbedListWithSwitcher;

        public LifecycleManagementView()
        {
            AutomationId = "LifeCycleView";
            _mainLayout = new SimpleAbsolute();
            _header = new LifecycleManagementHeader();
            Scroller = new ScrollView();
            ScrollerStack = new BasicDynamicLayout { BackgroundColor = Colors.BackgroundColor() };
            Scroller.Content = ScrollerStack;
            _tabbedListWithSwitcher = new TabbedListWithSwitcher { AutomationId = "InformationTabbedSwitch" };

            _mainLayout.Children.Add(Scroller);
            _mainLayout.Children.Add(_header);
            _mainLayout.Children.Add(_tabbedListWithSwitcher);

            Content = _mainLayout;
        }

        public ScrollView Scroller { get; }

        public BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is not LifecycleManagementViewModel viewModel)
            {
                return;
            }

            viewModel.IsBusyChanged += UpdateResults;
            viewModel.ViewRemoved += OnViewRemoved;
            // Starts the first search in the background without blocking the calling thread; the
            // 400 ms debounce and the search run off the UI thread.
            Task.Run(
                async () =>
                    {
                        await viewModel.SearchAsync();
                    });
        }

        private void OnViewRemoved(object sender, EventArgs eventArgs)
        {
            _tabbedListWithSwitcher.Cleanup();
            if (sender is LifecycleManagementViewModel viewModel)
            {
                viewModel.IsBusyChanged -= UpdateResults;
                viewModel.ViewRemoved -= OnViewRemoved;
            }
        }

        private void UpdateResults(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Rechecked on the main thread; if the context is no longer a view model, nothing
                // is updated.
                if (BindingContext is not LifecycleManagementViewModel viewModel)
                {
                    return;
                }

                // A warning is requested only when the latest search found nothing.
                var showWarning = viewModel.ResultsCount == 0;
                _tabbedListWithSwitcher.UpdateResults(showWarning);
            });
        }

        private double GetScrollerHeight()
        {
            // Uses the layout height of the first scroll child when it is a CustomBoxView;
            // otherwise, or with no children, the scroll area gets zero height.
            return ((ScrollerStack.Children.FirstOrDefault() as CustomBoxView)?.LayoutHeight) ?? 0;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scrollerHeight = GetScrollerHeight();
            Scroller.Layout(new Rectangle(0, y, width, scrollerHeight));

            var verticalOffset = scrollerHeight;

            // The header is hidden in compact landscape, so the list then starts directly below
            // the scroll area.
            var showHeader = AppConstants.IsPortrait || !AppConstants.IsCompact;
            _header.IsVisible = showHeader;
            if (showHeader)
            {
                var headerSize = _header.Measure(width, height).Request;
                _header.Layout(new Rectangle(0, verticalOffset, width, headerSize.Height));
                verticalOffset += headerSize.Height;
            }

            var horizontalMargin = AppConstants.IsSmallScreen ? AppConstants.StandardSpace : AppConstants.ContentMargin;
            // The list is measured in the width left after both side margins and the height below
            // the header, then placed at its requested size, inset by the left margin.
            var listSizeRequest = _tabbedListWithSwitcher.Measure(width - (horizontalMargin * 2), height - verticalOffset).Request;
            _tabbedListWithSwitcher.Layout(new Rectangle(horizontalMargin, verticalOffset, listSizeRequest.Width, listSizeRequest.Height));

            // The absolute layout itself covers the whole view.
            _mainLayout.Layout(new Rectangle(0, 0, width, height));
        }
    }
}
