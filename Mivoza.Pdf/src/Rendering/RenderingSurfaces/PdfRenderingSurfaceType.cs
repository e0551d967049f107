namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Describes the type of rendering surface.
	/// </summary>
	/// <exclude />
	public enum PdfRenderingSurfaceType
	{
		/// <summary>
		/// The type of rendering surface is unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Rendering surface pixel is represented by four channels Alpha, Red, Green, Blue. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in pre-multiplied with alpha form as 4-byte integer.
		/// </summary>
		ArgbInt = 1,

		/// <summary>
		/// Rendering surface pixel is represented by four channels Alpha, Red, Green, Blue. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in straight (non pre-multiplied with alpha) form as 4-byte integer.
		/// </summary>
		ArgbByte = 2,

		/// <summary>
		/// Rendering surface pixel is represented by four channels Red, Green, Blue, Alpha. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in pre-multiplied with alpha form as 4-byte integer.
		/// </summary>
		RgbaInt = 3,

		/// <summary>
		/// Rendering surface pixel is represented by four channels Red, Green, Blue, Alpha. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in straight (non pre-multiplied with alpha) form as 4-byte integer.
		/// </summary>
		RgbaByte = 4,

		/// <summary>
		/// Rendering surface pixel is represented by three channels Red, Green, Blue. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in non pre-multiplied with alpha form (3-byte per pixel) as 3-byte.
		/// </summary>
		RgbByte = 5,

		/// <summary>
		/// Rendering surface pixel is represented by four channels Blue, Green, Red, Alpha. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in pre-multiplied with alpha form as 4-byte integer.
		/// </summary>
		BgraInt = 6,

		/// <summary>
		/// Rendering surface pixel is represented by four channels Blue, Green, Red, Alpha. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in straight (non pre-multiplied with alpha) form as 4-byte integer.
		/// </summary>
		BgraByte = 7,

		/// <summary>
		/// Rendering surface pixel is represented by three channels Blue, Green, Red. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored in non pre-multiplied with alpha form (3-byte per pixel) as 3-byte.
		/// </summary>
		BgrByte = 8,

		/// <summary>
		/// Rendering surface pixel is represented by one channel Grayscale. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored as 1-byte per pixel.
		/// </summary>
		GrayscaleByte = 9,

		/// <summary>
		/// Rendering surface pixel is represented by one monochromatic channel with only two possible values. Color channel depth is not specified explicity.
		/// When underlying values of the pixels exposed as array, channel values are stored as 1-bit per pixel packed in 1-byte.
		/// If amount of color channel values does not fit exectly into 1-byte (8 pixels per byte), then remaining bits are not used.
		/// </summary>
		BlackWhiteByte = 10
	}
}
