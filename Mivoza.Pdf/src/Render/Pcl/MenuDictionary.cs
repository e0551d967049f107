/*
 * Holds one shared static map from strings to integers, null until assigned.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class MenuDictionary
	{
		internal static Dictionary<string, int> map;
	}
}
