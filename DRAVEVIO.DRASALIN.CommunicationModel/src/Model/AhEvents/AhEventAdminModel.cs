/*
 * Admin-side event record holding an enable flag, a creation time, optional start and end dates, a
 * country list and per-language names as AhEventNameModel entries; both dates are nullable, so
 * either can be absent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.AhEvents
{
    [ExcludeFromCodeCoverage]
    public class AhEventAdminModel
    {
        public Guid EventId { get; set; }

        public bool IsEnabled { get; set; }

        public DateTime CratedAt { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public IEnumerable<string> Countries { get; set; }

        public IEnumerable<AhEventNameModel> Names { get; set; }
    }
}
