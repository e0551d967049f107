/*
 * Text-only tile button sized to its measured label plus one StandardSpace in each direction, with
 * the label offset by half a space.
 */
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Controls.Buttons
{
    public class SlimTextTileButton : TileButton2
    {
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            var desiredSize = TitleLabel.MeasureText(width, height);

            // Add a bit of space
            desiredSize.Width += AppConstants.StandardSpace;
            desiredSize.Height += AppConstants.StandardSpace;

            if (shouldLayout)
            {
                // Layout buttons
                var offX = AppConstants.StandardSpace / 2f;
                // For example, with StandardSpace 8 and a 100x20 label, the result is 108x28 and
                // the label is placed at (4,4) with that padded size.
                TitleLabel.Layout(GetBounds(offX, offX, desiredSize.Width, desiredSize.Height));
            }

            return desiredSize;
        }
    }
}
