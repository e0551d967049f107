/*
 * A horizontally swiping carousel that lays its item views side by side, each one control wide,
 * and shows one at a time, with a dot indicator strip underneath. Drag events shift the items by
 * the drag distance and then schedule a delayed snap (ScrollToEdge) that settles on a neighbouring
 * item. SetPosition and the optional auto-scroll loop reuse the same snap path. All three share
 * `_cts`, so cancelling it from any path stops both the pending snap and the auto-scroll loop.
 * OnGoodLayout places every item at `-_position * width` plus its index times the width, so the
 * current item lands at x = 0.
 */
using VelbeVik.Base;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.StickyHeader;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class ConnectCarouselView : ScrollableTileButtonBase2
    {
        /// <summary>
        /// Shared by the drag snap, SetPosition and the auto-scroll loop; it is replaced after each
        /// drag and is set to null when auto-scroll is stopped.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Drag distance since the last snap, in density-independent units and clamped to ±Width;
        /// its sign decides which way the snap moves.
        /// </summary>
        private double _lastScrollPosition;
        private int _position;
        private List<View> _itemsView = new List<View>();
        private readonly TimeSpan _autoScrollDelay;
        private readonly PageIndicator _pageIndicator = new PageIndicator();
        private readonly object _syncObj = new object();
        private bool _shouldDrawPageIndicator;
        private bool _drawPageIndicator = true;
        /// <summary>
        /// Remembers that auto-scroll was requested, so that each layout pass can stop the loop and
        /// start it again.
        /// </summary>
        private bool _shouldStartAutoScroll;
        private double _minimumCarouselItemHeight = 200;

        public ConnectCarouselView()
        {
            ClearAllViews();

            IsClippedToBounds = true;
            EnabledClipping = true;
            HorizontalScrollEnabled = true;
            HorizontalScroll += async (e, args) => await OnHorizontalScroll(e, args);

            _autoScrollDelay = TimeSpan.FromSeconds(4);

            Children.Add(_pageIndicator);
        }

        public int GetCurrentPosition()
        {
            // `_position` is not clamped when it is changed, so the absolute value is returned.
            return Math.Abs(_position);
        }

        /// <summary>
        /// Because the offset is reset to 0, the snap step works out to 0 and the items simply
        /// animate to the given index after the 400 ms delay.
        /// </summary>
        public async Task SetPosition(int position)
        {
            _position = position;
            _lastScrollPosition = 0;

            if (_cts == null)
                _cts = new CancellationTokenSource();

            await ScrollToEdge(_cts?.Token ?? CancellationToken.None, _lastScrollPosition);
        }

        public List<View> ItemsView
        {
            get => _itemsView;
            set
            {
                // Assigning the same list again does nothing, so items added to that list in place
                // do not become children.
                if (!ReferenceEquals(_itemsView, value))
                {
                    foreach (var item in _itemsView)
                        Children.Remove(item);

                    _itemsView = value;

                    foreach (var item in _itemsView)
                        Children.Add(item);

                    // The indicator's dot count follows the new item count.
                    _pageIndicator.ItemsCount = _itemsView.Count;

                    MakeDirty();
                    InvalidateLayout();

                    if (Device.RuntimePlatform == Device.iOS)
                        Invalidate();
                }
            }
        }

        private async Task OnHorizontalScroll(object sender, EventArgs eventArgs)
        {
            if (!(eventArgs is ScrolledEventArgs scrolledEventArgs))
                return;

            var scrollValue = scrolledEventArgs.ScrollX / Resolver.Resolve<IGraphicsHelper>().Density;
            // The first item cannot be dragged past its left edge, and the last cannot be dragged
            // past its right edge.
            if ((_position == 0 && scrollValue >= 0) || (_position == _itemsView.Count - 1 && scrollValue <= 0))
                return;

            _lastScrollPosition += scrollValue;

            // When the accumulated drag comes back over the edge, it is reset and nothing moves.
            if ((_position == 0 && _lastScrollPosition >= 0) || (_position == _itemsView.Count - 1 && _lastScrollPosition <= 0))
            {
                _lastScrollPosition = 0;
                return;
            }

            // Once the drag passes a full width in either direction, the offset is clamped and the
            // items stop moving, but the snap is still scheduled.
            if (_lastScrollPosition < -Width)
            {
                scrollValue = 0;
                _lastScrollPosition = -Width;
            }

            if (_lastScrollPosition > Width)
            {
                scrollValue = 0;
                _lastScrollPosition = Width;
            }

            // Cancels the snap from the previous drag event so that only the latest one fires.
            _cts?.Cancel();

            // The page indicator takes a strip ContentMargin high at the bottom, so items get the
            // remaining height.
            var carouselHeight = _drawPageIndicator ? Math.Round(Height - AppConstants.ContentMargin) : Math.Round(Height);

            if (Device.Idiom == TargetIdiom.Desktop)
            {
                // simultaneous animation
                await Task.WhenAll(_itemsView.Select(view => LayoutHelper.LayoutTo(view,
                    new Rectangle(view.X + scrollValue,
                        0,
                        Math.Round(Width),
                        carouselHeight),
                    250,
                    null,
                    default(CancellationToken))).Cast<Task>().ToList());
            }
            else
            {
                foreach (var view in _itemsView)
                {
                    view.Layout(new Rectangle(view.X + scrollValue,
                        0,
                        Math.Round(Width),
                        carouselHeight));
                }
            }

            if (_cts != null && !_cts.IsCancellationRequested)
                _cts?.Cancel();

            // A fresh source is needed because the previous one was cancelled above.
            _cts = new CancellationTokenSource();
            await ScrollToEdge(_cts.Token, _lastScrollPosition);
        }

        private async Task ScrollToEdge(CancellationToken token, double lastScrollPosition)
        {
            try
            {
                await Task.Delay(TimeSpan.FromMilliseconds(400), token);
                token.ThrowIfCancellationRequested();
                // Converts the drag into at most one item of movement. With Width 400 the divisor
                // is 100, so an offset of -80 gives step 1 and moves to the next item, -40 gives 0
                // and snaps back, and -150 gives 2, which is reduced to a single step by its sign.
                var step = (int) Math.Round(-lastScrollPosition / (Width / 4), MidpointRounding.AwayFromZero);
                _position += Math.Abs(step) > 1 ? Math.Sign(step) : step;

                // Items are placed one width apart, starting left of the origin by `_position`
                // widths, so the selected item ends at x = 0.
                var rectangleXPosition = -_position * (int)Width;
                var tasks = new List<Task>();

                var carouselHeight = _drawPageIndicator ? Math.Round(Height - AppConstants.ContentMargin) : Math.Round(Height);

                foreach (var itemView in _itemsView)
                {
                    token.ThrowIfCancellationRequested();
                    tasks.Add(LayoutHelper.LayoutTo(itemView,
                        new Rectangle(rectangleXPosition,
                            0,
                            Math.Round(Width),
                            carouselHeight),
                        250,
                        Easing.CubicInOut,
                        token));

                    rectangleXPosition += (int) Width;
                }

                // Raised before the animations finish and with null sender and args, so handlers
                // must read GetCurrentPosition.
                PositionSelected?.Invoke(null, null);

                token.ThrowIfCancellationRequested();

                if (tasks.Any())
                    await Task.WhenAny(tasks);

                lock (_syncObj)
                {
                    _lastScrollPosition = 0;
                }

                _pageIndicator.SelectedPosition = _position;
            }
            catch (OperationCanceledException)
            {
                //ignore
            }
        }

        public event EventHandler PositionSelected;

        public Size GoodMeasure(double width, double height, MeasureConstraint measureConstraint = MeasureConstraint.Width)
        {
            return new Size(width, height);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // Sizes below 5 are treated as not laid out yet and return unchanged.
            if (width < 5 || height < 5)
                return new Size(width, height);

            // Below the 200 minimum height the indicator is hidden and flagged so that a later
            // taller layout restores it.
            if (_drawPageIndicator && height < _minimumCarouselItemHeight)
            {
                DrawPageIndicator = false;
                _shouldDrawPageIndicator = true;
            }

            if (height > _minimumCarouselItemHeight && _shouldDrawPageIndicator)
                DrawPageIndicator = true;

            // A running auto-scroll is cancelled before items move and is restarted after, so it
            // doesn't animate against the new layout.
            if (_shouldStartAutoScroll)
                StopAutoScrollInternally();

            var rectangleXPosition = -_position * width;

            var carouselHeight = _drawPageIndicator ? height - AppConstants.ContentMargin : height;

            foreach (var itemView in _itemsView)
            {
                // Items get side margins only while the indicator is shown.
                itemView.Margin = _drawPageIndicator
                    ? new Thickness(AppConstants.ContentMargin, 0, AppConstants.ContentMargin, 0)
                    : new Thickness(0);

                itemView.Layout(new Rectangle(rectangleXPosition,
                    0,
                    width,
                    carouselHeight));

                rectangleXPosition += (int)width;
            }

            if (_drawPageIndicator)
                _pageIndicator.Layout(new Rectangle(0, carouselHeight, width, AppConstants.ContentMargin));

            if (_shouldStartAutoScroll)
                StartAutoScrollInternally();

            return new Size(width, height);
        }

        public void StopAutoScroll()
        {
            _shouldStartAutoScroll = false;
            StopAutoScrollInternally();
        }

        public void StartAutoScroll()
        {
            _shouldStartAutoScroll = true;
            StopAutoScrollInternally();
        }

        private void StopAutoScrollInternally()
        {
            lock (_syncObj)
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                }
            }
            InputTransparent = false;
        }

        private async void StartAutoScrollInternally()
        {
            lock (_syncObj)
            {
                if (_cts == null)
                    _cts = new CancellationTokenSource();
            }
            InputTransparent = true;

            var token = _cts.Token;

            try
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(_autoScrollDelay, token);
                    if (_itemsView.Count > 0)
                        await SetPosition((_position + 1) % _itemsView.Count);
                }
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
        }

        /// <summary>
        /// Adds or removes the indicator as a child so that hidden dots take no part in layout or
        /// drawing.
        /// </summary>
        public bool DrawPageIndicator
        {
            get => _drawPageIndicator;
            set
            {
                if (value != _drawPageIndicator)
                {
                    _drawPageIndicator = value;
                    if (_drawPageIndicator && !Children.Contains(_pageIndicator))
                        Children.Add(_pageIndicator);
                    if (!_drawPageIndicator && Children.Contains(_pageIndicator))
                        Children.Remove(_pageIndicator);
                }
            }
        }

        /// <summary>
        /// Hides the base member with a public method that only forwards to it.
        /// </summary>
        public new void MakeDirty()
        {
            base.MakeDirty();
        }
    }
}
