/*
 * Finds partners and cities for a product, either from the server or from the local database. The
 * combined lookups go through SplitByConnectionAsync, which reads the network manager's connection
 * flag at call time and runs the online delegate when connected, otherwise the offline one. Online
 * paths build a relative URL with the URL generator and fetch it through FetchAsync using the
 * download service. Offline paths open a unit of work and query a PartnerFinder. Lookups based on
 * the current location first request location permission and then read the position.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Location;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Download;
using System.Threading;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Network;

namespace VelbeVik.Services.Partner
{
    public class PartnerService : IPartnerService
    {
        private readonly IDownloadService _downloadService;
        private readonly IUrlGenerator _urlGenerator;
        private readonly ILocationService _locationService;
        /// <summary>
        /// This is the network manager; its IsConnected flag chooses online or offline in
        /// SplitByConnectionAsync and drives the fail-fast check in
        /// GetPartnersByCountryOnlineAsync.
        /// </summary>
        private readonly INetworkManager _networkService;
        /// <summary>
        /// Creates a separate unit of work for each local query.
        /// </summary>
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        /// <summary>
        /// Dependencies are resolved here, so each one must already be registered with Resolver.
        /// </summary>
        public PartnerService()
        {
            _downloadService = Resolver.Resolve<IDownloadService>();
            _urlGenerator = Resolver.Resolve<IUrlGenerator>();
            _locationService = Resolver.Resolve<ILocationService>();
            _networkService = Resolver.Resolve<INetworkManager>();
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }


        /// <summary>
        /// Returns cities from the server when connected and from the local PartnerFinder
        /// otherwise; the cancellation token reaches only the online call.
        /// </summary>
        public async Task<IEnumerable<string>> GetCitiesForCurrentCountryAsync(string productCid, CancellationToken ct = default(CancellationToken))
        {
            // call online interface or interface for locally available partners
            IEnumerable<string> resultCities = await SplitByConnectionAsync(
                () => GetCitiesOnlineAsync(productCid, ct),
                () => GetCitiesLocal(productCid));

            return resultCities;
        }

        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByCountryOnlineAsync(
            string countryCode,
            CancellationToken ct = default(CancellationToken))
        {
            // Unlike the combined lookups, this method throws InvalidOperationException at once
            // when offline instead of falling back to local data.
            if (!_networkService.IsConnected) throw new InvalidOperationException("No connection");

            string url = _urlGenerator.GetPartnersByCountryRelativeUrl();

            IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner> model = await FetchAsync(() => _downloadService.GetAsync<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>>(
                                                                                                                                    url,
                                                                                                                                    UrlType.Relative,
                                                                                                                                    ct));
            return model;
        }

        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByCurrentCountryAsync(string productCid, CancellationToken ct = default(CancellationToken))
        {
            // get location
            if (!await _locationService.RequestPermissionsIfNeeded()) throw new InvalidOperationException("Location unavailable");
            // If permission is refused, InvalidOperationException is thrown above, before any
            // location read or network call happens.
            var currentLocation = await _locationService.GetCurrentLocationAsync();

            // call online interface or interface for locally available partners
            IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner> resultPartners = await SplitByConnectionAsync(
                () => GetPartnersByCurrentCountryOnlineAsync(productCid, currentLocation, ct),
                () => GetPartnersByLoacationLocal(productCid, currentLocation));

            // When offline, the result comes from GetPartnersByLoacationLocal, which returns an
            // empty sequence.
            return resultPartners;
        }

        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByCurrentLocationAsync(string productCid, double? distanceKm = null, CancellationToken ct = default(CancellationToken))
        {
            // get location
            if (!await _locationService.RequestPermissionsIfNeeded()) throw new InvalidOperationException("Location unavailable");
            // The permission check is the same as above. distanceKm is passed unchanged to both
            // paths, including null.
            var currentLocation = await _locationService.GetCurrentLocationAsync();

            // call online interface or interface for locally available partners
            IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner> resultPartners = await SplitByConnectionAsync(
                () => GetPartnersByLocationOnlineAsync(productCid, currentLocation, distanceKm, ct),
                () => GetPartnersByLoacationLocal(productCid, currentLocation, distanceKm));

            // When offline this result is empty, because the local location lookup returns no
            // partners.
            return resultPartners;
        }

        /// <summary>
        /// The location comes from the caller, so no permission request or location read happens;
        /// when offline the result is an empty sequence.
        /// </summary>
        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByLocationAsync(string productCid, GeoCoordinates location, double? distanceKm = null, CancellationToken ct = default(CancellationToken))
        {
            // call online interface or interface for locally available partners
            IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner> resultPartners = await SplitByConnectionAsync(
                () => GetPartnersByLocationOnlineAsync(productCid, location, distanceKm, ct),
                () => GetPartnersByLoacationLocal(productCid, location, distanceKm));

            return resultPartners;
        }

        /// <summary>
        /// Call a particular delegate depending from connection availability.
        /// Delegate is executed asynchronously for connection-available path and synchronously for no-connection path.
        /// Result is wrapped with the task.
        /// </summary>
        /// <typeparam name="T">return value type</typeparam>
        /// <param name="onlineDelegateAsync">delegate for the online works</param>
        /// <param name="offlineDelegate">delegate for the offline execution works</param>
        private async Task<T> SplitByConnectionAsync<T>(Func<Task<T>> onlineDelegateAsync, Func<T> offlineDelegate)
        {
            T resultEnumerable;

            // Connectivity is read only once. If the connection drops during the online call, that
            // call's exception surfaces instead of a switch to the offline delegate.
            if (_networkService.IsConnected)
            {
                // Exceptions from the online delegate, including cancellation through ct,
                // propagate to the caller with no offline retry.
                resultEnumerable = await onlineDelegateAsync();
            }
            else
            {
                // The offline delegate runs synchronously on the calling thread, so the task
                // completes only after the local query has finished.
                resultEnumerable = offlineDelegate();
            }

            return resultEnumerable;
        }


        private async Task<IEnumerable<string>> GetCitiesOnlineAsync(string productCid, CancellationToken ct)
        {
            var url = _urlGenerator.GetCitiesByCountryRelativeUrl(productCid);

            IEnumerable<string> cities = await FetchAsync(async () => await _downloadService.GetAsync<IEnumerable<string>>(
                                                                                                    url,
                                                                                                    UrlType.Relative,
                                                                                                    ct));
            return cities;
        }

        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByCountryOnlineAsync(
            string productCid,
            GeoCoordinates location,
            CancellationToken ct = default(CancellationToken))
        {
            // This overload queries by location rather than by country code, passing the fixed
            // value 100000 as the distance argument.
            var url = _urlGenerator.GetPartnersByLocationRelativeUrl(productCid, location, 100000);

            var model = await FetchAsync(async () => await _downloadService.GetAsync<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>>(
                                                                            url,
                                                                            UrlType.Relative,
                                                                            ct));
            return model;
        }

        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByCurrentCountryOnlineAsync(
            string productCid,
            GeoCoordinates location,
            CancellationToken ct = default(CancellationToken))
        {
            // Hands productCid and location to the country URL builder; the method itself supplies
            // no country code.
            var url = _urlGenerator.GetPartnersByCountryRelativeUrl(productCid, location);

            var model = await FetchAsync(async () => await _downloadService.GetAsync<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>>(
                                                                            url,
                                                                            UrlType.Relative,
                                                                            ct));
            return model;
        }

        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByLocationOnlineAsync(
            string productCid,
            GeoCoordinates location,
            double? distanceKm = null,
            CancellationToken ct = default(CancellationToken))
        {
            // distanceKm goes to the URL generator exactly as given, including null.
            var url = _urlGenerator.GetPartnersByLocationRelativeUrl(productCid, location, distanceKm);

            var model = await FetchAsync(async () => await _downloadService.GetAsync<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>>(
                                                                            url,
                                                                            UrlType.Relative,
                                                                            ct));
            return model;
        }

        /// <summary>
        /// Unlike the location lookups, this lookup has a working offline path:
        /// PartnerFinder.GetByCity with the city name trimmed.
        /// </summary>
        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByCityAsync(
            string productCid,
            string city,
            CancellationToken ct = default(CancellationToken))
        {
            // call online interface or interface for locally available partners
            IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner> resultPartners = await SplitByConnectionAsync(
                () => GetPartnersByCityOnlineAsync(productCid, city, ct),
                () => GetPartnersByCityLocal(productCid, city));

            return resultPartners;
        }

        public async Task<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>> GetPartnersByCityOnlineAsync(
            string productCid,
            string city,
            CancellationToken ct = default(CancellationToken))
        {
            // The online path passes city as received; only the local path trims it.
            var url = _urlGenerator.GetPartnersByCityRelativeUrl(productCid, city);

            var model = await FetchAsync(async () => await _downloadService.GetAsync<IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>>(
                                                                            url,
                                                                            UrlType.Relative,
                                                                            ct));
            return model;
        }

        /// <summary>
        /// Awaits the delegate and returns its result. The catch rethrows with a bare throw, which
        /// keeps the original stack trace, so download failures reach the caller unchanged.
        /// </summary>
        private async Task<T> FetchAsync<T>(Func<Task<T>> fetchFunc)
        {
            T response;

            try
            {
                response = await fetchFunc();
            }
            catch (Exception)
            {
                throw;
            }

            return response;
        }

        private IEnumerable<string> GetCitiesLocal(string productCid)
        {
            // The unit of work is disposed when this method returns, because the result is
            // returned from inside the using block.
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var partnerFinder = new PartnerFinder(unitOfWork);
                var cities = partnerFinder.GetCities(productCid);

                return cities;
            }
        }

        public IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner> GetPartnersByLoacationLocal(string productCid, GeoCoordinates location, double? distanceKm = null)
        {
            // Returns an empty sequence whatever the arguments, so every offline location lookup
            // yields no partners.
            return Enumerable.Empty<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner>();
        }

        public IEnumerable<DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner> GetPartnersByCityLocal(string productCid, string city)
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var partnerFinder = new PartnerFinder(unitOfWork);
                // Removes leading and trailing whitespace, so "  Bergen " becomes "Bergen"; a null
                // city throws NullReferenceException here.
                var cleanCity = city.TrimStart().TrimEnd();
                var partners = partnerFinder
                    .GetByCity(productCid, cleanCity);

                return partners;
            }
        }
    }
}
