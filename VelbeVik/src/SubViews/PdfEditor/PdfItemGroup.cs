/*
 * An observable collection that also carries group header data for a grouped list. The constructor
 * copies the given items in, and FirstLetter has no setter, so it is never assigned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelbeVik.ViewModels.Interfaces;

namespace VelbeVik.SubViews.PdfEditor
{
    public class PdfItemGroup<T> : ObservableCollection<T>, IItemsGroup
    {
        public PdfItemGroup(IEnumerable<T> collection) : base(collection)
        {
        }

        public string Name { get; set; }

        public string AutomationId { get; set; }

        public string FirstLetter { get; }

        public int TotalCount { get; set;}
    }
}
