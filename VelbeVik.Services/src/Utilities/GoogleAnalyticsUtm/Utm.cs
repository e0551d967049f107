/*
 * Groups the source, medium and campaign values that GenerateLinkWithUtm writes as utm_
 * parameters.
 */
namespace VelbeVik.Services.Utilities.GoogleAnalyticsUtm
{
    public class Utm
    {
        public Campaign Campaign { get; set; }
        public Source Source { get; set; }
        public Medium Medium { get; set; }
    }
}
