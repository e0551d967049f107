/*
 * Resolves a RegionInfo, and whether the metric system is used, from one of three inputs: nothing,
 * a CultureInfo, or a country and language id pair.
 */
using System.Globalization;

namespace VelbeVik.Services.Language
{
    public interface IRegionInfoService
    {
        RegionInfo GetRegionInfo();

        RegionInfo GetRegionInfo(CultureInfo cultureInfo);

        RegionInfo GetRegionInfo(string countryId, string languageId);

        bool IsUnitSystemMetric();

        bool IsUnitSystemMetric(CultureInfo cultureInfo);

        bool IsUnitSystemMetric(string countryId, string languageId);
    }
}
