/*
 * Declares a parameterless callback with no return value.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void DatabaseSerializer();
}
