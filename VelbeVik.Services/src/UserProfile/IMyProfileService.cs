/*
 * Three synchronous lists of string pairs, as Tuple<string, string>, for relationships, product
 * groups and industries.
 */
using System;
using System.Collections.Generic;

namespace VelbeVik.Services.UserProfile
{
    public interface IMyProfileService
    {
        IEnumerable<Tuple<string, string>> GetRelationships();
        IEnumerable<Tuple<string, string>> GetProductGroups();
        IEnumerable<Tuple<string, string>> GetIndustries();
    }
}
