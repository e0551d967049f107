/*
 * Draws only an icon on a SkiaSharp surface filled with BackgroundColor, passing IsEnabled to the
 * icon. Painting is skipped when the surface size is empty, and layout accepts whatever size is
 * offered.
 */
using VelbeVik.Controls.ControlsBase;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using SkiaSharp;

namespace VelbeVik.Controls.BasicControls
{
	public class NewImage :TileButton2
	{
		public NewImage()
		{
			ClearAllViews();
		}

		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			if(e.Info.Size != SKSize.Empty)
			{
				SKCanvas canvas = e.Surface.Canvas;
				canvas.Clear(BackgroundColor.ToSKColor());

				Icon?.DrawIcon(canvas, IsEnabled);
			}
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
		{
			return new Size(width, height);
		}
	}
}
