/*
 * A title-only option button whose measurement sets its text margin, measures the title under the
 * given constraint, can replace the offered width or height with a size taken from the text, and
 * lays the title out only when shouldLayout is true. OptionsSelector's Smart mode measures it with
 * WidthUpTo, so there the width becomes text width plus margins plus icon width.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
	public class OptionsSelectorButton : TileButton2
	{
		public OptionsSelectorButton()
		{
            TitleLabel.Ellipsis = Other.EllipsisMode.SingleLineEllipsis;
        }

        /// <summary>
        /// Measures the title with horizontal margins and icon width; height falls back to
        /// PushButtonHeight when text is short.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			var result = Size.Zero;
			var iconWidth = 0.0;
			if(Icon != null)
				iconWidth = Icon.ImageSize.Width;

			var textSize = Size.Zero;
			// Reset on every measurement, so any margin set elsewhere is overwritten before it is
			// used below.
			TextHorizontalMargin = AppConstants.StandardSpace;
			int minimumHeight = AppConstants.PushButtonHeight;
						
			if (!string.IsNullOrEmpty(TitleLabel.Text))
			{
				switch (measureConstraint)
				{
					// Width constraints subtract both margins and the icon, e.g. width 200, margin
					// 8 and icon 24 leave 160 for the text.
					case MeasureConstraint.Width:
					case MeasureConstraint.WidthUpTo:
						textSize = TitleLabel.MeasureText(width - 2 * TextHorizontalMargin - iconWidth, double.PositiveInfinity);
						break;
					case MeasureConstraint.Height:
					case MeasureConstraint.HeightUpTo:
						textSize = TitleLabel.MeasureText(double.PositiveInfinity, height);
						break;
					default:
						textSize = TitleLabel.MeasureText(width - 2 * TextHorizontalMargin, height);
						break;
				}
				// Only the UpTo constraints replace the offered size; Width and Height keep what
				// was passed in.
				switch (measureConstraint)
				{
					case MeasureConstraint.WidthUpTo:
						width = textSize.Width + 2 * TextHorizontalMargin + iconWidth;
						break;
					case MeasureConstraint.HeightUpTo:
						// Height is rounded to the nearest 10, e.g. text 33 plus spacing 2*8 gives
						// 49, rounded to 50, but never below the minimum.
						height = Math.Max(Math.Round((textSize.Height + 2*AppConstants.StandardSpace) / 10) * 10, minimumHeight);
						break;
					// Here the icon width is not added and the height is not rounded.
					case MeasureConstraint.WidthAndHeightUpTo:
						width = textSize.Width + 2 * TextHorizontalMargin;
						height = Math.Max(textSize.Height + 2 * AppConstants.StandardSpace, minimumHeight);
						break;
				}		 
			}

			// With a finite height the text is centred vertically, shifted 1 down, and moved left
			// by 2*StandardSpace when an icon is present.
			if (height < double.PositiveInfinity)
			{				
				if (!String.IsNullOrEmpty(TitleLabel.Text))
				{
					var verticalMargin = (height - textSize.Height) / 2 + 1;
					if (shouldLayout)
					{
                        float iconOffset = Icon != null ? 2*AppConstants.StandardSpace : 0;
                        TitleLabel.Layout(GetBounds(width / 2 - textSize.Width / 2 - iconOffset, verticalMargin, textSize.Width, textSize.Height));
					}
				}
				result = new Size(width, height);
			}
			else
			{
				// With unbounded height the size comes from the text alone, and the title starts
				// at the left margin across the offered width minus margins and icon.
				var textHeight = textSize.Height + 2 * AppConstants.StandardSpace;
				if (textHeight < minimumHeight)
					textHeight = minimumHeight;
				result = new Size(textSize.Width + 2 * TextHorizontalMargin + iconWidth, textHeight);

				if (!string.IsNullOrEmpty(TitleLabel.Text))
				{
					var verticalMargin = (textHeight - textSize.Height) / 2;
					if (shouldLayout)
						TitleLabel.Layout(GetBounds(TextHorizontalMargin, verticalMargin, width - 2 * TextHorizontalMargin - iconWidth, textSize.Height));					
				}
			}

			return result;
		}
	}
}
