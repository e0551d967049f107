/*
 * Holds one point as a latitude and longitude pair of doubles.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class GeoCoordinates
	{
		public double Latitude { get; set; }

		public double Longitude { get; set; }
	}
}
