/*
 * Turns each item of a bound collection into a child view and stacks those views vertically under
 * a title label, with an optional one-unit border drawn on the Skia canvas. Setting ItemTemplate
 * or ItemsSource rebuilds the children: once both are set, old item views are cleared and one view
 * per item is created from the template or from a template selector. OnGoodLayout assumes the
 * title label is always the first child and skips it when stacking the item views. Item views use
 * the inner width and are separated by ItemSpacing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace VelbeVik.Controls.BasicControls
{
	public class RepeaterView : TileButtonBase2
	{
		private IEnumerable _itemsSource;
		private double _itemSpacing;
		private bool _hasBorder;
		private Size _titleSize;
		private DataTemplate _itemTemplate;

		public RepeaterView()
		{
			BackgroundColor = Color.Transparent;
		}

		protected override bool IsDrawable => true;

		public bool HasBorder
		{
			get => _hasBorder;
			set
			{
				// Skips the redraw when the value is unchanged.
				if (_hasBorder == value)
				{
					return;
				}

				_hasBorder = value;
				Invalidate();
			}
		}

		public Func<FontStyle> FontStyle
		{
			get => TitleLabel.FontStyle;
			set => TitleLabel.FontStyle = value;
		}

		public DataTemplate ItemTemplate
		{
			get => _itemTemplate;
			set
			{
				// Unlike ItemsSource, setting the same template again does nothing.
				if (_itemTemplate == value)
				{
					return;
				}

				_itemTemplate = value;
				UpdateChildren();
			}
		}

		public IEnumerable ItemsSource
		{
			get => _itemsSource;
			set
			{
				// There is no equality check, so assigning the same collection again still
				// rebuilds every item view.
				_itemsSource = value;
				UpdateChildren();
			}
		}

		private void UpdateChildren()
		{
			// Nothing is built until both the template and the source are set, so they can be
			// assigned in either order.
			if (ItemTemplate == null)
			{
				return;
			}

			if (ItemsSource == null)
			{
				return;
			}

			this.BatchBegin();
			// Clears only when item views exist, then re-adds TitleLabel so it is again child 0,
			// which layout skips.
			if (this.Children.Count > 1)
			{
				this.ClearAllViews();
				this.Children.Add(TitleLabel);
			}

			CreateChildren();
			this.BatchCommit();
		}

		/// <summary>
		/// Gap between repeated elements.
		/// </summary>
		public double ItemSpacing
		{
			get => _itemSpacing;
			set
			{
				// Changes under one unit are ignored: going from 8 to 8.5 keeps 8, while going to
				// 9 applies and re-lays out.
				if (Math.Abs(value - _itemSpacing) < 1)
				{
					return;
				}

				_itemSpacing = value;
				ForceLayout();
			}
		}

		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			base.Draw(sender, e);

			if (!HasBorder)
			{
				return;
			}

			const int padding = 0;

			// The border starts below the title, so the title sits outside the box.
			var titleOffset = TitleLabel.Bounds.Bottom + AppConstants.StandardSpace;
			var rect = new SKRect(
				e.Info.Rect.Left + EmptyTileButton.ScaleDimension(Margin.Left + padding),
				e.Info.Rect.Top + EmptyTileButton.ScaleDimension(Margin.Top + padding + titleOffset),
				e.Info.Rect.Right - EmptyTileButton.ScaleDimension(Margin.Right + padding),
				e.Info.Rect.Bottom - EmptyTileButton.ScaleDimension(Margin.Bottom + padding));

			const int rectBorderWidth = 1;
			var innerBox = SkiaSharpHelper.RectBorder(rect, rectBorderWidth);
			// Fills the whole rect in the border colour, then paints the RectBorder inner box in
			// the background colour over it.
			e.Surface.Canvas.DrawRect(rect, Colors.BorderColor().ToSKColor().ToPaint());
			e.Surface.Canvas.DrawRect(innerBox, Colors.BackgroundColor().ToSKColor().ToPaint());
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			if (ItemTemplate == null)
			{
				return new Size(width, height);
			}

			if (ItemsSource == null)
			{
				return new Size(width, height);
			}

			// A border takes one unit on every side, so items are inset by 1 and the usable width
			// loses 2.
			var layoutThickness = HasBorder ? 1 : 0;
			double top = Margin.Top + layoutThickness;
			double left = Margin.Left + layoutThickness;
			double w = width - Margin.HorizontalThickness - (2 * layoutThickness);
			double measuredWidth = 0;

			// Add style adjusted margins, titles etc
			if (!string.IsNullOrWhiteSpace(TitleLabel.Text))
			{
				top += _titleSize.Height + AppConstants.ContentMargin;
				measuredWidth = Math.Max(measuredWidth, _titleSize.Width);
			}

			const int firstChildIndexWithTitle = 1;

			// Add items from children
			foreach (var child in this.Children.Skip(firstChildIndexWithTitle))
			{
				// Each item is measured at the inner width and then laid out at that full width
				// with its measured height, so items are stretched horizontally.
				var request = child.Measure(w, height);
				var size = request.Request;
				if (shouldLayout)
				{
					child.Layout(GetBounds(left, top, w, size.Height));
				}

				// Example with zero margins, no border and no title: items 20 and 30 high with
				// spacing 5 end at top 55, and the bottom adds 5 more for a height of 60.
				top += size.Height;
				top += ItemSpacing;
				measuredWidth = Math.Max(measuredWidth, size.Width);
			}

			//Assuring there is also bottom margin or space
			top += Margin.Bottom + layoutThickness + ItemSpacing;

			// The height is capped at the offered height, so a long list can extend past the
			// reported size.
			return new Size(measuredWidth, Math.Min(top, height));
		}

		#region Data source

		private void CreateChildren()
		{
			if (!(ItemTemplate is DataTemplateSelector templateSelector))
			{
				ApplyTemplate();
			}
			else
			{
				ApplyTemplateFromSelector(templateSelector);
			}
		}

		private void ApplyTemplateFromSelector(DataTemplateSelector templateSelector)
		{
			foreach (var item in ItemsSource)
			{
				// The selector gets a null container, and its chosen template is used only for
				// this item.
				var view = (View)templateSelector.SelectTemplate(item, null).CreateContent();
				view.BindingContext = item;
				Children.Add(view);
			}
		}

		private void ApplyTemplate()
		{
			foreach (var item in ItemsSource)
			{
				var view = (View)ItemTemplate.CreateContent();
				view.BindingContext = item;
				Children.Add(view);
			}
		}

		#endregion
	}
}
