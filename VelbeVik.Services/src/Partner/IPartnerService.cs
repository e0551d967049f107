/*
 * Asynchronous partner lookups, each taking an optional CancellationToken. Partners can be found
 * by country code online, by the current country or location, by an explicit GeoCoordinates
 * location, or by city, and cities can be listed for the current country. The location-based calls
 * take an optional distanceKm that defaults to null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;

namespace VelbeVik.Services.Partner
{
    using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;

    /// <summary>
    /// Partner resolves to the CommunicationModel Partners type through the using inside the
    /// namespace.
    /// </summary>
    public interface IPartnerService
    {
        Task<IEnumerable<string>> GetCitiesForCurrentCountryAsync(
            string productCid,
            CancellationToken ct = default);

        /// <summary>
        /// Unlike the other lookups, this one takes no productCid, only a country code.
        /// </summary>
        Task<IEnumerable<Partner>> GetPartnersByCountryOnlineAsync(
            string countryCode,
            CancellationToken ct = default);

        Task<IEnumerable<Partner>> GetPartnersByCurrentLocationAsync(
            string productCid,
            double? distanceKm = default,
            CancellationToken ct = default);

        Task<IEnumerable<Partner>> GetPartnersByCurrentCountryAsync(string productCid, CancellationToken ct = default);

        Task<IEnumerable<Partner>> GetPartnersByLocationAsync(
            string productCid,
            GeoCoordinates location,
            double? distanceKm = default,
            CancellationToken ct = default);

        Task<IEnumerable<Partner>> GetPartnersByCityAsync(
            string productCid,
            string city,
            CancellationToken ct = default);
    }
}
