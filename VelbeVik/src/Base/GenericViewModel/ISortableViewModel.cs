using System.Collections.Generic;

namespace VelbeVik.Base.GenericViewModel
{
    /// <summary>
    /// The ViewModel should implement this interface in order to be considered as sortable.
    /// </summary>
    public interface ISortableViewModel
    {
        /// <summary>
        /// Can sorting be performed?
        /// </summary>
        bool CanSort { get; }
        /// <summary>
        /// Current sort index
        /// </summary>
        int CurrentSortIndex { get; set; }
        /// <summary>
        /// Available sort orders
        /// </summary>
        IEnumerable<string> AvailableSortOrders { get; }
    }
}
