/*
 * Tests MicrosoftCalendarProvider against a FakeService on port 48152, which answers each request
 * through a handler given its path and body and records the raw request text. One test covers the
 * authorization-code and refresh-token grants; the other covers grouping events by day and
 * collecting reminders.
 */
using System;
using System.Linq;
using Calendar;
using Xunit;

namespace SideBar.Tests
{
    public class MicrosoftCalendarTests
    {
        [Fact]
        public void GetTokensSendsTheGrantOfCodeOrRefreshToken()
        {
            // The first token pair is returned only for a body with the authorization-code grant
            // for live-code, so the refresh call gets the second pair.
            using (FakeService live = new FakeService(48152, (path, body) => Tuple.Create(200, body.Contains("grant_type=authorization_code&code=live-code")
                ? "{\"access_token\":\"access-1\",\"refresh_token\":\"refresh-1\"}"
                : "{\"access_token\":\"access-2\",\"refresh_token\":\"refresh-2\"}")))
            {
                var provider = new MicrosoftCalendarProvider();
                TokenResponse signedIn = provider.GetTokens("live-code", false);
                TokenResponse refreshed = provider.GetTokens("refresh-1", true);

                Assert.Equal("access-1", signedIn.access_token);
                Assert.Equal("refresh-1", signedIn.refresh_token);
                Assert.Equal("access-2", refreshed.access_token);
                Assert.Equal("refresh-2", refreshed.refresh_token);
                // Requests[1] is the refresh call, whose text must also carry the client
                // credentials and the refresh grant.
                Assert.StartsWith("POST /oauth20_token.srf", live.Requests[1]);
                Assert.Contains("client_id=live-client&client_secret=live-secret", live.Requests[1]);
                Assert.Contains("grant_type=refresh_token&refresh_token=refresh-1", live.Requests[1]);
            }
        }

        [Fact]
        public void EventsComeBackKeyedByTheirDay()
        {
            DateTime day = DateTime.Today.AddDays(2);
            // Both events fall on the same day, at 10:00 and 16:00, with offset timestamps; only
            // the first has a reminder time, so exactly one reminder is expected.
            string events = "{\"data\":[{\"name\":\"Meeting\",\"start_time\":\"" + day.AddHours(10).ToString("yyyy-MM-dd'T'HH:mm:sszzz") + "\",\"reminder_time\":15},"
                + "{\"name\":\"Call\",\"start_time\":\"" + day.AddHours(16).ToString("yyyy-MM-dd'T'HH:mm:sszzz") + "\",\"reminder_time\":null}]}";
            using (FakeService live = new FakeService(48152, (path, body) => Tuple.Create(path == "/v5.0/me/events" ? 200 : 404, events)))
            {
                var provider = new MicrosoftCalendarProvider();
                var dict = provider.GetCalendarEvents("access-1", true);

                // The two names join with a newline under one key, the day at midnight.
                Assert.Equal("Meeting" + Environment.NewLine + "Call", dict.Single().Value);
                Assert.Equal(day, dict.Single().Key);
                Assert.Contains("access_token=access-1", live.Requests.Single());
                Assert.Equal(day.AddHours(10), provider.Reminders.Single().Date);
            }
        }
    }
}
