namespace Mivoza.Pdf.Rendering
{
	/// <summary>
	/// Describes pdf page image file format types.
	/// </summary>
	public enum PdfPageImageFormat
	{
		/// <summary>
		/// Pdf page image is saved as 32-bit per pixel uncompressed raw array of pixel colors.
		/// </summary>
		Raw = 0,
		/// <summary>
		/// Pdf page image is saved in png image file format.
		/// </summary>
		Png = 1,
		/// <summary>
		/// Pdf page image is saved in tiff image file format.
		/// </summary>
		Tiff = 2
	};
}
