/*
 * Renders a PdfPageTile on Android and lets pages be reordered by dragging. A GestureDetector fed
 * from Touch events turns a long press into a platform drag carrying the page's Guid as plain
 * text, and turns a single tap into the tile's tap handler. While the drag moves, HandleDrag
 * converts the pointer position to viewport coordinates and starts or stops auto-scroll on the
 * enclosing PositionScrollView near its top or bottom edge. On drop it passes the Guid and the
 * tile's position to MainView.UpdatePos. The scroll views found are kept in static fields, so
 * every tile renderer shares them.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using VelbeVik.Controls;
using VelbeVik.Controls.PdfEditor;
using ScrollView = Android.Widget.ScrollView;
using View = Xamarin.Forms.View;
using Platform = Xamarin.Essentials.Platform;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.PdfEditor.PdfPageTile), typeof(VelbeVik.Android.Renderers.PdfPageTileRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class PdfPageTileRenderer : ViewRenderer, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// Distance, in Forms units, from the top or bottom viewport edge inside which a drag
        /// triggers auto-scroll.
        /// </summary>
        private const int _autoScrollMargin = 100;

        /// <summary>
        /// Static, so each lookup by any tile overwrites the value used by all tiles.
        /// </summary>
        private static ScrollView _nativeScrollView;
        private static PositionScrollView _positionScroll;
        private GestureDetector _detector;
        /// <summary>
        /// Reset to false on each new element. Set true only when no native ScrollView ancestor is
        /// found. While false, every drag event repeats both ancestor lookups.
        /// </summary>
        private bool _areScrollsInitialized;
        private float _density;

        public PdfPageTileRenderer(Context context) : base(context)
        {
        }

        public PdfPageTileRenderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            // A new detector is built on every element change, before the base call.
            _detector = new GestureDetector(Platform.AppContext, this);

            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                // Falls back to 1.0 when Resources or its metrics are null, so pixel-to-unit
                // divisions still work.
                _density = Resources?.DisplayMetrics?.Density ?? 1.0f;
                Drag += HandleDrag;
                Touch += OnTouch;
                _areScrollsInitialized = false;
            }
            else
            {
                Drag -= HandleDrag;
                Touch -= OnTouch;
            }
        }

        private void OnTouch(object sender, TouchEventArgs touchEventArgs)
        {
            _detector?.OnTouchEvent(touchEventArgs.Event);
        }

        private ScrollView GetNativeScrollView()
        {
            // Walks the native Android parents. The loop stops while the parent still has a
            // parent, so the topmost parent is never tested.
            for (var parent = Parent; parent?.Parent != null; parent = parent.Parent)
            {
                if (parent is ScrollView nativeScrollView)
                {
                    return nativeScrollView;
                }
            }

            _areScrollsInitialized = true;
            return null;
        }

        private PositionScrollView GetPositionScrollView()
        {
            // Walks the Forms hierarchy, testing each element's parent, so the search starts one
            // level above the tile.
            for (VisualElement parent = Element; parent?.Parent != null; parent = parent.Parent as VisualElement)
            {
                if (parent.Parent is PositionScrollView positionScrollView)
                {
                    return positionScrollView;
                }
            }

            return null;
        }

        private void HandleDrag(object sender, DragEventArgs e)
        {
            var dragEvent = e.Event;

            if (_positionScroll == null || !_areScrollsInitialized)
            {
                _positionScroll = GetPositionScrollView();
            }

            if (_nativeScrollView == null || !_areScrollsInitialized)
            {
                _nativeScrollView = GetNativeScrollView();
            }

            if (!(Element is PdfPageTile pageTile))
            {
                return;
            }

            // Location is also sent for drags that did not start on this tile, since any tile
            // under the pointer receives them.
            switch (dragEvent?.Action)
            {
                case DragAction.Location:
                    // ScrollY is in pixels. Dividing by density gives Forms units. For example,
                    // density 2, ScrollY 400, GetY 60 and tile Y 250 give 30 + 250 - 200 = 80,
                    // which is inside the 100 margin, so auto-scroll starts with true.
                    var positionRelativeToScrollPosition = _nativeScrollView.ScrollY / _density;
                    var yPosition = (int)((dragEvent.GetY() / _density) + pageTile.Y - positionRelativeToScrollPosition);
                    DetectIfAutoScroll(yPosition);
                    break;
                case DragAction.Drop:
                    e.Handled = true;

                    // The text comes from the ClipData built in OnLongPress. A missing item or
                    // unparsable text skips the move, but auto-scroll is still stopped.
                    if (Guid.TryParse(dragEvent.ClipData?.GetItemAt(0)?.Text, out var guid))
                    {
                        // X is the drop point plus the tile's X, converted to Forms units. Y is
                        // the target tile's own Y, not the pointer's.
                        pageTile.MainView.UpdatePos(
                            guid,
                            (int)((dragEvent.GetX() / _density) + pageTile.X),
                            (int)pageTile.Y);
                    }

                    _positionScroll.StopAutoScroll();
                    break;
                case DragAction.Ended:
                    _positionScroll.StopAutoScroll();
                    break;
            }
        }

        /// <summary>
        /// With a Height of 800, y below 100 starts scrolling with true, y above 700 starts it with
        /// false, and anything between stops it.
        /// </summary>
        private static void DetectIfAutoScroll(int y)
        {
            if (y < _autoScrollMargin)
            {
                _positionScroll.StartAutoScroll(true);
            }
            else if (y > _positionScroll.Height - _autoScrollMargin)
            {
                _positionScroll.StartAutoScroll(false);
            }
            else
            {
                _positionScroll.StopAutoScroll();
            }
        }

        /// <summary>
        /// Removes the handlers so the native view stops calling into a disposed renderer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Drag -= HandleDrag;
            Touch -= OnTouch;

            base.Dispose(disposing);
        }

        #region GestureDetector.IOnGestureListener implementation

        public virtual bool OnDown(MotionEvent e)
        {
            return false;
        }

        public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        /// <summary>
        /// Called by the detector fed in OnTouch. It starts the drag that HandleDrag later
        /// receives.
        /// </summary>
        public virtual void OnLongPress(MotionEvent e)
        {
            if (!(Element is PdfPageTile tile))
            {
                return;
            }

            // Tiles that are not yet initialized cannot be dragged.
            if (!tile.Initialized)
            {
                return;
            }

            // The label "guid" is not read back. Only the text, the page Guid, is parsed on drop.
            var data = ClipData.NewPlainText("guid", tile.PageGuid.ToString());
            var builder = new DragShadowBuilder(this);
            // No local state and no flags are passed, so the Guid text is the only payload.
            StartDragAndDrop(data, builder, null, 0);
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
            if (Element is PdfPageTile tile)
            {
                // Returning true reports the tap as consumed. Non-tile elements return false.
                tile.TapGestureOnTapped(this, EventArgs.Empty);
                return true;
            }

            return false;
        }

        #endregion
    }
}
