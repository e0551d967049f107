/*
 * Holds one SVG icon's id, its SVG file string and a CID.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.SvgIcons
{
	[ExcludeFromCodeCoverage]
	public class SvgIcon
	{
		public int Id { get; set; }

		public string SvgFile { get; set; }

		public string Cid { get; set; }
	}
}
