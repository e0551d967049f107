/*
 * Turns scroll gestures over a tile control into halved scroll offsets. DroidGestureListener reads
 * Android scroll callbacks, filters out tiny moves, large vertical jumps and single-sample
 * direction flips, and raises separate horizontal and vertical events. The renderer feeds its own
 * touches and those of each child view into one GestureDetector; for a carousel element it
 * intercepts touches instead. It forwards only the axis matching the element's
 * HorizontalScrollEnabled flag. Listener and touch handlers are attached when an element is set
 * and detached when it is cleared.
 */
using System;
using Android.Content;
using Android.Views;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.StickyHeader;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.StickyHeader.ScrollableTileButtonBase2), typeof(VelbeVik.Android.Renderers.StickyHeader.ScrollableTileButtonBase2Renderer))]
namespace VelbeVik.Android.Renderers.StickyHeader
{
    public class DroidGestureListener : GestureDetector.SimpleOnGestureListener
    {
        /// <summary>
        /// Only moves larger than 1 count on either axis; vertical moves must also be under 45,
        /// while horizontal moves have no upper bound.
        /// </summary>
        private const double _scrollMinimumThreshold = 1.0;
        private const double _scrollMaximumThreshold = 45;

        /// <summary>
        /// The last accepted distance on each axis; it is 0 until the first event, which lets the
        /// first move through regardless of sign.
        /// </summary>
        private float _lastVerticalDistance;
        private float _lastHorizontalDistance;

        /// <summary>
        /// Set after one sample against the current direction, so a single reversed sample is
        /// ignored.
        /// </summary>
        private bool _verticalDirectionChange;
        private bool _horizontalDirectionChange;

        public event EventHandler VerticalScrollEvent;
        public event EventHandler HorizontalScrollEvent;

        /// <summary>
        /// Android distances are the previous position minus the current one, so they are negated
        /// and halved: distanceX 10 gives offset -5. Trace, with last = +10: a sample of -8 sets
        /// the flag and fires nothing; -6 is adopted as last; then -4 matches its sign and fires.
        /// Returning true marks the scroll as handled.
        /// </summary>
        public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            if (System.Math.Abs(distanceX) > _scrollMinimumThreshold)
            {
                // The int casts truncate before the sign test, for example 1.7 becomes 1.
                if (IsSameSign((int)_lastHorizontalDistance, (int)distanceX) || _lastHorizontalDistance == 0.0f)
                {
                    HorizontalScrollEvent?.Invoke(this,
                        new ScrolledEventArgs(-(distanceX / 2), 0));

                    _lastHorizontalDistance = distanceX;
                    _horizontalDirectionChange = false;
                }
                else if (_horizontalDirectionChange)
                {
                    _lastHorizontalDistance = distanceX;
                }
                else
                {
                    _horizontalDirectionChange = true;
                }
            }

            if (System.Math.Abs(distanceY) > _scrollMinimumThreshold &&
                System.Math.Abs(distanceY) < _scrollMaximumThreshold)
            {
                if (IsSameSign((int)_lastVerticalDistance, (int)distanceY) || _lastVerticalDistance == 0.0f)
                {
                    VerticalScrollEvent?.Invoke(this,
                        new ScrolledEventArgs(0, -(distanceY / 2)));

                    _lastVerticalDistance = distanceY;
                    _verticalDirectionChange = false;
                }
                else if (_verticalDirectionChange)
                {
                    _lastVerticalDistance = distanceY;
                }
                else
                {
                    _verticalDirectionChange = true;
                }
            }


            return true;
        }

        /// <summary>
        /// The XOR of two ints is negative exactly when their sign bits differ, and zero counts as
        /// positive, so (0, -3) is treated as opposite signs.
        /// </summary>
        private static bool IsSameSign(int value1, int value2)
        {
            return ((value1 ^ value2) >= 0);
        }
    }

    public class ScrollableTileButtonBase2Renderer : VisualElementRenderer<TileButtonBase2>
    {
        private readonly DroidGestureListener _listener;
        private readonly GestureDetector _detector;

        private ScrollableTileButtonBase2 _scrollableTileButtonBase2;

        public ScrollableTileButtonBase2Renderer(Context context) : base(context)
        {
            _listener = new DroidGestureListener();
            // One detector and listener serve every touch source; OnElementChanged subscribes to
            // this listener's events.
            _detector = new GestureDetector(Xamarin.Essentials.Platform.AppContext, _listener);

            // Element is usually not set yet during construction, so this check can pass, and
            // child-touch hooks then get registered anyway; ChildOnTouch skips the detector for
            // the carousel.
            if (Element is ConnectCarouselView) return;

            ChildViewAdded += OnChildViewAdded;
            ChildViewRemoved += OnChildViewRemoved;
        }

        private void OnChildViewRemoved(object sender, ChildViewRemovedEventArgs childViewRemovedEventArgs)
        {
            childViewRemovedEventArgs.Child.Touch -= ChildOnTouch;
        }

        /// <summary>
        /// Each child view added to the renderer sends its touches through ChildOnTouch, and the
        /// removal handler above detaches it.
        /// </summary>
        private void OnChildViewAdded(object o, ChildViewAddedEventArgs childViewAddedEventArgs)
        {
            childViewAddedEventArgs.Child.Touch += ChildOnTouch;
        }

        /// <summary>
        /// Feeds a child's touch to the gesture detector first (the carousel's detector is fed
        /// through interception instead), then passes it on to the child so the child still
        /// handles its own taps.
        /// </summary>
        public void ChildOnTouch(object sender, TouchEventArgs touchEventArgs)
        {
            if (!(Element is ConnectCarouselView))
            {
                _detector.OnTouchEvent(touchEventArgs.Event);
            }
            (sender as View)?.OnTouchEvent(touchEventArgs.Event);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TileButtonBase2> e)
        {
            base.OnElementChanged(e);

            // On detach, the renderer's touch handler and the listener events are removed; a new
            // element adds them again below.
            if (e.NewElement == null)
            {
                Touch -= HandleTouch;

                _listener.VerticalScrollEvent -= HandleVerticalScroll;
                _listener.HorizontalScrollEvent -= HandleHorizontalScroll;
            }

            if (e.NewElement != null)
            {
                _scrollableTileButtonBase2 = e.NewElement as ScrollableTileButtonBase2;

                Touch += HandleTouch;

                _listener.VerticalScrollEvent += HandleVerticalScroll;
                _listener.HorizontalScrollEvent += HandleHorizontalScroll;
            }
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (Element is ConnectCarouselView)
            {
                // The detector sees every touch on its way to children. It returns true for
                // scrolls because OnScroll does, which makes this view take over the gesture,
                // while taps still reach the children.
                return _detector.OnTouchEvent(ev);
            }

            return base.OnInterceptTouchEvent(ev);
        }

        protected override void Dispose(bool disposing)
        {
            // Uses the same condition as the constructor's child-view subscription.
            if (disposing && !(Element is ConnectCarouselView))
            {
                ChildViewAdded -= OnChildViewAdded;
                ChildViewRemoved -= OnChildViewRemoved;
            }

            base.Dispose(disposing);
        }

        protected virtual void HandleTouch(object sender, TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        protected virtual void HandleVerticalScroll(object sender, System.EventArgs e)
        {
            // Vertical scrolls are passed on only while horizontal scrolling is off, and
            // horizontal scrolls only while it is on, so the element receives one axis at a time.
            if (!_scrollableTileButtonBase2.HorizontalScrollEnabled)
            {
                _scrollableTileButtonBase2.OnVerticalScroll(e);
            }
        }

        protected virtual void HandleHorizontalScroll(object sender, System.EventArgs e)
        {
            if (_scrollableTileButtonBase2.HorizontalScrollEnabled)
            {
                _scrollableTileButtonBase2.OnHorizontalScroll(e);
            }
        }
    }
}
