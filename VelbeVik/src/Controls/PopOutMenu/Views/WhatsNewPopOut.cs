/*
 * Pop-out that lists new features below a header row holding a localised title and a close button,
 * with a drawn line between the header and a scrolling list. Binding a WhatsNewPopOutContext wires
 * up the close command and rebuilds one NewFeatureButton per feature inside the scroll view's
 * stack. Layout stores the line's y in a field that Draw reads, so the line sits at the top until
 * the first layout pass.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
	public class WhatsNewPopOut : PopOutMenuBase
	{
		private readonly TileButton2 _closeButton;
		/// <summary>
		/// Tracks the buttons this popup added, so a rebind can remove exactly those from the
		/// stack.
		/// </summary>
		private readonly List<NewFeatureButton> _features;

		private readonly BasicDynamicLayout _stack;
		private readonly ScrollView _scrollView;

		private double _separatorPosition;

		public WhatsNewPopOut()
		{
			BackgroundColor = Colors.ControlsBackgroundColor();

			TitleLabel.FontStyle = FontStyleProvider.FSTileTitle;
			TitleLabel.Text = "WhatsNew_Title".Localize();
			TitleLabel.Ellipsis = EllipsisMode.SingleLineEllipsis;
			Children.Add(TitleLabel);

			_closeButton = new TileButton2
			{
				Text = "WhatsNew_Close".Localize(),
				FontStyle = FontStyleProvider.FSTileTitle
			};

			_features = new List<NewFeatureButton>();

			Children.Add(_closeButton);

			_scrollView = new ScrollView
			{
				BackgroundColor = Color.Transparent
			};

			_stack = new BasicDynamicLayout
			{
				BackgroundColor = Color.Transparent
			};
			_scrollView.Content = _stack;

			Children.Add(_scrollView);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Any other context leaves the command and the feature list as they were.
			if (!(BindingContext is WhatsNewPopOutContext context))
			{
				return;
			}

			_closeButton.Command = context.CloseCommand;

			// The previous context's buttons are removed one by one, so a rebind replaces the list
			// and does not append duplicates.
			foreach (NewFeatureButton feature in _features)
			{
				_stack.Children.Remove(feature);
			}
			_features.Clear();

			foreach (var feature in context.NewFeatures)
			{
				var button = new NewFeatureButton
				{
					BindingContext = feature
				};
				_features.Add(button);

				_stack.Children.Add(button);
			}

			// The last button drops its separator, so no line trails the list; an empty list
			// leaves nothing to change.
			if (_features.Count > 0)
			{
				_features.Last().HasSeparator = false;
			}
		}

		protected override bool IsDrawable => true;

		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			// Draws a horizontal line across the full surface width at the y stored by the last
			// layout.
			e.Surface.Canvas.DrawLine(new SKPoint(e.Info.Rect.Left, (float)_separatorPosition),
				new SKPoint(e.Info.Rect.Left + e.Info.Width, (float)_separatorPosition),
				Colors.BorderColor().ToSKColor().ToPaint());
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			// The title is measured against the full width and height, so on a small screen it can
			// run into the close button; it is truncated to a single line with an ellipsis.
			var titleSize = TitleLabel.MeasureText(width, height);
			var closeSize = _closeButton.Measure(width, double.PositiveInfinity).Request;

			double positionY = AppConstants.StandardSpace;

			// Both the title and the button are centred in this row. With a 24-high title,
			// StandardSpace 8 and a 40-high button, the row is 40 high and the title starts at y =
			// 8.
			var rowHeight = System.Math.Max(titleSize.Height + AppConstants.StandardSpace, closeSize.Height);

			if (shouldLayout)
			{
				// On small screens the title starts at the content margin; otherwise it is centred
				// across the full width.
				var titleX = AppConstants.IsSmallScreen ? AppConstants.ContentMargin : (width - titleSize.Width) / 2;
				TitleLabel.Layout(new Point(titleX, (rowHeight - titleSize.Height) / 2).GetBounds(titleSize));
			}

			if (shouldLayout)
			{
				_closeButton.Layout(new Point(width - AppConstants.ContentMargin - closeSize.Width, (rowHeight - closeSize.Height) / 2).GetBounds(closeSize));
			}

			positionY += rowHeight;

			// The line sits one StandardSpace plus the row height from the top, and two units are
			// kept free for it before the scroll view.
			_separatorPosition = positionY;
			positionY += 2;

			if (shouldLayout)
			{
				// The scroll view takes all of the remaining height below the line.
				_scrollView.Layout(new Rectangle(0, positionY, width, height - positionY));
			}

			return new Size(width, height);
		}
	}
}
