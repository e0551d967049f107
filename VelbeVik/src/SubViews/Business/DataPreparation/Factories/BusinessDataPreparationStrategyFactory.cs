/*
 * Turns a key string into a new instance of a business data preparation strategy. The constructor
 * scans the executing assembly once for all types in the Global, US and LorviRio strategies
 * namespaces, and GetStrategy keeps those whose constant named Key equals the requested key. A
 * single match is used as it is. No match, or a type that does not implement
 * IBusinessDataPreparationStrategy, gives null. Activator.CreateInstance needs a public
 * parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRAVEVIO.DRASALIN.Common.Utilities;
using VelbeVik.Services.Interfaces;
using VelbeVik.SubViews.Business.DataPreparation.Strategies;

namespace VelbeVik.SubViews.Business.DataPreparation.Factories
{
    public class BusinessDataPreparationStrategyFactory : IBusinessDataPreparationStrategyFactory
    {
        private readonly IList<Type> _strategies;
        private const string GlobalStrategiesNamespace = "VelbeVik.SubViews.Business.DataPreparation.Strategies.Global";
        private const string UsStrategiesNamespace = "VelbeVik.SubViews.Business.DataPreparation.Strategies.US";
        private const string LorviRioStrategiesNamespace = "VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio";
        private readonly IUserCurrentSettings _userCurrentSettings;

        public BusinessDataPreparationStrategyFactory(IUserCurrentSettings userCurrentSettings)
        {
            _userCurrentSettings = userCurrentSettings;

            _strategies = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.Namespace == GlobalStrategiesNamespace ||
                            t.Namespace == UsStrategiesNamespace ||
                            t.Namespace == LorviRioStrategiesNamespace)
                .ToArray();
        }

        public IBusinessDataPreparationStrategy? GetStrategy(string key)
        {
            Type? result = null;
            var strategiesWithSameKey = _strategies.Where(s => TypeUtilities.GetConstantValue<string>(s, "Key") == key).ToList();

            if (strategiesWithSameKey.Count == 1)
            {
                result = strategiesWithSameKey.FirstOrDefault();
            }
            else if (strategiesWithSameKey.Count > 1)
            {
                // With several matches, country "US" takes the match from the US namespace and any
                // other country takes the first match outside it. For example, a Global and a US
                // type that share a key give the US type only for "US".
                result = _userCurrentSettings.Country == "US"
                    ? strategiesWithSameKey.FirstOrDefault(s => s.Namespace == UsStrategiesNamespace)
                    : strategiesWithSameKey.FirstOrDefault(s => s.Namespace != UsStrategiesNamespace);
            }

            return result != null ? Activator.CreateInstance(result) as IBusinessDataPreparationStrategy : null;
        }
    }
}
