/*
 * Holds a latitude and longitude pair as double-precision values.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class GeoCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
