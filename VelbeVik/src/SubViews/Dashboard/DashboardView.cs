/*
 * Hosts the dashboard inside a scroll view and picks the grid that fills it from the type of the
 * bound view model: Chinese, industry automation, or standard for any other dashboard view model.
 * The scroll offset is kept in step both ways. User scrolling writes it to the view model, and the
 * view model's UpdateScrollPosition event or a width change writes it back to the scroller.
 * Safe-area insets are copied to the current grid on each layout pass.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using Xamarin.Forms;
using DRAVEVIO.DRASALIN.Common.Gateways;
using DRAVEVIO.DRASALIN.Common.Resources;
using VelbeVik.Services.Utilities.Url;
using VelbeVik.SubViews.Dashboard.Abstract;
using VelbeVik.SubViews.Dashboard.ChineseDashboard;
using VelbeVik.SubViews.Dashboard.IndustryAutomationDashboard;
using VelbeVik.SubViews.Dashboard.StandardDashboard;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.Dashboard
{
    public class DashboardView : ContentBase
    {

        private readonly PositionScrollView _scroller;
        private BaseDashboardGrid _scrollerContent;
        private double _previousWidth;

        public DashboardView()
        {
            AutomationId = "DashboardView";
            _scroller = new PositionScrollView
            {
                BackgroundColor = VelbeVik.Colors.DashboardBackgroundColor()
            };

            _scroller.ScrollPositionChanged += ScrollPositionChanged;
            Content = _scroller;

            // A standard grid is shown until a binding context arrives, so _scrollerContent is
            // never null when OnBindingContextChanged compares types.
            _scrollerContent = new StandardDashboardGrid();
            _scroller.Content = _scrollerContent;
        }

        public override IEnumerable<string> Path
        {
            get
            {
                return new[] { String.Empty };
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the current grid and subscriptions
            // unchanged.
            if (!(BindingContext is BaseDashboardViewModel vm))
                return;

            BaseDashboardGrid newScrollerContent;

            if (vm is ChineseDashboardViewModel)
            {
                newScrollerContent = new ChineseDashboardGrid();
            }
            else if (vm is IndustryAutomationDashboardViewModel)
            {
                newScrollerContent = new IndustryAutomationDashboardGrid();
            }
            else
            {
                newScrollerContent = new StandardDashboardGrid();
            }

            // A candidate grid is built each time, but it replaces the shown one only when its
            // type differs; rebinding to another standard view model keeps the existing grid.
            if (newScrollerContent.GetType() != _scrollerContent.GetType())
            {
                _scrollerContent = newScrollerContent;
                _scroller.Content = _scrollerContent;
                // On UWP, the refresh of an industry automation grid and the layout invalidation
                // run on the main thread after a 50 ms delay, once the new content is in place;
                // other platforms invalidate at once.
                if (Device.RuntimePlatform == "UWP")
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(50);
                        if (newScrollerContent is IndustryAutomationDashboardGrid content)
                        {
                            content.Refresh();
                        }
                        InvalidateLayout();
                    });
                }
                else
                {
                    InvalidateLayout();
                }
            }

            vm.UpdateScrollPosition += UpdateScrollPositionHandler;
        }

        private void UpdateScrollPositionHandler(object sender, int e)
        {
            _scroller.ScrollPosition = e;
            _scroller.ForceUpdateScrollPosition();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Width changes under one unit are ignored, so height-only changes leave the scroll
            // position alone; for example 400 to 400.5 returns here, while a rotation from 400 to
            // 700 restores the saved position.
            if (Math.Abs(_previousWidth - width) < 1)
                return;

            _previousWidth = width;
            RefreshScrollAfterRotation();
        }

        private void RefreshScrollAfterRotation()
        {
            var vm = BindingContext as BaseDashboardViewModel;
            // A saved position of 0 is not reapplied, and nothing happens without a dashboard view
            // model.
            if (vm == null || vm.ScrollPosition == 0) return;

            _scroller.ScrollPosition = vm.ScrollPosition;
            _scroller.ForceUpdateScrollPosition();
        }

        private void ScrollPositionChanged(object sender, int offset)
        {
            var vm = BindingContext as BaseDashboardViewModel;
            if (vm == null) return;

            vm.ScrollPosition = offset;
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (_scrollerContent != null)
            {
                _scrollerContent.SafeArea = SafeArea;
            }
            base.LayoutChildren(x, y, width, height);
        }
    }   
}
