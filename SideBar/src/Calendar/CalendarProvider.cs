using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Calendar
{
    /// <summary>
    /// The base of the web calendars: the dates whose events are read, the reminders of the last
    /// read, and the HTTP and JSON work that the providers share.
    /// </summary>
    public abstract class CalendarProvider
    {
        /// <summary>
        /// The refresh token that the last sign-in code was exchanged for.
        /// </summary>
        public static string refreshToken;

        /// <summary>
        /// Events are read from DateStartLook up to DateEndLook; at start, the first of the current
        /// month to forty days on. MainWindow moves both with the displayed month.
        /// </summary>
        public static DateTime DateStartLook = DateTime.Today.AddDays(1 - DateTime.Today.Day);
        public static DateTime DateEndLook = DateStartLook.AddDays(40);

        /// <summary>
        /// The sign-in page that AuthenticationDialog shows.
        /// </summary>
        public abstract string AuthUri { get; }

        /// <summary>
        /// The reminders still ahead among the events of the last GetCalendarEvents.
        /// </summary>
        public List<Reminder> Reminders { get; protected set; }

        protected static string Setting(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }

        /// <summary>
        /// Sends the request and reads its JSON answer; a refused request throws a WebException.
        /// </summary>
        protected static T ReadJson<T>(WebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }

        /// <summary>
        /// Posts the fields as a form to an OAuth token endpoint and reads the tokens it answers.
        /// </summary>
        protected static TokenResponse PostForm(string uri, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes(form);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return ReadJson<TokenResponse>(request);
        }

        /// <summary>
        /// Adds the title to the event's day, one title per line.
        /// </summary>
        internal static void AddTitle(Dictionary<DateTime, string> events, DateTime start, string title)
        {
            string titles;
            events[start.Date] = events.TryGetValue(start.Date, out titles) ? titles + Environment.NewLine + title : title;
        }

        /// <summary>
        /// Adds the event's title to its day, and a reminder for it when the reminder's time, the
        /// given minutes before the start, is still ahead.
        /// </summary>
        protected void AddEvent(Dictionary<DateTime, string> events, DateTime start, string title, int? reminderMinutes)
        {
            AddTitle(events, start, title);
            if (reminderMinutes.HasValue)
            {
                double delay = (start.AddMinutes(-reminderMinutes.Value) - DateTime.Now).TotalMilliseconds;
                if (delay > 0)
                {
                    Reminders.Add(new Reminder() { Date = start, Delay = delay });
                }
            }
        }

        protected static string ToUniversalString(DateTime date)
        {
            return Uri.EscapeDataString(date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));
        }
    }
}
