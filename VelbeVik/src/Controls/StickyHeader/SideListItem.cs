/*
 * Draws one side-list row with an icon, a title and a translucent overlay, and marks the selected
 * row with a red bar on its leading edge; every row gets a border along its bottom. The row
 * mirrors a Section binding context: title, image and selection are copied on each context change,
 * and the section's SelectionChanged event keeps Selected in step after that. Tapping runs
 * SelectItem, which only moves an unselected row to selected and writes that back to the section.
 * Layout measures the title beside a 48-unit icon and places the children only when asked.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.StickyHeader
{
	public class SideListItem : TileButton2
	{
		private readonly FocalImageButton _iconView;
		private readonly SimpleAbsolute _background;

		private bool _selected;
		private string _title;
		private StickyHeaderViewModelBase.Section _bindingContext;

		public SideListItem()
		{
			Kind = TileButtonStyle.SimpleHover;
			BackgroundColor = Colors.SideListItemBackgroundColor();
			TitleLabel.HorizontalTextAlignment = TextAlignment.Start;
			TitleLabel.FontStyle = FontStyleProvider.FSSideListItemTitle;
			TitleLabel.TextColor = Colors.BaseTextColor();

			_iconView = new FocalImageButton
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				ScalingMode = ScalingModeKind.Fit
			};
			Children.Add(_iconView);

			Command = new DelegateCommand(SelectItem);

			_background = new SimpleAbsolute() {
				BackgroundColor = Colors.SideListOverlayColor(), Opacity = .05
			};
			Children.Add(_background);

			// The overlay is laid out over the whole row, so on Android it gets its own tap
			// recognizer that runs the same command and still selects the row.
			if (Device.RuntimePlatform == Device.Android)
				_background.GestureRecognizers.Add(new TapGestureRecognizer() {
					Command = Command
				});
		}
		public string Title
		{
			get => _title;
			set
			{
				_title = value;
				// A null title leaves the label's previous text in place, even though the field
				// becomes null.
				if (_title != null)
				{
					TitleLabel.Text = _title;
				}
			}
		}

		public string ImagePath
		{
			get => _iconView.ImagePath;
			set
			{
				if (_iconView.ImagePath == value) return;
				
				_iconView.ImagePath = value;
				Invalidate();
			}
		}

		public bool Selected
		{
			get => _selected;
			set
			{
				if (value == _selected) return;
				
				_selected = value;
				// The 5% tint is cleared on the selected row, so that row shows the plain
				// background.
				_background.BackgroundColor = _selected ? Color.Transparent : Colors.SideListOverlayColor();
				Invalidate();
			}
		}

		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			e.Surface.Canvas.Clear(SKColors.Empty);
			base.Draw(sender, e);
			if (_selected)
			{
				// The bar is ScaleDimension(3) wide and full height. It sits at the left edge
				// after the left safe-area inset, or in right-to-left just before the right inset.
				e.Surface.Canvas.DrawRect(new SKRect(IsRightToLeft ? e.Info.Rect.Right - (float)SafeArea.Right - EmptyTileButton.ScaleDimension(3) : e.Info.Rect.Left + (float)SafeArea.Left, e.Info.Rect.Top,
					IsRightToLeft ? e.Info.Rect.Right - (float)SafeArea.Right : e.Info.Rect.Left + (float)SafeArea.Left + EmptyTileButton.ScaleDimension(3), e.Info.Height), Colors.Red.ToSKColor().ToPaint());
			}
			// One-pixel line along the bottom row of the surface.
			e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Left, e.Info.Rect.Bottom - 1), new SKPoint(e.Info.Rect.Right, e.Info.Rect.Bottom - 1), Colors.BorderColor().ToSKColor().ToPaint());
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			Rectangle imgBounds = GetBounds(2.0f * AppConstants.StandardSpace + (IsRightToLeft ? SafeArea.Right : SafeArea.Left), 1.0f * AppConstants.StandardSpace, 48, 48);

			// Text width leaves room for the icon, four standard spaces and the leading inset. For
			// example, width 320 with StandardSpace 8 and inset 0 gives 320 - (48 + 32) = 240.
			var availableTextWidth = width - (imgBounds.Width + 4.0f * AppConstants.StandardSpace + (IsRightToLeft ? SafeArea.Right : SafeArea.Left));

			Size requestTextSize = TitleLabel.MeasureText(availableTextWidth);

			// Content is at least 48 high so the icon fits, and shorter text is centred. For
			// example, text 20 high gets offset (48 - 20) / 2 = 14.
			var textHeight = Math.Max(48, requestTextSize.Height);

			var textOffset = (textHeight - requestTextSize.Height) / 2;
			var imageOffset = AppConstants.StandardSpace;

			// One standard space is added above and below the content.
			var totalHeight = textHeight + 2.0f * AppConstants.StandardSpace;

			if (shouldLayout)
			{
				// The title starts one standard space after the icon's right edge: the icon starts
				// at 2 spaces plus the inset and is 48 wide, so 48 + 3 spaces + inset.
				TitleLabel.Layout(GetBounds(imgBounds.Width + 3.0f * AppConstants.StandardSpace + (IsRightToLeft ? SafeArea.Right : SafeArea.Left), imageOffset + textOffset,
					requestTextSize.Width, requestTextSize.Height));
				_iconView.Layout(imgBounds);
				_background.Layout(GetBounds(0, 0, width, totalHeight));
			}

			return new Size(width, totalHeight);
		}

		protected override void OnBindingContextChanged()
		{
			_bindingContext = BindingContext as StickyHeaderViewModelBase.Section;
			if (_bindingContext != null)
			{
				// Removing the handler before adding it means a repeated context on the same
				// section does not subscribe twice.
				_bindingContext.SelectionChanged -= BindingContextOnSelectionChanged;
				Title = _bindingContext.Title;
				ImagePath = _bindingContext.Element.ImageLocalPath;
				Selected = _bindingContext.Selected;
				_bindingContext.SelectionChanged += BindingContextOnSelectionChanged;
			}
			MakeDirty();
			base.OnBindingContextChanged();
		}

		private void BindingContextOnSelectionChanged(object sender, EventArgs eventArgs)
		{
			if (_bindingContext != null) Selected = _bindingContext.Selected;
		}
		
		private void SelectItem()
		{
			// Tapping an already selected row does nothing, so deselection comes only through the
			// Selected property or the section.
			if (_selected) return;
			Selected = !_selected;
			// If the section answers with SelectionChanged, the handler reads the same value and
			// the equality check in Selected returns early.
			if (_bindingContext != null) _bindingContext.Selected = Selected;
		}
	}
}
