/*
 * Enumerates four values numbered zero to three: color, alpha, index, length.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal enum PackageSettings
	{
		color = 0,
		alpha = 1,
		index = 2,
		length = 3,
	}
}
