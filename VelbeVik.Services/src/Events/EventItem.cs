/*
 * Maps one downloaded event to a row of the Events table. The primary key is the event's own Id,
 * so each row keeps the server's identity for that event.
 */
using System;
using SQLite;

namespace VelbeVik.Services.Events
{
    /// <summary>
    /// An event as the update job downloads it ({version}/events/{language}). Country holds
    /// comma-separated codes, "00" for every country.
    /// </summary>
    [Table("Events")]
    public class EventItem
    {
        /// <summary>
        /// Not AutoIncrement: every row must be given its Id before it is stored.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public string LeadText { get; set; }

        public string Details { get; set; }

        public string Url { get; set; }

        public string OrganizerUrl { get; set; }

        public string Industry { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Country { get; set; }

        public string City { get; set; }

        public bool IsInternal { get; set; }

        public string LocationDescription { get; set; }

        public string LocationStreetAddress { get; set; }

        public string LocationAddressRegion { get; set; }

        public string LocationCountry { get; set; }
    }
}
