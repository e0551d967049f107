/*
 * Plain data holder for one lifecycle entry: descriptive strings, two nullable dates, current and
 * historical LifecycleState sequences and a status text. It has no logic, so nothing here keeps
 * CurrentStatusText consistent with the dates or ranges; whoever fills the object must keep them
 * in step.
 */
using System;
using System.Collections.Generic;

namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleItem
    {
        public string ProductLine { get; set; }
        public string ProductRange { get; set; }
        public string Standard { get; set; }
        public string Family { get; set; }
        public string MainType { get; set; }
        public string UnitOrDetails { get; set; }
        public string Comments { get; set; }

        public DateTime? EndOfProduction { get; set; }
        public DateTime? LasyBuy { get; set; }
        public string NewProduct { get; set; }
        public string ServiceSolutions { get; set; }

        public IEnumerable<LifecycleState> Ranges { get; set; }
        public IEnumerable<LifecycleState> HistoricalRanges { get; set; }

        public string CurrentStatusText { get; set; }
    }
}
