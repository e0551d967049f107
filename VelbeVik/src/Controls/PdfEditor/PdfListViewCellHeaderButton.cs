/*
 * Header-style title tile with no drawing. Its reported height is the title height plus one
 * StandardSpace above and one below, truncated, while the label itself is centred in whatever
 * height it is laid out in.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;

using Xamarin.Forms;

namespace VelbeVik.Controls.PdfEditor
{
	public class PdfListViewCellHeaderButton : TileButtonBase2
	{
		public PdfListViewCellHeaderButton()
		{
			BackgroundColor = Colors.ControlsBackgroundColor();
			TitleLabel.TextColor = Colors.BaseTextColor();
			TitleLabel.FontStyle = FontStyleProvider.FSHeader;
		}

		protected override bool IsDrawable => false;

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			double positionY = AppConstants.StandardSpace;

			// Two StandardSpaces are kept free on each side, matching the x of 2 * StandardSpace
			// used below.
			var titleSize = TitleLabel.MeasureText(width - AppConstants.StandardSpace * 4, System.Double.PositiveInfinity);

			if (shouldLayout)
			{
				TitleLabel.Layout((AppConstants.StandardSpace * 2, (height - titleSize.Height) / 2)
					.GetBounds(titleSize.Width, titleSize.Height));
			}

			positionY += titleSize.Height;

			positionY += AppConstants.StandardSpace;

			// Truncation drops the fraction: with StandardSpace 8 and a 20.5-high title, 36.5
			// becomes 36.
			return new Size(width, System.Math.Truncate(positionY));
		}
	}
}
