/*
 * Declares a function mapping one double to another double.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate double DeploymentHelper(double d);
}
