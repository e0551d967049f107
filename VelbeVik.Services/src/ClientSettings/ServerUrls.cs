/*
 * Builds key/value option lists for choosing CDN and server sources from JSON stored in app
 * configuration, with fixed entries put in front. Each public call opens and disposes its own unit
 * of work.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.StartupAndConfig;

namespace VelbeVik.Services.ClientSettings
{
    public static class ServerUrls
    {
        public enum CdnSourceEnums
        {
            Direct,
            Auto,
            Global,
            Chinese
        }

        /// <summary>
        /// Returns the stored CDN sources preceded by an entry for Direct and Auto, each with an empty
        /// value; Global and Chinese name stored items.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetCdnSourceItems(IUnitOfWorkFactory unitOfWorkFactory)
        {
            using (var uow = unitOfWorkFactory.Create())
            {
                var listFromDb = GetAppConfigKeyValuePairs(uow, AppConfigKey.GetCdnSourceItems);
                // Each entry goes to index 0, so Auto ends up first and Direct second: stored [x,
                // y] becomes [Auto, Direct, x, y].
                foreach(var item in new[] { CdnSourceEnums.Direct, CdnSourceEnums.Auto })
                {
                    listFromDb.Insert(0,new KeyValuePair<string, string>(item.ToString(), string.Empty));
                }
                return listFromDb;
            }
        }
        

        public static IEnumerable<KeyValuePair<string, string>> GetServerSourceItems(IUnitOfWorkFactory unitOfWorkFactory)
        {
            using (var uow = unitOfWorkFactory.Create())
            {
                var listFromDb = GetAppConfigKeyValuePairs(uow, AppConfigKey.GetServerSourceItems);
                // Only Auto is added here, in front of the stored items.
                listFromDb.Insert(0,new KeyValuePair<string, string>(CdnSourceEnums.Auto.ToString(), string.Empty));

                return listFromDb;
            }
        }

        /// <summary>
        /// Expects the config value to be a JSON array of objects with Key and Value properties. A
        /// missing config row or a JsonReaderException gives an empty list.
        /// </summary>
        private static IList<KeyValuePair<string, string>> GetAppConfigKeyValuePairs(IUnitOfWork uow, AppConfigKey key)
        {
            var repo = new AppConfigRepository(uow);
            var list = new List<KeyValuePair<string, string>>();
            
            var keyValuePairsFromDb = repo.GetByKey(key);
            if (keyValuePairsFromDb != null)
            {
                try
                {
                    list = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(keyValuePairsFromDb.Value);
                }
                catch (JsonReaderException)
                {
                    // ignored
                }
            }

            return list;
        }
    }
}
