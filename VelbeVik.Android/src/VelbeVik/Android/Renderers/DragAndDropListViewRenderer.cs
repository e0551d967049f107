/*
 * Lets the user reorder a Xamarin.Forms drag-and-drop list on Android by long-pressing a row and
 * dragging it. Every intercepted touch goes to a GestureDetector, and its long-press callback
 * snapshots the pressed row into a bitmap and starts a drag. While the drag lasts, the renderer
 * intercepts touches and its Touch handler swaps items in the ItemsSource list as the finger
 * crosses rows. It also auto-scrolls at the edges and redraws the outlined snapshot over the row
 * under the finger. On release or cancel it clears the drag state and, if the row moved, passes
 * the overall from/to item indices to the list's ReorderItemsCommand.
 */
using System.Collections;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;
using VelbeVik.Controls;
using AView = Android.Views.View;
using VelbeVik.Base.GenericCell;
using VelbeVik.Android.Renderers;
using Application = Xamarin.Forms.Application;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.DragAndDropListView), typeof(VelbeVik.Android.Renderers.DragAndDropListViewRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class DragAndDropListViewRenderer : ListViewRenderer, GestureDetector.IOnGestureListener
    {
        public DragAndDropListViewRenderer(Context context) : base(context)
        {
        }

        public DragAndDropListViewRenderer(System.IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Null when the new element is not a DragAndDropListView.
        /// </summary>
        private DragAndDropListView _listView;

        /// <summary>
        /// ListView position of the row now under the dragged snapshot; positions count the header,
        /// so item index is this minus one.
        /// </summary>
        private int _draggedCellPosition;

        /// <summary>
        /// ListView position where the drag began, compared on release to decide whether anything
        /// moved.
        /// </summary>
        private int _originalCelPosition;

        private DragAndDropViewCell _draggedCell;

        /// <summary>
        /// Snapshot of the dragged row; non-null exactly while a drag is in progress, and OnTouch
        /// ignores touches otherwise.
        /// </summary>
        private BitmapDrawable _draggableView;

        private GestureDetector _detector;

        private const int _strokeWidth = 6;

        /// <summary>
        /// Returned from OnInterceptTouchEvent, so child rows keep receiving touches until a long
        /// press starts a drag.
        /// </summary>
        private bool _dragDropEnabled = false;

        /// <summary>
        /// Recreates the gesture detector on each element change and moves the Touch subscription
        /// from the old element to the new one.
        /// </summary>
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            _detector = new GestureDetector(Xamarin.Essentials.Platform.AppContext, this);

            if (e.OldElement != null)
            {
                this.Touch -= OnTouch;
                _listView = null;
            }

            if (e.NewElement != null)
            {
                this.Touch += OnTouch;
                _listView = e.NewElement as DragAndDropListView;
            }
        }

        /// <summary>
        /// Every touch reaches the detector so it can report a long press; once a drag starts,
        /// returning true routes the gesture to this view's own Touch handler.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            _detector.OnTouchEvent(ev);
            return _dragDropEnabled;
        }

        /// <summary>
        /// Clamps a scroll target into 0..count-1, e.g. with 10 items 12 becomes 9 and -1 becomes
        /// 0; with no items it yields -1.
        /// </summary>
        private int NormalizeScrollItemIndex(int index)
        {
            if (index < 0)
            {
                return 0;
            }

            int itemsCount = GetItemsCount();
            if (index >= itemsCount)
            {
                return itemsCount - 1;
            }

            return index;
        }

        /// <summary>
        /// Counts data rows only, leaving out header and footer views.
        /// </summary>
        private int GetItemsCount()
        {
            return Control.Count - Control.HeaderViewsCount - Control.FooterViewsCount;
        }

        private void OnTouch(object sender, TouchEventArgs touchEventArgs)
        {
            if (_draggableView == null)
            {
                return;
            }

            MotionEvent motionEvent = touchEventArgs.Event;

            // Reaching the last or first visible row scrolls the list; at the top it aims two
            // positions up, e.g. first visible position 5 scrolls to item index 3.
            if (motionEvent.Action == MotionEventActions.Move)
            {
                int position = GetPositionOfTouch(motionEvent);
                if (position == Control.LastVisiblePosition)
                {
                    _listView.ScrollToItemAtIndex(NormalizeScrollItemIndex(position));
                }
                else if (position == Control.FirstVisiblePosition)
                {
                    _listView.ScrollToItemAtIndex(NormalizeScrollItemIndex(position - 2));
                }

                // PointToPosition gives a negative value when the finger is between rows, and an
                // unchanged position needs no swap.
                if (position == _draggedCellPosition || position > GetItemsCount() || position < 0)
                {
                    return;
                }
                int normalizedCurrent = GetNormalizedItemPosition(_draggedCellPosition);
                int normalizedNew = GetNormalizedItemPosition(position);
                // Swapping with the row under the finger on each step moves the dragged item one
                // row at a time through the list.
                ReorderItems(normalizedCurrent, normalizedNew);
                _draggedCellPosition = position;

                // The snapshot is moved onto the on-screen row now holding the dragged item, and
                // Invalidate triggers DispatchDraw to repaint it.
                AView view = Control.GetChildAt(_draggedCellPosition - Control.FirstVisiblePosition);
                _draggableView.SetBounds(view.Left, view.Top, view.Right, view.Bottom);
                Invalidate();
            }
            else if ((motionEvent.Action & MotionEventActions.Up) == MotionEventActions.Up || (motionEvent.Action & MotionEventActions.Cancel) == MotionEventActions.Cancel)
            {
                // The drag ends on an up or cancel action: the cell is told it was dropped and the
                // snapshot is released before any command runs.
                _draggedCell.Drop();
                _draggableView.Dispose();
                _draggableView = null;
                Invalidate();

                if (_draggedCellPosition == _originalCelPosition || _draggedCellPosition > GetItemsCount() || _draggedCellPosition < 0)
                {
                    _draggedCell = null;
                    _dragDropEnabled = false;
                    return;
                }

                var normalizedCurrent = GetNormalizedItemPosition(_draggedCellPosition);
                var normalizedOriginal = GetNormalizedItemPosition(_originalCelPosition);
                // The command gets overall item indices rather than each swap, e.g. a drag from
                // position 2 to 4 passes (1, 3); ItemsSource has already been reordered by then.
                _listView.ReorderItemsCommand?.Execute(new SubViews.Portfolios.ReorderItemsCommandParameter(normalizedOriginal, normalizedCurrent));
                _draggedCell = null;
                _dragDropEnabled = false;
            }
        }

        /// <summary>
        /// Swaps two entries in place; sources that are not an IList are left untouched.
        /// </summary>
        private void ReorderItems(int currentPosition, int newPosition)
        {
            if (_listView.ItemsSource is IList list)
            {
                var item = list[currentPosition];
                list[currentPosition] = list[newPosition];
                list[newPosition] = item;
            }
        }

        /// <summary>
        /// Turns a ListView position into an item index by removing the header row, clamping at 0,
        /// so position 3 gives 2 and position 0 gives 0.
        /// </summary>
        private int GetNormalizedItemPosition(int positionInList)
        {
            int position = positionInList - 1;
            if (position < 0)
            {
                position = 0;
            }

            return position;
        }

        private int GetPositionOfTouch(MotionEvent motionEvent)
        {
            float x = motionEvent.GetX();
            float y = motionEvent.GetY();
            return Control.PointToPosition((int)x, (int)y);
        }

        /// <summary>
        /// Children are drawn first so the outline and snapshot paint on top of the list.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            base.DispatchDraw(canvas);

            if (_draggableView != null)
            {
                var bounds = _draggableView.Bounds;
                var paint = new Paint(PaintFlags.AntiAlias) { AntiAlias = true, StrokeWidth = _strokeWidth, Color = Color.Black };
                paint.SetStyle(Paint.Style.Stroke);
                paint.SetShadowLayer(12f, 0.0f, 0.0f, Color.Black);
                // A software layer is used so the paint's shadow layer is rendered for the outline
                // lines.
                SetLayerType(LayerType.Software, paint);
                // The four lines are inset by the stroke width so the outline stays inside the
                // snapshot's bounds.
                canvas.DrawLine(bounds.Left, bounds.Bottom - _strokeWidth, bounds.Right, bounds.Bottom - _strokeWidth, paint);
                canvas.DrawLine(bounds.Left, bounds.Top + _strokeWidth, bounds.Right, bounds.Top + _strokeWidth, paint);
                canvas.DrawLine(bounds.Left + _strokeWidth, bounds.Top, bounds.Left + _strokeWidth, bounds.Bottom, paint);
                canvas.DrawLine(bounds.Right - _strokeWidth, bounds.Top, bounds.Right - _strokeWidth, bounds.Bottom, paint);

                _draggableView.Draw(canvas);
            }
        }

        /// <summary>
        /// Renders the row into an ARGB bitmap of its own size and places it at the row's position
        /// in list coordinates; the caller rejects rows with zero width or height.
        /// </summary>
        private BitmapDrawable CreateDraggableView(AView sourceView)
        {
            Bitmap bitmap = Bitmap.CreateBitmap(sourceView.Width, sourceView.Height, Bitmap.Config.Argb8888);
            var bitmapCanvas = new Canvas(bitmap);
            sourceView.Draw(bitmapCanvas);
            var bitmapDrawable = new BitmapDrawable(Resources, bitmap);
            bitmapDrawable.SetBounds(sourceView.Left, sourceView.Top, sourceView.Right, sourceView.Bottom);
            return bitmapDrawable;
        }

        /// <summary>
        /// Returning false leaves these gestures unconsumed; only the long press is acted on.
        /// </summary>
        public virtual bool OnDown(MotionEvent e)
        {
            return false;
        }

        public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        /// <summary>
        /// Starts a drag only when the list allows it, no drag is running, the press is on a data
        /// row, and that row's cell allows dragging.
        /// </summary>
        public virtual void OnLongPress(MotionEvent e)
        {
            if (!_listView.DragDropEnabled)
            {
                return;
            }

            if (_draggedCell != null)
            {
                return;
            }

            var position = GetPositionOfTouch(e);
            // With one header row, valid data positions run from 1 to the item count.
            if (position <= 0 || position > GetItemsCount()) // header or footer
            {
                return;
            }

            var cell = _listView.TemplatedItems[position - 1] as DragAndDropViewCell; // header + no dragging draggedCell
            if (cell?.CanDrag != true)
            {
                return;
            }
            // Child indexes count only visible rows, hence the subtraction of the first visible
            // position.
            AView child = Control.GetChildAt(position - Control.FirstVisiblePosition);
            if (child == null || child.Width <= 0 || child.Height <= 0)
            {
                return;
            }

            cell.Highlight();
            _originalCelPosition = position;
            _draggedCellPosition = position;
            _draggedCell = cell;

            _draggableView = CreateDraggableView(child);
            this._dragDropEnabled = true;
            Invalidate();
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
    }
}
