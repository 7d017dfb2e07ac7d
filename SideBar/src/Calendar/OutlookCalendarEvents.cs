using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;

namespace Calendar
{
    /// <summary>
    /// Reads the default calendar of the user's Outlook by late binding.
    /// </summary>
    public class OutlookCalendarEvents
    {
        /// <summary>
        /// The number of Outlook's default calendar folder (olFolderCalendar).
        /// </summary>
        private const int CalendarFolder = 9;

        /// <summary>
        /// Returns each day with the subjects of its appointments between DateStartLook and
        /// DateEndLook, one per line.
        /// </summary>
        public Dictionary<DateTime, string> GetCalendarEvents()
        {
            dynamic outlook = Interaction.CreateObject("Outlook.Application");
            var events = new Dictionary<DateTime, string>();
            foreach (dynamic appointment in outlook.GetNamespace("MAPI").GetDefaultFolder(CalendarFolder).Items)
            {
                DateTime start = appointment.Start;
                if (start >= CalendarProvider.DateStartLook && start < CalendarProvider.DateEndLook)
                {
                    CalendarProvider.AddTitle(events, start, appointment.Subject);
                }
            }
            return events;
        }
    }
}
