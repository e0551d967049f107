/*
 * Wraps an event record for display, with accessors that pass null through when no event is set,
 * and supplies an extension that turns a sequence of these wrappers into a list and gives each one
 * the same background colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Events;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Events
{
    public partial class EventViewItem : IGenericEventViewItem
    {
        public string Description => Item?.LeadText;
        public string Text => Item?.Name;
        public string ElementId => Item?.Id.ToString();
        /// <summary>
        /// With no Item, both dates fall back to DateTime.MinValue, so an end-date filter like
        /// "EndDate &gt; Today" drops such items.
        /// </summary>
        public DateTime StartDate => Item?.StartDate ?? DateTime.MinValue;
        public DateTime EndDate => Item?.EndDate ?? DateTime.MinValue;

        public EventItem Item { get; set; }

        public Xamarin.Forms.Color Background { get; set; }

        public string CountryName { get; set; }
        public DelegateCommand ShowEventCommand { get; set; }
    }

    public static class EventViewItemExt
    {
        /// <summary>
        /// Returns an empty list for null input. Every item gets the same background; the add flag
        /// alternates but is never read.
        /// </summary>
        public static IList<EventViewItem> ApplyStripes(this IEnumerable<EventViewItem> viewItems)
        {
            if (viewItems == null)
                return new List<EventViewItem>();

            var add = false;
            // Enumerating once into a list means the returned items are the same instances whose
            // Background the loop sets.
            var items = viewItems.ToList();
            foreach (var element in items)
            {
                element.Background = Colors.ControlsBackgroundColor();
                add = !add;
            }

            return items;
        }
    }
}
