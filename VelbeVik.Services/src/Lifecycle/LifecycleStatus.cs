/*
 * Four lifecycle stages a product can be in, taken as a filter by the search service's overloads.
 */
using System;

namespace VelbeVik.Services.Lifecycle
{
    public enum LifecycleStatus
    {
        Active,
        Classic,
        Limited,
        Obsolete
    }
}
