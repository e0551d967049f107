/*
 * Pairs a half-year sample date with the lifecycle status in force for it; the parameterless
 * constructor supports initializer syntax.
 */
using System;

namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleState
    {
        public DateTime StartDate { get; set; }
        public LifecycleStatus Status { get; set; }

        public LifecycleState()
        {
        }

        public LifecycleState(DateTime startDate, LifecycleStatus status)
        {
            StartDate = startDate;
            Status = status;
        }
    }
}
