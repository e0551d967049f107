/*
 * Exposes all LifecycleItem entries and a sequence of DateTime values computed as time periods.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.Lifecycle
{
    public interface ILifecycleProductsService
    {
        IEnumerable<LifecycleItem> GetAll();

        IEnumerable<System.DateTime> ComputeTimePeriods();
    }
}
