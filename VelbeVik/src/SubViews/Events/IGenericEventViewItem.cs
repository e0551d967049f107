/*
 * Read-only event data: id, start and end dates, and text. Only CountryName can be set.
 */
using System;

namespace VelbeVik.SubViews.Events
{
    public interface IGenericEventViewItem
    {
        string ElementId { get; }
        DateTime StartDate { get; }
        DateTime EndDate { get; }
        string Text { get; }
        string CountryName { get; set; }
    }
}
