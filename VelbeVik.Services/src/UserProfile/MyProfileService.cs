/*
 * Builds the profile choice lists as key/label tuples, each read from a JSON value stored under an
 * AppConfigKey. The public list methods all go through GetListFromConfigByKey, which opens a unit
 * of work from the injected factory, reads the config row and localizes every label. The user's
 * current settings decide which key is read and whether anything extra applies: the business
 * stream picks or suppresses a list, and the country can add an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.Common.Enums;
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Helper;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Language;
using VelbeVik.Services.Network;
using VelbeVik.Services.StartupAndConfig;
using VelbeVik.Services.Utilities.DataAccess;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace VelbeVik.Services.UserProfile
{
    using BusinessStream = DRAVEVIO.DRASALIN.Common.Enums.BusinessStream;

    public class MyProfileService : IMyProfileService
    {
        private readonly IUserCurrentSettings _userCurrentSettings;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public MyProfileService(IUnitOfWorkFactory unitOfWorkFactory, IUserCurrentSettings userCurrentSettings)
        {
            _userCurrentSettings = userCurrentSettings;
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<Tuple<string, string>> GetRelationships()
        {
            // Only the Dravevio business stream has relationship choices; every other stream gets an
            // empty list.
            if(_userCurrentSettings.BusinessStream == BusinessStream.Dravevio)
            {
                return GetListFromConfigByKey(AppConfigKey.ProfileRelationship);
            }

            return new List<Tuple<string, string>>();
        }

        public IEnumerable<Tuple<string, string>> GetProductGroups()
        {
            // There is no stream check here, so every business stream reads the same product-group
            // key.
            return GetListFromConfigByKey(AppConfigKey.ProfileProductGroups);
        }

        public IEnumerable<Tuple<string, string>> GetIndustries()
        {
            var appConfigKey = AppConfigKey.ProfileIndustries;

            if(_userCurrentSettings.BusinessStream == BusinessStream.EOF)
            {
                appConfigKey = AppConfigKey.ProfileIndustriesEof;
            }

            var industries =  GetListFromConfigByKey(appConfigKey); 

            // For a country matching CN, one marine entry is appended after the configured ones.
            // For example, a configured list of two gives three items. The key is fixed and only
            // its label is localized.
            if (Utilities.LocalizationUtil.CompareToString(Utilities.Countries.CN, _userCurrentSettings.Country))
            {
                industries = industries?.Concat(new List<Tuple<string, string>>()
                {
                    new Tuple<string, string>("IndustriesMarine", "Industries_Marine".Localize()),
                }); 
            }

            return industries;
        }

        public IEnumerable<Tuple<string, string>> GetListFromConfigByKey(AppConfigKey key)
        {
            // Each call creates its own unit of work and disposes it before the caller enumerates
            // the result.
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var appConfigRepository = new AppConfigRepository(unitOfWork);
                var value = appConfigRepository.GetByKey(key);

                // A missing config row gives an empty sequence rather than null, so callers can
                // enumerate the result directly.
                if (value == null)
                {
                    return Enumerable.Empty<Tuple<string, string>>();
                }

                // The stored value is a JSON array of Key/Value objects. Deserializing runs here,
                // but the localizing Select is deferred and reruns on every enumeration. For
                // example, [{"Key":"K1","Value":"Label_K1"}] yields ("K1", "Label_K1".Localize()).
                return JsonConvert.DeserializeObject<IEnumerable<KeyValuePair<string, string>>>(value.Value)
                    .Select(m=> Tuple.Create(m.Key, m.Value.Localize()));
            }
        }
    }
}
