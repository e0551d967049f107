/*
 * Enumerates five values numbered zero to four, from color through available.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal enum DeploymentConverter
	{
		color = 0,
		alpha = 1,
		index = 2,
		length = 3,
		available = 4,
	}	
}
