/*
 * Read-only source that returns every LifecycleContent record through GetAll.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.Lifecycle
{
    public interface ILifecycleProductsRepository
    {
        IEnumerable<LifecycleContent> GetAll();
    }
}
