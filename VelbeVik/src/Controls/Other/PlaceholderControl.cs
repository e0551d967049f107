/*
 * Shows a title centred on a plain background, with the label inset by the content margin on each
 * side and centred vertically; both return paths report the size it was given.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Other
{
	public class PlaceholderControl : TileButtonBase2
	{
		public PlaceholderControl()
		{
			BackgroundColor = Colors.BackgroundColor();
			TitleLabel.TextColor = Colors.BaseTextColor();
			TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
			TitleLabel.FontStyle = FontStyleProvider.FSStandard;
		}

		protected override bool IsDrawable => false;

		protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
		{
			// With an infinite height there is no middle to centre on, so no child is placed.
			if (Double.IsInfinity(height))
			{
				return new Size(width, height);
			}

			var textSize = TitleLabel.MeasureText(width - AppConstants.ContentMargin * 2, Double.PositiveInfinity);

			// For a 100-high control and 20-high text, the label starts at y = 40.
			var positionY = (height - textSize.Height) / 2;

			TitleLabel.Layout((AppConstants.ContentMargin, positionY).GetBounds(width - 2 * AppConstants.ContentMargin, textSize.Height));

			return new Size(width, height);
		}
	}
}
