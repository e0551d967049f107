/*
 * Holds an event's id, timestamp and creation time, without any content.
 */
using System;

namespace VelbeVik.Services.AhEvents
{
    public class AhEventMeta
    {
        public Guid Id { get; set; }
        public long TimeStamp { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
