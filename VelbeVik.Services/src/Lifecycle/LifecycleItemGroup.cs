/*
 * Named list of lifecycle items; the search service uses it to hold all items that share one
 * product line.
 */
using System.Collections.Generic;

namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleItemGroup : List<LifecycleItem>
    {
        public LifecycleItemGroup(IEnumerable<LifecycleItem> items) : base(items)
        {
        }

        public LifecycleItemGroup()
        {
        }

        public string Name { get; set; }
    }
}
