/*
 * Decorator that keeps the first full result of GetAll in a list and returns it on every later
 * call; ComputeTimePeriods passes through uncached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleProductsServiceWithCache : ILifecycleProductsService
    {
        private readonly ILifecycleProductsService _lifecycleService;

        private IEnumerable<LifecycleItem> _cache;

        public LifecycleProductsServiceWithCache(ILifecycleProductsService lifecycleProductsService)
        {
            _lifecycleService = lifecycleProductsService;
        }

        public IEnumerable<LifecycleItem> GetAll()
        {
            // The cache never expires, so items changed after the first load are not seen for the
            // lifetime of this instance.
            if (_cache == null)
            {
                _cache = _lifecycleService.GetAll().ToList();
            }

            return _cache;
        }

        public IEnumerable<DateTime> ComputeTimePeriods()
        {
            return _lifecycleService.ComputeTimePeriods();
        }
    }
}
