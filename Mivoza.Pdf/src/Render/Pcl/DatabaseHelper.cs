/*
 * Enumerates three values numbered zero to two: color, alpha, index.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal enum DatabaseHelper
	{
		color = 0,
		alpha = 1,
		index = 2,
	}
}
