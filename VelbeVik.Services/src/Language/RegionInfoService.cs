using System.Globalization;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Region data from .NET's RegionInfo: of the device's region, of a culture (a neutral one
    /// stands for its specific culture), or of a country code.
    /// </summary>
    public class RegionInfoService : IRegionInfoService
    {
        public RegionInfo GetRegionInfo()
        {
            return RegionInfo.CurrentRegion;
        }

        public RegionInfo GetRegionInfo(CultureInfo cultureInfo)
        {
            return new RegionInfo(cultureInfo.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(cultureInfo.Name).Name : cultureInfo.Name);
        }

        /// <summary>
        /// The region is that of the country; the language does not change it.
        /// </summary>
        public RegionInfo GetRegionInfo(string countryId, string languageId)
        {
            return new RegionInfo(countryId);
        }

        public bool IsUnitSystemMetric()
        {
            return GetRegionInfo().IsMetric;
        }

        public bool IsUnitSystemMetric(CultureInfo cultureInfo)
        {
            return GetRegionInfo(cultureInfo).IsMetric;
        }

        public bool IsUnitSystemMetric(string countryId, string languageId)
        {
            return GetRegionInfo(countryId, languageId).IsMetric;
        }
    }
}
