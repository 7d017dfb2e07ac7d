/*
 * Adds four appointments to the Outlook calendar items: two on one day inside the window from
 * CalendarProvider.DateStartLook to DateEndLook, one before it and one after it. It then checks
 * that OutlookCalendarEvents returns only that day, with the two subjects joined by a newline.
 */
using System;
using Calendar;
using Xunit;

namespace SideBar.Tests
{
    public class OutlookTests
    {
        [Fact]
        public void AppointmentsInsideTheWindowAreReturned()
        {
            DateTime start = CalendarProvider.DateStartLook;
            Outlook.Application.Calendar.Items.Add(new Outlook.AppointmentItem { Start = start.AddDays(2).AddHours(9), Subject = "Dentist" });
            Outlook.Application.Calendar.Items.Add(new Outlook.AppointmentItem { Start = start.AddDays(2).AddHours(15), Subject = "Review" });
            Outlook.Application.Calendar.Items.Add(new Outlook.AppointmentItem { Start = start.AddDays(-3), Subject = "Before" });
            Outlook.Application.Calendar.Items.Add(new Outlook.AppointmentItem { Start = CalendarProvider.DateEndLook.AddDays(1), Subject = "After" });

            var events = new OutlookCalendarEvents().GetCalendarEvents();

            Assert.Single(events);
            Assert.Equal("Dentist" + Environment.NewLine + "Review", events[start.AddDays(2)]);
        }
    }
}
