/*
 * Declares a contract for types exposing their pixels as a read-only int array.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal interface ActionInfo
	{
		int[] Bitmap { get;}
	}
}
