/*
 * Shows a running activity indicator above a centred title, both placed by hand in a non-drawn
 * tile. The spinner is laid out first, and the title goes below it, one StandardSpace lower.
 */
using System;

using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

using Xamarin.Forms;

namespace VelbeVik.Controls.Other
{
	public class PlaceholderWithSpinnerControl : TileButtonBase2
	{
		private readonly ActivityIndicator _indicator;

		public PlaceholderWithSpinnerControl()
		{
			BackgroundColor = Colors.ControlsBackgroundColor();
			TitleLabel.TextColor = Colors.BaseTextColor();
			TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
			TitleLabel.FontStyle = FontStyleProvider.FSStandard;

			_indicator = new ActivityIndicator
			{
				IsRunning = true,
				Color = Colors.ActivityIndicatorColor()
			};

			Children.Add(_indicator);
		}

		protected override bool IsDrawable => false;

		protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
		{
			// With an infinite height there is no room to divide, so neither child is placed.
			if (Double.IsInfinity(height))
			{
				return new Size(width, height);
			}

			// The spinner is a square whose side is a fifth of the width, so a 200-wide control
			// gets a 40 x 40 spinner.
			double indicatorSize = width / 5;

			var textSize = TitleLabel.MeasureText(width - AppConstants.ContentMargin * 2, Double.PositiveInfinity);

			// A quarter of the leftover height, not half, puts the spinner above the middle: for
			// 200 x 300 it starts at (80, 65), and the title starts at 105 plus StandardSpace.
			var positionY = (height - indicatorSize) / 4;

			_indicator.Layout(((width - indicatorSize) / 2, positionY).GetBounds(indicatorSize, indicatorSize));

			positionY += indicatorSize + AppConstants.StandardSpace;

			TitleLabel.Layout((AppConstants.ContentMargin, positionY).GetBounds(width - 2 * AppConstants.ContentMargin, textSize.Height));

			return new Size(width, height);
		}
	}
}
