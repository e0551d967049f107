/*
 * Maps entity types to SQLite table names and finds a type's primary-key property. A fixed
 * dictionary is checked first, so its entries override any attribute on the type. Otherwise the
 * name comes from the type's own Table attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using SQLite;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public static class TableInfoRetriever
    {
        private static readonly IDictionary<Type, string> TableNamesMap;

        static TableInfoRetriever()
        {
            // PortfolioMeta always maps to "Portfolios", whatever attribute it carries.
            TableNamesMap = new Dictionary<Type, string>
            {
                {typeof (PortfolioMeta), "Portfolios"}
            };
        }

        public static string GetTableName(Type type)
        {
            if (TableNamesMap.ContainsKey(type))
            {
                return TableNamesMap[type];
            }

            // Only an attribute of exactly TableAttribute counts. Derived attribute types and
            // attributes inherited from a base class are ignored. A type with none gives null.
            return (type.GetTypeInfo().GetCustomAttributes(false).FirstOrDefault(m => m.GetType() == typeof (TableAttribute)) as TableAttribute)?.Name;
        }

        /// <summary>
        /// The table name of the entity's type, as GetTableName(Type).
        /// </summary>
        public static string GetTableName(this object entity)
        {
            // A null entity throws here when GetType is called.
            return GetTableName(entity.GetType());
        }

        public static string GetFirstPrimaryKeyTableName(Type type)
        {
            // This returns the name of the first own declared property marked PrimaryKey.
            // Inherited properties are not searched, and a type with no such property makes First
            // throw InvalidOperationException.
            return type.GetTypeInfo().DeclaredProperties.First(m => m.GetCustomAttributes(false).Any(at => at.GetType() == typeof (PrimaryKeyAttribute))).Name;
        }
    }
}
