// Stand-in for Android.Views and Android.Views.InputMethods of Mono.Android: View, ViewGroup and their events, touch and
// drag events, gestures, action modes, window and display; only the members that 004 calls. Views hold their state;
// nothing is drawn on a screen.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Stubs.Android;

namespace Android.Views
{
	public enum LayerType
	{
		None = 0,
		Software = 1,
		Hardware = 2
	}

	[Flags]
	public enum SoftInput
	{
		AdjustResize = 16
	}

	[Flags]
	public enum GravityFlags
	{
		Left = 3,
		Right = 5
	}

	public enum DescendantFocusability
	{
		BeforeDescendants = 0,
		AfterDescendants = 1,
		BlockDescendants = 2
	}

	public enum OverScrollMode
	{
		Always = 0,
		IfContentScrolls = 1,
		Never = 2
	}

	[Flags]
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Pointer1Up = 6
	}

	public enum DragAction
	{
		Started = 1,
		Location = 2,
		Drop = 3,
		Ended = 4,
		Entered = 5,
		Exited = 6
	}

	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2
	}

	public interface IViewParent
	{
		IViewParent Parent { get; }
	}

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action, float x, float y)
		{
			Action = action;
			X = x;
			Y = y;
		}

		public MotionEventActions Action { get; }
		private float X { get; }
		private float Y { get; }

		public float GetX() => X;

		public float GetY() => Y;
	}

	public class DragEvent : Java.Lang.Object
	{
		public DragEvent(DragAction action, float x, float y, ClipData clipData)
		{
			Action = action;
			X = x;
			Y = y;
			ClipData = clipData;
		}

		public DragAction Action { get; }
		public ClipData ClipData { get; }
		private float X { get; }
		private float Y { get; }

		public float GetX() => X;

		public float GetY() => Y;
	}

	public class View : Java.Lang.Object
	{
		public View()
		{
		}

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; protected set; }

		public IViewParent Parent { get; internal set; }

		public Resources Resources => Resources.System;

		/// <summary>
		/// Always null, even for an attached view, unlike Android, which gives the window's token
		/// once the view is attached.
		/// </summary>
		public IBinder WindowToken => null;

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public int ScrollX { get; private set; }
		public int ScrollY { get; private set; }
		public bool Enabled { get; set; } = true;
		public bool LongClickable { get; set; }
		public bool VerticalScrollBarEnabled { get; set; } = true;
		public bool HorizontalScrollBarEnabled { get; set; } = true;
		public OverScrollMode OverScrollMode { get; set; }
		public LayerType LayerType { get; private set; }
		public Color BackgroundColor { get; private set; }

		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<DragEventArgs> Drag;
		public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

		public void SetBackgroundColor(Color color) => BackgroundColor = color;

		public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;

		/// <summary>
		/// Schedules no redraw here; Android would draw the view again later.
		/// </summary>
		public void Invalidate()
		{
		}

		/// <summary>
		/// OnScrollChanged runs on every call, even when x and y equal the old offsets, unlike
		/// Android, which calls it only when the scroll position changes.
		/// </summary>
		public void ScrollTo(int x, int y)
		{
			int oldX = ScrollX, oldY = ScrollY;
			ScrollX = x;
			ScrollY = y;
			OnScrollChanged(x, y, oldX, oldY);
		}

		public virtual void Draw(Canvas canvas)
		{
		}

		public virtual bool OnTouchEvent(MotionEvent e) => false;

		/// <summary>Starts a drag: the view gets the Started drag event.</summary>
		public bool StartDragAndDrop(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object localState, int flags)
		{
			var args = new DragEventArgs(true, new DragEvent(DragAction.Started, 0, 0, data));
			Drag?.Invoke(this, args);
			return true;
		}

		protected virtual void OnDetachedFromWindow()
		{
			ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs());
		}

		protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class DragEventArgs : EventArgs
		{
			public DragEventArgs(bool handled, DragEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public DragEvent Event { get; }
		}

		public class ViewDetachedFromWindowEventArgs : EventArgs
		{
		}

		public class DragShadowBuilder : Java.Lang.Object
		{
			public DragShadowBuilder(View view)
			{
				View = view;
			}

			public View View { get; }
		}
	}

	public class ViewGroup : View, IViewParent
	{
		private readonly List<View> _children = new List<View>();

		public ViewGroup()
		{
		}

		public ViewGroup(Context context) : base(context)
		{
		}

		public DescendantFocusability DescendantFocusability { get; set; }

		public int ChildCount => _children.Count;

		public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
		public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;

		/// <summary>
		/// A child that already has a parent is added anyway and re-parented, unlike Android, which
		/// throws IllegalStateException; no layout follows.
		/// </summary>
		public void AddView(View child)
		{
			_children.Add(child);
			child.Parent = this;
			ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(child));
		}

		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

		protected virtual void DispatchDraw(Canvas canvas)
		{
			foreach (View child in _children)
			{
				child.Draw(canvas);
			}
		}

		public override void Draw(Canvas canvas) => DispatchDraw(canvas);

		protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
		{
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class ChildViewAddedEventArgs : EventArgs
		{
			public ChildViewAddedEventArgs(View child)
			{
				Child = child;
			}

			public View Child { get; }
		}

		public class ChildViewRemovedEventArgs : EventArgs
		{
			public ChildViewRemovedEventArgs(View child)
			{
				Child = child;
			}

			public View Child { get; }
		}
	}

	/// <summary>Turns touches into gestures: a down, then an up within the tap slop is a single tap; moves are scrolls.</summary>
	public class GestureDetector : Java.Lang.Object
	{
		private readonly IOnGestureListener _listener;
		private MotionEvent _down;
		private MotionEvent _last;

		public GestureDetector(Context context, IOnGestureListener listener)
		{
			_listener = listener;
		}

		/// <summary>
		/// Android measures the tap slop in density-scaled pixels from ViewConfiguration and
		/// reports scrolls only after a move leaves that slop, but here the slop is a fixed 8
		/// pixels in both axes and every Move after a Down calls OnScroll. Flings, long presses and
		/// show presses are never reported, and Cancel is ignored. For example, a Down at 100,100
		/// and an Up at 105,96 is a tap, while an Up at 100,108 is not.
		/// </summary>
		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					_down = _last = e;
					return _listener.OnDown(e);
				case MotionEventActions.Move when _down != null:
					bool scrolled = _listener.OnScroll(_down, e, _last.GetX() - e.GetX(), _last.GetY() - e.GetY());
					_last = e;
					return scrolled;
				case MotionEventActions.Up when _down != null:
					bool tapped = Math.Abs(e.GetX() - _down.GetX()) < 8 && Math.Abs(e.GetY() - _down.GetY()) < 8 && _listener.OnSingleTapUp(e);
					_down = null;
					return tapped;
				default:
					return false;
			}
		}

		public interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) => false;
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
			public virtual void OnLongPress(MotionEvent e)
			{
			}
			public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
			public virtual void OnShowPress(MotionEvent e)
			{
			}
			public virtual bool OnSingleTapUp(MotionEvent e) => false;
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string Title { get; }
		IMenuItem SetShowAsAction(ShowAsAction actionEnum);
	}

	public interface IMenu
	{
		IMenuItem Add(int groupId, int itemId, int order, string title);
		void Clear();
	}

	public class ActionMode : Java.Lang.Object
	{
		private readonly ICallback _callback;

		internal ActionMode(ICallback callback)
		{
			_callback = callback;
		}

		internal Menu Menu { get; } = new Menu();

		public void Invalidate() => _callback.OnPrepareActionMode(this, Menu);

		public void Finish() => _callback.OnDestroyActionMode(this);

		public interface ICallback
		{
			bool OnActionItemClicked(ActionMode mode, IMenuItem item);
			bool OnCreateActionMode(ActionMode mode, IMenu menu);
			void OnDestroyActionMode(ActionMode mode);
			bool OnPrepareActionMode(ActionMode mode, IMenu menu);
		}
	}

	internal sealed class Menu : Java.Lang.Object, IMenu
	{
		public List<IMenuItem> Items { get; } = new List<IMenuItem>();

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(itemId, title);
			Items.Add(item);
			return item;
		}

		public void Clear() => Items.Clear();

		private sealed class MenuItem : Java.Lang.Object, IMenuItem
		{
			public MenuItem(int itemId, string title)
			{
				ItemId = itemId;
				Title = title;
			}

			public int ItemId { get; }
			public string Title { get; }

			/// <summary>
			/// The value is ignored; the item keeps no show-as-action state.
			/// </summary>
			public IMenuItem SetShowAsAction(ShowAsAction actionEnum) => this;
		}
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
		{
			Android.Util.DisplayMetrics current = Android.Util.DisplayMetrics.Current();
			outMetrics.Density = current.Density;
			outMetrics.WidthPixels = current.WidthPixels;
			outMetrics.HeightPixels = current.HeightPixels;
		}
	}

	public class Window : Java.Lang.Object
	{
		public Color StatusBarColor { get; private set; }

		public View DecorView { get; } = new ViewGroup { Right = AndroidSystem.WidthPixels, Bottom = AndroidSystem.HeightPixels };

		public void SetStatusBarColor(Color color) => StatusBarColor = color;
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags
	{
		None = 0
	}

	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
	}
}
