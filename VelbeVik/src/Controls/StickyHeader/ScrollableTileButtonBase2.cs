/*
 * Abstract tile button that adds vertical and horizontal scroll events, plus two settable flags
 * that nothing in this class reads. OnVerticalScroll and OnHorizontalScroll raise the matching
 * event with this control as sender, and do nothing when no handler is attached.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using static VelbeVik.Utilities.Extensions;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static VelbeVik.Controls.ControlsBase.EmptyTileButton;

namespace VelbeVik.Controls.StickyHeader
{
	public abstract class ScrollableTileButtonBase2 : TileButton2
	{
		public event EventHandler VerticalScroll;
		public event EventHandler HorizontalScroll;
		public bool HorizontalScrollEnabled { get; set; }
		public bool EnabledClipping { get; set; }

		public void OnVerticalScroll(EventArgs e)
		{
			VerticalScroll?.Invoke(this, e);
		}

		public void OnHorizontalScroll(EventArgs e)
		{
			HorizontalScroll?.Invoke(this, e);
		}
	}
}
