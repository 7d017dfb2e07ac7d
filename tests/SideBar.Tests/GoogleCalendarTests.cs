/*
 * Runs GoogleCalendarProvider against a FakeService on port 48151 that plays both the token
 * endpoint (/token) and the events endpoint; the asserted request paths show that the tests expect
 * the app settings to point there. The tests cover the sign-in code exchange, a refused token, and
 * how reminders are chosen and timed. CalendarProvider.refreshToken, DateStartLook and DateEndLook
 * are static, so the values asserted here are the ones shared by the whole process.
 */
using System;
using System.Linq;
using System.Net;
using Calendar;
using Xunit;

namespace SideBar.Tests
{
    public class GoogleCalendarTests
    {
        private static string Time(DateTime local)
        {
            // Local time with its offset, for example 2024-05-03T09:00:00+02:00; DateTime.Parse
            // turns it back into the same local time, so the keys match day and day plus one.
            // Seconds are the finest unit kept.
            return local.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
        }

        private static FakeService Google(string events)
        {
            return new FakeService(48151, (path, body) =>
            {
                if (path == "/token")
                {
                    // Only the sign-in code exchange or the refresh of saved-refresh gets tokens;
                    // the & after sign-in-code stops a longer code from matching. Anything else
                    // gets 400, which GetResponse turns into a WebException.
                    return body.Contains("code=sign-in-code&") && body.Contains("grant_type=authorization_code") || body.Contains("refresh_token=saved-refresh&grant_type=refresh_token")
                        ? Tuple.Create(200, "{\"access_token\":\"access-1\",\"refresh_token\":\"refresh-1\",\"expires_in\":3600}")
                        : Tuple.Create(400, "{\"error\":\"invalid_grant\"}");
                }
                // Every other path, the events read included, gets the given JSON whatever the
                // request.
                return Tuple.Create(200, events);
            });
        }

        [Fact]
        public void SignInCodeGivesTheEventsByDayAndKeepsTheRefreshToken()
        {
            // Three days after the first of the month at midnight, so well inside the forty-day
            // window.
            DateTime day = CalendarProvider.DateStartLook.AddDays(3);
            string events = "{\"items\":[{\"summary\":\"Standup\",\"start\":{\"dateTime\":\"" + Time(day.AddHours(9)) + "\"}},"
                + "{\"summary\":\"Lunch\",\"start\":{\"dateTime\":\"" + Time(day.AddHours(12)) + "\"}},"
                + "{\"summary\":\"Holiday\",\"start\":{\"date\":\"" + day.AddDays(1).ToString("yyyy-MM-dd") + "\"}}]}";
            using (FakeService google = Google(events))
            {
                var dict = new GoogleCalendarProvider().GetCalendarEvents("sign-in-code", false);

                // Standup and Lunch share one day's key and the all-day Holiday, read from its
                // date alone, makes the second.
                Assert.Equal(2, dict.Count);
                Assert.Equal("Standup" + Environment.NewLine + "Lunch", dict[day]);
                Assert.Equal("Holiday", dict[day.AddDays(1)]);
                Assert.Equal("refresh-1", CalendarProvider.refreshToken);
                // The other recorded request is the POST to /token, so exactly one GET is the
                // events read.
                string read = google.Requests.Single(r => r.StartsWith("GET "));
                Assert.StartsWith("GET /calendar/v3/calendars/primary/events?", read);
                Assert.Contains("timeMin=" + Uri.EscapeDataString(CalendarProvider.DateStartLook.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")), read);
                Assert.Contains("timeMax=" + Uri.EscapeDataString(CalendarProvider.DateEndLook.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")), read);
                // The spaces around it match the Authorization field between the path and the
                // empty body of the recorded line.
                Assert.Contains(" Bearer access-1 ", read);
            }
        }

        [Fact]
        public void RefusedTokenThrows()
        {
            using (Google("{\"items\":[]}"))
            {
                // revoked-refresh matches neither accepted form, so the token POST is answered 400
                // and the exception comes before any events are read.
                Assert.Throws<WebException>(() => new GoogleCalendarProvider().GetCalendarEvents("revoked-refresh", true));
            }
        }

        [Fact]
        public void FutureEventsGetRemindersByTheirOwnOrTheDefaultMinutes()
        {
            DateTime now = DateTime.Now;
            // Own uses its override of 30 minutes: due at now plus 1.5 h, a delay of about
            // 5,400,000 ms. Default has no overrides, so the calendar's 10 minutes apply: due at
            // now plus 4 h 50 min. Past also falls back to 10 minutes, but its reminder time has
            // gone, so it gets none and the count is 2.
            DateTime soon = now.AddHours(2), later = now.AddHours(5), past = now.AddHours(-1);
            string events = "{\"defaultReminders\":[{\"method\":\"popup\",\"minutes\":10}],\"items\":["
                + "{\"summary\":\"Own\",\"start\":{\"dateTime\":\"" + Time(soon) + "\"},\"reminders\":{\"useDefault\":false,\"overrides\":[{\"method\":\"popup\",\"minutes\":30}]}},"
                + "{\"summary\":\"Default\",\"start\":{\"dateTime\":\"" + Time(later) + "\"},\"reminders\":{\"useDefault\":true}},"
                + "{\"summary\":\"Past\",\"start\":{\"dateTime\":\"" + Time(past) + "\"}}]}";
            using (Google(events))
            {
                var provider = new GoogleCalendarProvider();
                provider.GetCalendarEvents("saved-refresh", true);

                Assert.Equal(2, provider.Reminders.Count);
                Assert.Equal(Time(soon), Time(provider.Reminders[0].Date));
                // The provider measures from its own later DateTime.Now, so its delay is slightly
                // smaller than this one; five seconds allows for the run.
                Assert.InRange(provider.Reminders[0].Delay, (soon.AddMinutes(-30) - now).TotalMilliseconds - 5000, (soon.AddMinutes(-30) - now).TotalMilliseconds);
                Assert.InRange(provider.Reminders[1].Delay, (later.AddMinutes(-10) - now).TotalMilliseconds - 5000, (later.AddMinutes(-10) - now).TotalMilliseconds);
            }
        }
    }
}
