/*
 * View base that wraps its content in a PositionScrollView around a BasicDynamicLayout and keeps
 * the scroll position in sync with the view model. Prefill builds the scroller, AddContent fills
 * the stack inside a batch, and PostFill commits that batch. Prefill and PostFill are sealed, so
 * derived views only add content. Scroll offsets flow to the view model's ScrollPosition and to an
 * item index, the view model can push an offset back through UpdateScrollPosition, and rotation
 * restores the offset from the remembered item index.
 */
using System;
using System.Linq;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.Base.GenericView
{
    public abstract class BindableContextBase<T> : BindableContextBaseCustom<T> where T : ViewModelBase
    {
        protected PositionScrollView ScrollerBase;
        protected BasicDynamicLayout ScrollerStackBase;
        private T _vm;

        protected override void ApplicationElementDetailsView_BindingContextChanged(object sender, EventArgs e)
        {
            base.ApplicationElementDetailsView_BindingContextChanged(sender, e);

            // A context that is not T sets _vm to null, so ScrollPositionChanged then stops
            // writing to any view model.
            _vm = BindingContext as T;
            
            if (_vm is null) {
                return;
            }
            
            _vm.UpdateScrollPosition += UpdateScrollPositionHandler;
        }

        protected T Context => _vm;

        private void UpdateScrollPositionHandler(object sender, int e)
        {
            ScrollerBase.ScrollPosition = e;
            ScrollerBase.ForceUpdateScrollPosition();
        }
        
        /// <summary>
        /// Refreshes scroll position based on index of first displayed item
        /// </summary>
        protected void RefreshScrollAfterRotation()
        {
            // Index 0 is the top, so there is nothing to restore.
            if (ScrollerBase.ItemPosition == 0)
            {
                return;
            }

            // Offsets are measured against the first nested BasicDynamicLayout if there is one,
            // otherwise against the stack itself. ScrollPositionChanged makes the same choice, so
            // the index and offset conversions refer to the same container.
            var container = ScrollerStackBase.Children.OfType<BasicDynamicLayout>().FirstOrDefault() ?? ScrollerStackBase;

            if (container is null)
            {
                return;
            }

            ScrollerBase.ScrollPosition = container.IteratorToOffset(ScrollerBase.ItemPosition);
            ScrollerBase.ForceUpdateScrollPosition();
        }

        protected virtual Color GetDefaultScrollViewBackgroundColor()
        {
            return Colors.BackgroundColor();
        }

        /// <summary>
        /// Sealed, and run from the base constructor before AddContent, so ScrollerBase and
        /// ScrollerStackBase already exist when derived content is added.
        /// </summary>
        protected override sealed void Prefill()
        {
            base.Prefill();
            
            //Creation of view containers
            ScrollerBase = new PositionScrollView
            {
                BackgroundColor = GetDefaultScrollViewBackgroundColor(),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            ScrollerBase.ScrollPositionChanged += ScrollPositionChanged;
            Content = ScrollerBase;
            ScrollerStackBase = new BasicDynamicLayout { BackgroundColor = Colors.BackgroundColor() };
            ScrollerBase.Content = ScrollerStackBase;
            // Opens a batch that stays open through AddContent and is committed in PostFill.
            ScrollerStackBase.BatchBegin();
        }

        private void ScrollPositionChanged(object sender, int offset)
        {
            if (ScrollerStackBase is null || _vm is null)
            {
                return;
            }

            // Each scroll stores the raw offset on the view model and converts it into the first
            // visible item index, which is later used for rotation.
            _vm.ScrollPosition = offset;

            var container = ScrollerStackBase.Children.OfType<BasicDynamicLayout>().FirstOrDefault() ?? ScrollerStackBase;

            if (container is not null)
            {
                ScrollerBase.ItemPosition = container.OffsetToIterator(offset);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Only for a non-empty safe area: passes it to each direct AbsoluteLayout child of the
            // scroll content and pads the bottom by its inset.
            if (!SafeArea.Compare(SafeArea.Empty))
            {
                var scrollContent = ScrollerBase?.Content as Layout;
                if (scrollContent is not null)
                {
                    foreach (var element in scrollContent.Children)
                    {
                        if (element is SubViews.Base.AbsoluteLayout layout)
                        {
                            layout.SafeArea = SafeArea;
                        }
                    }
                    scrollContent.Padding = new Thickness(0, 0, 0, SafeArea.Bottom);
                }
            }

            base.LayoutChildren(x, y, width, height);
        }

        protected override sealed void PostFill()
        {
            base.PostFill();
            ScrollerStackBase.BatchCommit();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Width changes smaller than one unit are ignored, so height-only changes do not reset
            // scrolling.
            if (Math.Abs(_previousWidth - width) < 1)
            {
                //ignore height changes because it may be caused by keyboard layout changes
            }
            else
            {
                _previousWidth = width;
                // With a null view model the comparison is false and nothing is reset.
                if (_vm?.ScrollPosition == 0) // 0 only when view has no saved scroll position
                {
                    ScrollerBase.ScrollPosition = _vm.ScrollPosition;
                    ScrollerBase.ForceUpdateScrollPosition();
                }
            }
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Starts at 0, so the first allocation with a width of 1 or more always counts as a width
        /// change.
        /// </summary>
        private double _previousWidth;
    }
}
