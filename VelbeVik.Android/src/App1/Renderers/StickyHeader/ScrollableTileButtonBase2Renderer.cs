/*
 * Feeds touch input on a ScrollableTileButtonBase2 into a GestureDetector backed by
 * DroidGestureListener and passes the listener's scroll events to the element, horizontal or
 * vertical depending on its HorizontalScrollEnabled flag. Touches reach the detector through the
 * renderer's own Touch event and, for elements other than a ConnectCarouselView, through Touch
 * handlers attached to child views as they are added; a ConnectCarouselView instead feeds the
 * detector from OnInterceptTouchEvent. OnElementChanged wires and unwires the listener events as
 * the element comes and goes, and Dispose detaches the child-view hooks.
 */
using System;
using Android.Content;
using Android.Views;
using App1.Renderers.StickyHeader;
using MotionEvent = Android.Views.MotionEvent;
using Xamarin.Forms.Platform.Android;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.StickyHeader;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ScrollableTileButtonBase2), typeof(ScrollableTileButtonBase2Renderer))]
namespace App1.Renderers.StickyHeader
{
    public class ScrollableTileButtonBase2Renderer : ViewRenderer
    {
        private readonly DroidGestureListener _listener;
        private readonly GestureDetector _detector;
        private ScrollableTileButtonBase2 _scrollableTileButtonBase2;
        private int _moveCount;
        public ScrollableTileButtonBase2Renderer(Context context) : base(context)
        {
            _listener = new DroidGestureListener();
            // One detector and listener live for the renderer's lifetime; only their event
            // handlers are swapped in OnElementChanged.
            _detector = new GestureDetector(_listener);

            if (!(Element is ConnectCarouselView))
            {
                // Child views get their touch handler attached here and detached on removal, so a
                // removed child no longer feeds the detector.
                ChildViewAdded += OnChildViewAdded;
                ChildViewRemoved += OnChildViewRemoved;
            }
        }

        private void OnChildViewRemoved(object sender, ChildViewRemovedEventArgs childViewRemovedEventArgs)
        {
            childViewRemovedEventArgs.Child.Touch -= ChildOnTouch;
        }

        private void OnChildViewAdded(object o, ChildViewAddedEventArgs childViewAddedEventArgs)
        {
            if (!(Element is ConnectCarouselView))
            {
                childViewAddedEventArgs.Child.Touch += ChildOnTouch;
            }
        }

        public void ChildOnTouch(object sender, TouchEventArgs touchEventArgs)
        {
            // Child touches are fed into the same detector as the parent's, so a drag that starts
            // on a child still produces scroll events.
            _detector.OnTouchEvent(touchEventArgs.Event);
            if (touchEventArgs.Event.Action == MotionEventActions.Move)
            {
                // Counts consecutive Move actions; any other action, such as Down or Up, resets it
                // to zero.
                _moveCount++;
            }
            else
            {
                _moveCount = 0;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // When the element goes away, all three handlers are detached so the old element no
            // longer receives scroll calls.
            if (e.NewElement == null)
            {
                Touch -= HandleTouch;
                _listener.VerticalScrollEvent -= HandleVerticalScroll;
                _listener.HorziontalScrollEvent -= HandleHorizontalScroll;
            }

            if (e.NewElement != null)
            {
                // Stored for the scroll handlers below, which call straight into it.
                _scrollableTileButtonBase2 = e.NewElement as ScrollableTileButtonBase2;

                Touch += HandleTouch;
                _listener.VerticalScrollEvent += HandleVerticalScroll;
                _listener.HorziontalScrollEvent += HandleHorizontalScroll;
            }
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (Element is ConnectCarouselView)
            {
                // For a carousel the detector decides interception: the listener's OnScroll
                // returns true, so once a scroll is recognised the parent takes the gesture from
                // its children.
                return _detector.OnTouchEvent(ev);
            }

            return base.OnInterceptTouchEvent(ev);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Mirrors the constructor's condition so only handlers that were added are
                // removed, before base disposal.
                if (!(Element is ConnectCarouselView))
                {
                    ChildViewAdded -= OnChildViewAdded;
                    ChildViewRemoved -= OnChildViewRemoved;
                }
            }
            base.Dispose(disposing);
        }

        protected virtual void HandleTouch(object sender, TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        protected virtual void HandleVerticalScroll(object sender, EventArgs e)
        {
            // Vertical scrolls are passed on only while horizontal scrolling is off, so the
            // element receives one direction at a time.
            if (!_scrollableTileButtonBase2.HorizontalScrollEnabled)
            {
                _scrollableTileButtonBase2.OnVerticalScroll(e);
            }
        }

        protected virtual void HandleHorizontalScroll(object sender, EventArgs e)
        {
            // The counterpart of the vertical handler: horizontal scrolls reach the element only
            // while HorizontalScrollEnabled is true.
            if (_scrollableTileButtonBase2.HorizontalScrollEnabled)
            {
                _scrollableTileButtonBase2.OnHorizontalScroll(e);
            }
        }
    }
}
