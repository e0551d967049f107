/*
 * Declares a contract for types exposing pixels as a read-only byte array.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal interface PackageManager
	{
		byte[] Bitmap { get;}
	}
}
