/*
 * This reads the name from a type's own TableAttribute, matched by exact type. Unlike
 * TableInfoRetriever, it has no override map and returns null when the attribute is absent.
 */
using System;
using System.Linq;
using System.Reflection;
using SQLite;

namespace VelbeVik.Services.Utilities.DataAccess
{
    public static class TableNameRetriever
    {
        public static string GetTableName(Type type)
        {
            return (type.GetTypeInfo().GetCustomAttributes(false).FirstOrDefault(m => m.GetType() == typeof (TableAttribute)) as TableAttribute)?.Name;
        }
    }
}
