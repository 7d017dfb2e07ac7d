using System;

namespace Calendar
{
    /// <summary>
    /// A reminder of an event: Delay is the milliseconds from its reading until it is due, and
    /// Date the event's start.
    /// </summary>
    public class Reminder
    {
        public double Delay { get; set; }

        public DateTime Date { get; set; }
    }
}
