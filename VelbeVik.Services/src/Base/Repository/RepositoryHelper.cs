using System;
using System.Collections.Generic;

namespace VelbeVik.Services.Base.Repository
{
    public static class RepositoryHelper
    {
        /// <summary>
        /// SQL that Repository.SelectAll appends for an entity type; no type has any.
        /// </summary>
        public static Dictionary<Type, string> GetQueryAddOns()
        {
            return new Dictionary<Type, string>();
        }
    }
}
