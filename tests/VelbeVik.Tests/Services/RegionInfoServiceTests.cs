using VelbeVik.Services.Language;
using Xunit;

namespace VelbeVik.Tests.Services
{
    public class RegionInfoServiceTests
    {
        // The partner finder shows kilometres in metric countries and miles elsewhere.
        [Fact]
        public void IsUnitSystemMetric_FollowsTheCountry()
        {
            var service = new RegionInfoService();

            Assert.True(service.IsUnitSystemMetric("DE", "de"));
            Assert.False(service.IsUnitSystemMetric("US", "en"));
        }
    }
}
