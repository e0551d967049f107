/*
 * Searches by a list of part numbers and fetches the configuration for a country code, both
 * asynchronously.
 */
namespace VelbeVik.Services.EFinder
{
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.EFinder;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    public interface IEFinderService
    {
        Task<IList<EFinderDto>> Search(IList<string> partNumbers);
        Task<EFinderConfig> GetEFinderConfig(string countryCode);
    }
}
