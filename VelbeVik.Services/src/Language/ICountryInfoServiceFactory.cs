/*
 * Hands out an ICountryInfoService, so callers get the implementation without constructing it.
 */
namespace VelbeVik.Services.Language
{
    public interface ICountryInfoServiceFactory
    {
        ICountryInfoService GetCountryInfoService();
    }
}
