/*
 * Renders a TileButtonBase2 element on Android. It paints the element through an NGraphics canvas
 * and forwards touches to it. OnElementChanged creates a gesture detector, moves the invalidate,
 * touch and generic-motion handlers from the old element to the new one, and copies the clip flag.
 * When the element raises OnInvalidate, the native view is invalidated and Android later calls
 * Draw. Draw clips if asked, fills any non-transparent background, then lets the element paint
 * itself. Touch-down positions are converted from raw screen pixels to density-independent units
 * measured from below the status bar, then passed to TriggerTouch.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using VelbeVik.Controls.ControlsBase;
using Point = Xamarin.Forms.Point;
using Xamarin.Forms;
using Plugin.CurrentActivity;
using Android.Runtime;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using App1;
using Android.Graphics;
using NGraphics.Android;
using NGraphics;
using NGraphics.Interfaces;

namespace NControl.Droid
{
    /// <summary>
    /// Preserve with AllMembers keeps the linker from removing members that are reached only from
    /// Java or by reflection, such as the JNI constructor.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TileButtonBase2Renderer : VisualElementRenderer<TileButtonBase2>, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// Set from IsClippedToBounds when a new element is attached, and read in Draw.
        /// </summary>
        private bool _isClippedToBounds;
        /// <summary>
        /// Recreated on every element change and cleared on dispose; its listener is this renderer.
        /// </summary>
        private GestureDetector _detector;

        /// <summary>
        /// Captured when the renderer is constructed; GetScreenSize reads the display metrics from
        /// it.
        /// </summary>
        private readonly Android.App.Activity _context = CrossCurrentActivity.Current.Activity;

        public TileButtonBase2Renderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime uses when it wraps an existing Java peer.
        /// </summary>
        public TileButtonBase2Renderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Feeds every touch to the gesture detector first, then leaves the event unhandled so
        /// other listeners still receive it.
        /// </summary>
        private void OnTouch(object sender, TouchEventArgs e)
        {
            _detector?.OnTouchEvent(e.Event);
            e.Handled = false;
            // A null Element gives null, which is not equal to false, so it falls through; only an
            // explicit false stops position reporting.
            if (Element?.TrackPointerPress == false)
            {
                return;
            }

            var motionEvent = e.Event;
            if (motionEvent.Action == MotionEventActions.Down)
            {
                var element = this.Element;
                if (element != null)
                {
                    var displayFrame = new Android.Graphics.Rect();

                    (base.Context as MainActivity)?.Window.DecorView.GetWindowVisibleDisplayFrame(displayFrame);
                    // The visible frame's top is taken as the status bar height in pixels; if the
                    // context is not a MainActivity, the frame stays all zero and no offset is
                    // subtracted.
                    var statusBarHeight = displayFrame.Top;
                    // Example: with Density 2.5, RawX 500 gives 200, and RawY 575 with a 75-pixel
                    // status bar gives (575 - 75) / 2.5 = 200.
                    var xY = motionEvent.RawX / MainActivity.Density;
                    var num = (motionEvent.RawY - (float) statusBarHeight) / MainActivity.Density;

                    var touchPoint = new Point(xY, num);
                    // The second point is always passed as (0,0).
                    element.TriggerTouch(touchPoint, new Point(0,0));
                    return;
                }
            }
            else if (motionEvent.Action == MotionEventActions.Cancel || motionEvent.Action == MotionEventActions.Up ||
                     motionEvent.Action == MotionEventActions.PointerUp)
            {
                // Cancel is treated like a release so an interrupted press does not stay active on
                // the element.
                Element?.TriggerRelease();
            }

        }

        /// <summary>
        /// Handlers are removed from the old element before being added to the new one, so a
        /// renderer reused for another element does not receive events twice.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TileButtonBase2> e)
        {
            _detector = new GestureDetector(Context, this);
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                e.OldElement.OnInvalidate -= HandleInvalidate;
                Touch -= OnTouch;
                GenericMotion -= HandleGenericMotion;
            }
            if (e.NewElement != null)
            {
                e.NewElement.OnInvalidate += HandleInvalidate;
                _isClippedToBounds = e.NewElement.IsClippedToBounds;
                Touch += OnTouch;
                GenericMotion += this.HandleGenericMotion;
            }
            // A transparent native background leaves background painting to Draw, which fills
            // Element.BackgroundColor itself.
            SetBackgroundColor(Android.Graphics.Color.Transparent);
            // Forces a redraw so the newly attached element is painted.
            Invalidate();
        }

        /// <summary>
        /// Routes generic motion events, such as mouse or hover input, to the same detector as
        /// touches.
        /// </summary>
        void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            _detector?.OnTouchEvent(e.Event);
        }

        /// <summary>
        /// Changes to background colour or visibility ask the element to invalidate itself rather
        /// than redrawing the native view directly.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                Element.Invalidate();
                return;
            }
            if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
            {
                Element.Invalidate();
            }

        }

        /// <summary>
        /// The detector is dropped and OnInvalidate unhooked only when disposing while an element
        /// is still attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                _detector = null;
                Element.OnInvalidate -= HandleInvalidate;
            }
            base.Dispose(disposing);
        }

        public override void Draw(Android.Graphics.Canvas canvas)
        {
            // With no element attached, only the base drawing runs.
            if (Element == null)
            {
                base.Draw(canvas);
                return;
            }

            if (_isClippedToBounds)
            {
                // Clipping to the view's own width and height discards anything the element paints
                // outside its bounds.
                canvas.ClipRect(new Android.Graphics.Rect(0, 0, Width, Height));
            }

            var graphicsCanvas = new CanvasCanvas(canvas);
            var bounds = new NGraphics.Rect(0, 0, Width, Height);
            // A fully transparent background (alpha 0) is skipped; any other alpha is filled
            // before the element draws, so the element paints on top of it.
            if (Element.BackgroundColor.A != 0)
            {
                graphicsCanvas.FillRectangle(bounds, new NGraphics.Color(Element.BackgroundColor.R, Element.BackgroundColor.G, Element.BackgroundColor.B, Element.BackgroundColor.A));
            }

            Element.Draw(graphicsCanvas, bounds);
            // base.Draw runs last, so native drawing is placed over the element's painting.
            base.Draw(canvas);
        }

        /// <summary>
        /// Bridges the element's OnInvalidate event to Android view invalidation, which schedules
        /// Draw.
        /// </summary>
        private void HandleInvalidate(object sender, EventArgs args)
        {
            Invalidate();
        }

        /// <summary>
        /// Gives the display size in physical pixels, not scaled by density.
        /// </summary>
        protected Xamarin.Forms.Size GetScreenSize()
        {
            var metrics = _context.Resources.DisplayMetrics;
            return new Xamarin.Forms.Size(metrics.WidthPixels, metrics.HeightPixels);
        }

        #region IOnGestureListener implementation
        /// <summary>
        /// Every gesture callback returns false or does nothing, so the detector never consumes an
        /// event; they are virtual so subclasses can override them.
        /// </summary>
        public virtual bool OnDown(MotionEvent e)
        {
            return false;
        }

        public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public virtual void OnLongPress(MotionEvent e)
        {
            
        }

        public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public virtual void OnShowPress(MotionEvent e)
        {
         
        }

        public virtual bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }
        #endregion
    }
}
