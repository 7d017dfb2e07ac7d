using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace Calendar
{
    /// <summary>
    /// Reads the primary Google calendar through the Calendar API v3.
    /// </summary>
    public class GoogleCalendarProvider : CalendarProvider
    {
        private const string RedirectUri = "urn:ietf:wg:oauth:2.0:oob";

        public override string AuthUri
        {
            get
            {
                return string.Format("{0}?response_type=code&client_id={1}&redirect_uri={2}&scope={3}", Setting("GoogleAuthUri"), Uri.EscapeDataString(Setting("GoogleClientId")),
                    Uri.EscapeDataString(RedirectUri), Uri.EscapeDataString("https://www.googleapis.com/auth/calendar.readonly"));
            }
        }

        /// <summary>
        /// Returns each day with the titles of its events between DateStartLook and DateEndLook.
        /// With isRefreshToken false the token is a sign-in code, exchanged for tokens whose
        /// refresh token is kept in refreshToken; else it is a saved refresh token.
        /// </summary>
        public Dictionary<DateTime, string> GetCalendarEvents(string token, bool isRefreshToken)
        {
            string client = string.Format("client_id={0}&client_secret={1}", Uri.EscapeDataString(Setting("GoogleClientId")), Uri.EscapeDataString(Setting("GoogleClientSecret")));
            TokenResponse tokens;
            if (isRefreshToken)
            {
                tokens = PostForm(Setting("GoogleTokenUri"), string.Format("{0}&refresh_token={1}&grant_type=refresh_token", client, Uri.EscapeDataString(token)));
            }
            else
            {
                tokens = PostForm(Setting("GoogleTokenUri"), string.Format("{0}&code={1}&redirect_uri={2}&grant_type=authorization_code", client, Uri.EscapeDataString(token), Uri.EscapeDataString(RedirectUri)));
                refreshToken = tokens.refresh_token;
            }

            WebRequest request = WebRequest.Create(string.Format("{0}/calendars/primary/events?singleEvents=true&timeMin={1}&timeMax={2}", Setting("GoogleCalendarUri"), ToUniversalString(DateStartLook), ToUniversalString(DateEndLook)));
            request.Headers.Add("Authorization", "Bearer " + tokens.access_token);
            GoogleEvents calendar = ReadJson<GoogleEvents>(request);

            var events = new Dictionary<DateTime, string>();
            Reminders = new List<Reminder>();
            foreach (GoogleEvent item in calendar.items ?? new List<GoogleEvent>())
            {
                DateTime start = DateTime.Parse(item.start.dateTime ?? item.start.date, CultureInfo.InvariantCulture);
                List<GoogleReminder> reminders = item.reminders != null && item.reminders.overrides != null && item.reminders.overrides.Count > 0 ? item.reminders.overrides : calendar.defaultReminders;
                AddEvent(events, start, item.summary, reminders != null && reminders.Count > 0 ? reminders[0].minutes : (int?)null);
            }
            return events;
        }
    }

    /// <summary>
    /// The Calendar API's list of events; the names are the JSON's own.
    /// </summary>
    public class GoogleEvents
    {
        public List<GoogleEvent> items { get; set; }
        public List<GoogleReminder> defaultReminders { get; set; }
    }

    public class GoogleEvent
    {
        public string summary { get; set; }
        public GoogleEventTime start { get; set; }
        public GoogleEventReminders reminders { get; set; }
    }

    /// <summary>
    /// dateTime for a timed event, date for an all-day one.
    /// </summary>
    public class GoogleEventTime
    {
        public string date { get; set; }
        public string dateTime { get; set; }
    }

    public class GoogleEventReminders
    {
        public List<GoogleReminder> overrides { get; set; }
    }

    public class GoogleReminder
    {
        public int minutes { get; set; }
    }
}
