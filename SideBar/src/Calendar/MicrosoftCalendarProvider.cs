using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace Calendar
{
    /// <summary>
    /// Reads the Microsoft account's calendar through the Live REST API.
    /// </summary>
    public class MicrosoftCalendarProvider : CalendarProvider
    {
        /// <summary>
        /// The desktop page that the sign-in redirects to with ?code= in its address.
        /// </summary>
        private const string RedirectUri = "https://login.live.com/oauth20_desktop.srf";

        public override string AuthUri
        {
            get
            {
                return string.Format("{0}?client_id={1}&scope={2}&response_type=code&redirect_uri={3}", Setting("MicrosoftAuthUri"), Uri.EscapeDataString(Setting("MicrosoftClientId")),
                    Uri.EscapeDataString("wl.calendars wl.offline_access"), Uri.EscapeDataString(RedirectUri));
            }
        }

        /// <summary>
        /// Exchanges a sign-in code, or with isRefreshToken a refresh token, for new tokens.
        /// </summary>
        public TokenResponse GetTokens(string codeOrRefreshToken, bool isRefreshToken)
        {
            string form = string.Format("client_id={0}&client_secret={1}&redirect_uri={2}", Uri.EscapeDataString(Setting("MicrosoftClientId")), Uri.EscapeDataString(Setting("MicrosoftClientSecret")), Uri.EscapeDataString(RedirectUri));
            if (isRefreshToken)
            {
                form += "&grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(codeOrRefreshToken);
            }
            else
            {
                form += "&grant_type=authorization_code&code=" + Uri.EscapeDataString(codeOrRefreshToken);
            }
            return PostForm(Setting("MicrosoftTokenUri"), form);
        }

        /// <summary>
        /// Returns each day with the titles of its events between DateStartLook and DateEndLook.
        /// The token is an access token, whether saved or just signed in for.
        /// </summary>
        public Dictionary<DateTime, string> GetCalendarEvents(string accessToken, bool savedToken)
        {
            WebRequest request = WebRequest.Create(string.Format("{0}/me/events?start_time={1}&end_time={2}&access_token={3}", Setting("MicrosoftCalendarUri"), ToUniversalString(DateStartLook), ToUniversalString(DateEndLook), Uri.EscapeDataString(accessToken)));
            LiveEvents calendar = ReadJson<LiveEvents>(request);

            var events = new Dictionary<DateTime, string>();
            Reminders = new List<Reminder>();
            foreach (LiveEvent item in calendar.data ?? new List<LiveEvent>())
            {
                AddEvent(events, DateTime.Parse(item.start_time, CultureInfo.InvariantCulture), item.name, item.reminder_time);
            }
            return events;
        }
    }

    /// <summary>
    /// The Live REST API's list of events; the names are the JSON's own.
    /// </summary>
    public class LiveEvents
    {
        public List<LiveEvent> data { get; set; }
    }

    /// <summary>
    /// reminder_time is the minutes before the start, or null for no reminder.
    /// </summary>
    public class LiveEvent
    {
        public string name { get; set; }
        public string start_time { get; set; }
        public int? reminder_time { get; set; }
    }
}
