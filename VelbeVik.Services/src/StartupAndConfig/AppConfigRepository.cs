/*
 * Looks up configuration rows by their enum key, and reads a JSON list of string pairs stored
 * under the static URL mapping entry to find the value paired with a requested key.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Enums;
using Newtonsoft.Json;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Portfolio;

namespace VelbeVik.Services.StartupAndConfig
{
    public class AppConfigRepository : Repository<AppConfiguration>, IAppConfigRepository
    {
        public AppConfigRepository(IUnitOfWork uow) : base(uow)
        {
        }

        public AppConfiguration GetByKey(AppConfigKey key)
        {
            // Casts the enum to its integer value so the integer-keyed lookup does the actual
            // query.
            return GetByKey((int)key);
        }

        public string GetStaticAddressByKey(string key)
        {
            var obj = GetByKey(AppConfigKey.StaticUrlMapping);
            if (obj == null)
            {
                return string.Empty;
            }
            List<KeyValuePair<string, string>> list = null;
            try
            {
                list = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(obj.Value);
            }
            catch (JsonReaderException)
            {
            }
            if (list == null)
            {
                return string.Empty;
            }
            // When no pair matches, Find returns a default pair, so the result is null rather than
            // the empty string used for a missing row or unreadable JSON.
            return list.Find(l => l.Key == key).Value;
        }
    }
}
