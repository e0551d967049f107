using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.BusinessStream;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// Country info services factory to return correct country info service 
    /// for the current application
    /// </summary>
    public class CountryInfoServiceFactory : ICountryInfoServiceFactory
    {
        /// <summary>
        /// Set once in either constructor and read on every call, so the current business stream is
        /// checked each time a service is requested.
        /// </summary>
        private readonly IBusinessStreamService _businessStreamService;

        /// <summary>
        /// Used where no container injection happens; the service locator must already be set up
        /// when this runs.
        /// </summary>
        public CountryInfoServiceFactory()
        {
            _businessStreamService = Resolver.Resolve<IBusinessStreamService>();
        }

        public CountryInfoServiceFactory(IBusinessStreamService businessStreamService)
        {
            _businessStreamService = businessStreamService;
        }

        /// <summary>
        /// Returns the country info service for the current application
        /// </summary>
        /// <returns>
        /// country contact information service
        /// </returns>
        public ICountryInfoService GetCountryInfoService()
        {
            // A new instance is created on every call; the default business gets
            // CountryInfoService and every other business gets the Industry Automation one.
            return _businessStreamService.IsCurrentBusinessDefault ? new CountryInfoService() : new IndustryAutomationCountryInfoService();
        }
    }
}
