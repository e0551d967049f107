// Stand-in for Android.Widget and Android.Text(.Style) of Mono.Android: the widgets that 004's renderers and screens set
// up (TextView, EditText, Button, LinearLayout, ScrollView, ListView, NumberPicker, Toast) and the text types they use;
// only the members that 004 calls. Widgets hold their state; a shown toast goes to AndroidSystem.ToastShown.
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Stubs.Android;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public enum ScrollState
	{
		Idle = 0,
		TouchScroll = 1,
		Fling = 2
	}

	public class TextView : View
	{
		public TextView()
		{
		}

		public TextView(Context context) : base(context)
		{
		}

		/// <summary>
		/// Setting Text raises no BeforeTextChanged event, unlike Android, which raises the
		/// text-change events when the text changes.
		/// </summary>
		public string Text { get; set; }
		public string Hint { get; set; }
		public float TextSize { get; set; } = 14;
		public Typeface Typeface { get; set; }
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public int MaxLines { get; private set; } = int.MaxValue;
		public float LineSpacingMultiplier { get; private set; } = 1;
		public float LineSpacingExtra { get; private set; }
		public BreakStrategy BreakStrategy { get; set; }
		public HyphenationFrequency HyphenationFrequency { get; set; }
		public string FontFeatureSettings { get; set; }
		public bool IsTextSelectable { get; private set; }
		public bool AllCaps { get; private set; }
		public bool SingleLine { get; private set; }
		public GravityFlags Gravity { get; set; }

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

		public void SetMaxLines(int maxLines) => MaxLines = maxLines;

		public void SetSingleLine(bool singleLine) => SingleLine = singleLine;

		public void SetLineSpacing(float add, float mult)
		{
			LineSpacingExtra = add;
			LineSpacingMultiplier = mult;
		}

		public void SetTextIsSelectable(bool selectable) => IsTextSelectable = selectable;

		public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}

		public event EventHandler Click;
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public Orientation Orientation { get; set; }

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	public class ScrollView : ViewGroup
	{
		public ScrollView(Context context) : base(context)
		{
		}
	}

	public class NumberPicker : LinearLayout
	{
		public NumberPicker(Context context) : base(context)
		{
		}

		public int MinValue { get; set; }
		public int MaxValue { get; set; }
		/// <summary>
		/// Value is stored as given, with no clamping or wrapping to MinValue and MaxValue as
		/// Android does.
		/// </summary>
		public int Value { get; set; }
		public bool WrapSelectorWheel { get; set; }
		public string[] DisplayedValues { get; private set; }

		public void SetDisplayedValues(string[] values) => DisplayedValues = values;
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView()
		{
		}

		public AdapterView(Context context) : base(context)
		{
		}

		public int Count { get; set; }

		public int FirstVisiblePosition { get; set; }

		public int LastVisiblePosition { get; set; }

		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

		public class ItemLongClickEventArgs : EventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
			{
				Handled = handled;
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public bool Handled { get; set; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	public class AbsListView : AdapterView
	{
		public AbsListView()
		{
		}

		public AbsListView(Context context) : base(context)
		{
		}

		protected IOnScrollListener ScrollListener { get; private set; }

		public void SetOnScrollListener(IOnScrollListener listener) => ScrollListener = listener;

		public interface IOnScrollListener
		{
			void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
			void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context)
		{
		}

		public int HeaderViewsCount { get; set; }

		public int FooterViewsCount { get; set; }

		/// <summary>The position of the child view under the point, or -1.</summary>
		public int PointToPosition(int x, int y)
		{
			for (int i = 0; i < ChildCount; i++)
			{
				View child = GetChildAt(i);
				if (x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom)
				{
					return FirstVisiblePosition + i;
				}
			}
			return -1;
		}
	}

	public class Toast : Java.Lang.Object
	{
		private readonly string _text;

		private Toast(string text)
		{
			_text = text;
		}

		/// <summary>
		/// The context and the duration are ignored; Show hands only the text on.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show() => AndroidSystem.RaiseToast(_text);
	}
}

namespace Android.Text
{
	public enum BreakStrategy
	{
		Simple = 0,
		HighQuality = 1,
		Balanced = 2
	}

	public enum HyphenationFrequency
	{
		None = 0,
		Normal = 1,
		Full = 2
	}

	[Flags]
	public enum SpanTypes
	{
		ExclusiveExclusive = 33
	}

	public static class TextUtils
	{
		public sealed class TruncateAt : Java.Lang.Object
		{
			private TruncateAt()
			{
			}

			public static TruncateAt End { get; } = new TruncateAt();
		}
	}

	public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
	{
		private readonly string _text;

		public SpannableString(string text)
		{
			_text = text;
		}

		public int Length() => _text.Length;

		/// <summary>
		/// The span is dropped, so the text keeps no colour or other style, unlike Android, which
		/// records the span over that range.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
		}

		public override string ToString() => _text;
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public string Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}
}

namespace Android.Text.Style
{
	public class ForegroundColorSpan : Java.Lang.Object
	{
		public ForegroundColorSpan(Android.Graphics.Color color)
		{
			ForegroundColor = color;
		}

		public Android.Graphics.Color ForegroundColor { get; }
	}
}
