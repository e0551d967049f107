/*
 * Holds the options for PdfPageRenderer conversion: resolution in dots per inch on each axis, an
 * optional target surface, a background colour value and a grid-snapping flag. The parameterless
 * constructor chains to 96 by 96 dpi with no surface. Every constructor ends in the three-argument
 * one, which sets BackgroundColor to -1 and SnapRectanglesToGrid to true.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
	public class PdfRendererSettings
	{
		private int _backgroundColor;
		private double _dpiX;
		private double _dpiY;
		private PdfRenderingSurface _renderingSurface;
		private bool _snapRectanglesToGrid;

		public PdfRendererSettings()
			: this(96, 96)
		{
		}

		public PdfRendererSettings(double dpiX, double dpiY)
			: this(dpiX, dpiY, null)
		{
		}

		public PdfRendererSettings(double dpiX, double dpiY, PdfRenderingSurface renderingSurface)
		{
			this._dpiX = dpiX;
			this._dpiY = dpiY;
			this._renderingSurface = renderingSurface;

			_backgroundColor = -1;
			_snapRectanglesToGrid = true;
		}

		public int BackgroundColor
		{
			get { return _backgroundColor; }
			set { _backgroundColor = value; }
		}

		public double DpiX
		{
			get { return _dpiX; }
			set { _dpiX = value; }
		}

		public double DpiY
		{
			get { return _dpiY; }
			set { _dpiY = value; }
		}

		public PdfRenderingSurface RenderingSurface
		{
			get { return _renderingSurface; }
			set { _renderingSurface = value; }
		}

		public bool SnapRectanglesToGrid
		{
			get { return _snapRectanglesToGrid; }
			set { _snapRectanglesToGrid = value; }
		}
	}
}
