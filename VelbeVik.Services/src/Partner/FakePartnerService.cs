/*
 * Stands in for the partner service with hard-coded data and a fixed wait. Every public method
 * awaits Task.Delay for Delay milliseconds. After the wait it returns either the fixed city list
 * or a freshly built list of six partner records. All arguments are ignored, except the city in
 * the by-city lookup. CreateFakePartners runs anew on each call, so partner ids differ from call
 * to call. No state is kept between calls, so the methods can be called in any order.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using PartnerModel = DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners.Partner;

namespace VelbeVik.Services.Partner
{
    public class FakePartnerService : IPartnerService
    {
        /// <summary>
        /// Wait in milliseconds before each result. Calls awaited one after another add up: three
        /// sequential lookups take about nine seconds.
        /// </summary>
        private const int Delay = 3000;

        /// <summary>
        /// productCid is ignored and the same four names come back on every call. None of them
        /// starts with "A", so passing one of them to GetPartnersByCityAsync gives an empty result.
        /// </summary>
        public async Task<IEnumerable<string>> GetCitiesForCurrentCountryAsync(string productCid, CancellationToken ct = default)
        {
            await Task.Delay(Delay);
            return CreateFakeCities();
        }

        /// <summary>
        /// countryCode is ignored, so any code, including null, yields the same six partners.
        /// </summary>
        public async Task<IEnumerable<PartnerModel>> GetPartnersByCountryOnlineAsync(string countryCode, CancellationToken ct = default)
        {
            await Task.Delay(Delay);
            return CreateFakePartners();
        }

        /// <summary>
        /// Neither productCid nor distanceKm affects the result. Null and non-null distances both
        /// return all six partners.
        /// </summary>
        public async Task<IEnumerable<PartnerModel>> GetPartnersByCurrentLocationAsync(string productCid, double? distanceKm = null, CancellationToken ct = default)
        {
            await Task.Delay(Delay);
            return CreateFakePartners();
        }

        /// <summary>
        /// productCid is ignored, so the result is the same as from the other partner lookups.
        /// </summary>
        public async Task<IEnumerable<PartnerModel>> GetPartnersByCurrentCountryAsync(string productCid, CancellationToken ct = default)
        {
            await Task.Delay(Delay);
            return CreateFakePartners();
        }

        /// <summary>
        /// location and distanceKm are not read, so every coordinate yields the full fake list.
        /// </summary>
        public async Task<IEnumerable<PartnerModel>> GetPartnersByLocationAsync(string productCid, GeoCoordinates location, double? distanceKm = null, CancellationToken ct = default)
        {
            await Task.Delay(Delay);
            return CreateFakePartners();
        }

        /// <summary>
        /// The city is the only argument that changes the result, by its first letter.
        /// </summary>
        public async Task<IEnumerable<PartnerModel>> GetPartnersByCityAsync(string productCid, string city, CancellationToken ct = default)
        {
            await Task.Delay(Delay);
            // StartsWith(string) is case-sensitive and uses the current culture. "Amsterdam"
            // returns the six partners; "amsterdam", "Wrocław" or "" return an empty sequence. A
            // null city makes the ?. expression null, which is not equal to true, so it is empty
            // too.
            return city?.StartsWith("A") == true
                ? CreateFakePartners() : Enumerable.Empty<PartnerModel>();
        }

        /// <summary>
        /// Builds six records that share name, logo, address, phone and email. Only Id and
        /// Description differ between them. A new List is built per call, so callers may change it
        /// without affecting later calls.
        /// </summary>
        private IEnumerable<PartnerModel> CreateFakePartners()
        {
            return new List<PartnerModel>
            {
                new PartnerModel
                {
                    // NewGuid runs for each record on each call. An id from one call is never
                    // found in the result of the next.
                    Id = System.Guid.NewGuid().ToString(),
                    Name = "Sample Partner One Ltd.",
                    Logo = "https://images.partner.example/public/images/947da8e6-c96d-4337-a976-7496b9e725a2/margin.jpg",
                    CountryCode = "pl",
                    City = "Wrocław",
                    State = "Lower Silesia",
                    Street = "Sample Street 1",
                    Phone = "123-2440-873",
                    Email = "mail@domain.test",
                    Description = "Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case. Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case. Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case.Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case"
                },
                new PartnerModel
                {
                    Id = System.Guid.NewGuid().ToString(),
                    Logo = "https://images.partner.example/public/images/947da8e6-c96d-4337-a976-7496b9e725a2/margin.jpg",
                    Name = "Sample Partner One Ltd.",
                    CountryCode = "pl",
                    City = "Wrocław",
                    State = "Lower Silesia",
                    Street = "Sample Street 1",
                    Phone = "123-2440-873",
                    Email = "mail@domain.test",
                    Description = "Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case"
                },
                new PartnerModel
                {
                    Id = System.Guid.NewGuid().ToString(),
                    Logo = "https://images.partner.example/public/images/947da8e6-c96d-4337-a976-7496b9e725a2/margin.jpg",
                    Name = "Sample Partner One Ltd.",
                    CountryCode = "pl",
                    City = "Wrocław",
                    State = "Lower Silesia",
                    Street = "Sample Street 1",
                    Phone = "123-2440-873",
                    Email = "mail@domain.test",
                    Description = "Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case"
                },
                new PartnerModel
                {
                    Id = System.Guid.NewGuid().ToString(),
                    Logo = "https://images.partner.example/public/images/947da8e6-c96d-4337-a976-7496b9e725a2/margin.jpg",
                    Name = "Sample Partner One Ltd.",
                    CountryCode = "pl",
                    City = "Wrocław",
                    State = "Lower Silesia",
                    Street = "Sample Street 1",
                    Phone = "123-2440-873",
                    Email = "mail@domain.test",
                    Description = "This book is for C# programmers who want to write applications using a single code base that targets the three most popular mobile platforms: iOS, Android, and Windows, encompassing the Universal Windows Platform and Windows Phone.\r\nXamarin.Forms also has applicability for those programmers who eventually want to use C# and the Xamarin.iOS and Xamarin.Android libraries to target the native application programming interfaces (APIs) of these platforms. Xamarin.Forms can be a big help in getting programmers started with these platforms or in constructing a prototype or proof-of-concept application."
                },
                new PartnerModel
                {
                    Id = System.Guid.NewGuid().ToString(),
                    Logo = "https://images.partner.example/public/images/947da8e6-c96d-4337-a976-7496b9e725a2/margin.jpg",
                    Name = "Sample Partner One Ltd.",
                    CountryCode = "pl",
                    City = "Wrocław",
                    State = "Lower Silesia",
                    Street = "Sample Street 1",
                    Phone = "123-2440-873",
                    Email = "mail@domain.test",
                    Description = "Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case"
                },
                new PartnerModel
                {
                    Id = System.Guid.NewGuid().ToString(),
                    Logo = "https://images.partner.example/public/images/947da8e6-c96d-4337-a976-7496b9e725a2/margin.jpg",
                    Name = "Sample Partner One Ltd.",
                    CountryCode = "pl",
                    City = "Wrocław",
                    State = "Lower Silesia",
                    Street = "Sample Street 1",
                    Phone = "123-2440-873",
                    Email = "mail@domain.test",
                    Description = "Migration mechanism is used for upgrading existing database to the demanded version. Migrations should contain actions which can create, modify and update tables data accordingly to the new version. Migration mechanism is not used to create a new database from scratch. In this case"
                }
            };
        }
        /// <summary>
        /// Four fixed names, returned in this order as a new array each time.
        /// </summary>
        private IEnumerable<string> CreateFakeCities()
        {
            return new[] { "New York", "London", "Pcim", "Wrocław" };
        }
    }
}
