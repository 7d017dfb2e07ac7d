/*
 * Loads calendar events from the linked provider into a date-to-text map that the calendar's value
 * converter reads, and schedules a reminder window for each event reminder. SetCalendarEvents
 * picks Google, Microsoft or Outlook by link type; the online paths try stored tokens first and
 * fall back to a modal sign-in dialog, which writes new tokens into ProgramData. Reminder timers
 * are System.Timers timers, so they fire off the UI thread: a shared lock guards the timer list,
 * and the reminder window is shown through the application dispatcher. ClearCalendarData drops the
 * tokens, the map and the pending timers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using Calendar;
using System.Timers;
using System.Linq;

namespace SideBar_v2._0
{
    public class CalendarEventController
    {
        /// <summary>
        /// _eventTimers holds the running reminder timers; _reminders holds the reminders not yet
        /// shown, matched to their timer by delay.
        /// </summary>
        static public List<Timer> _eventTimers;
        static public List<Reminder> _reminders;
        static private readonly object _timersLock = new object();

        static public void SetCalendarEvents(ProgramData programData, System.Windows.Controls.Calendar calendar)
        {
            switch (programData.CalendarLinkType)
            {
                case CalendarLink.Google:
                    GetGoogleCalendarEvents(programData, calendar);
                    break;

                case CalendarLink.Microsoft:
                    GetMicrosoftCalendarEvents(programData, calendar);
                    break;

                case CalendarLink.Outlook:
                    GetOutlookCalendarEvents(programData, calendar);
                    break;
            }

            // Setting DisplayDate away and back makes the calendar's day cells pick up the new
            // map; Send priority runs this ahead of other queued dispatcher work.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
            {
                var dt = calendar.DisplayDate;
                calendar.DisplayDate = DateTime.MinValue;
                calendar.DisplayDate = dt;
            }));
        }

        private static void GetOutlookCalendarEvents(ProgramData programData, System.Windows.Controls.Calendar calendar)
        {
            var outlook = new OutlookCalendarEvents();
            CalendarEventConverter.dict = outlook.GetCalendarEvents();
        }

        static public void ClearCalendarData(ProgramData programData)
        {
            programData.AuthenticationToken = null;
            programData.RefreshToken = null;
            CalendarEventConverter.dict = null;
            DisposeOfReminderTimers();
        }

        private static void GetMicrosoftCalendarEvents(ProgramData programData, System.Windows.Controls.Calendar calendar)
        {
            var calendarEvents = new MicrosoftCalendarProvider();
            // Without an access token the user signs in first. Otherwise the stored token is
            // tried, then a refresh-token exchange, and the sign-in dialog opens only if both
            // throw.
            if (string.IsNullOrEmpty(programData.AuthenticationToken))
                AuthAndGetMicrosoftCalendarEvents(programData, calendar, calendarEvents);
            else
            {
                try
                {
                    CalendarEventConverter.dict = calendarEvents.GetCalendarEvents(programData.AuthenticationToken, true);
                    CreateCalendarReminders(calendarEvents.Reminders);
                }
                catch
                {
                    try
                    {
                        // Both stored tokens are overwritten with the refreshed pair before the
                        // events are fetched again.
                        TokenResponse tokens = calendarEvents.GetTokens(programData.RefreshToken, true);
                        programData.RefreshToken = tokens.refresh_token;
                        programData.AuthenticationToken = tokens.access_token;
                        CalendarEventConverter.dict = calendarEvents.GetCalendarEvents(programData.AuthenticationToken, true);
                        CreateCalendarReminders(calendarEvents.Reminders);
                    }
                    catch
                    {
                        AuthAndGetMicrosoftCalendarEvents(programData, calendar, calendarEvents);
                    }
                }
            }
        }

        private static void AuthAndGetMicrosoftCalendarEvents(ProgramData programData, System.Windows.Controls.Calendar calendar, MicrosoftCalendarProvider calendarEvents)
        {
            var authWindow = new AuthenticationDialog(programData);
            authWindow.Topmost = true;
            authWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            var dialogResult = authWindow.ShowDialog();
            // Only a successful sign-in fetches events; a declined or closed dialog leaves the map
            // unchanged.
            if (dialogResult.Value)
            {
                CalendarEventConverter.dict = calendarEvents.GetCalendarEvents(programData.AuthenticationToken, false);
                CreateCalendarReminders(calendarEvents.Reminders);
            }
        }

        private static void GetGoogleCalendarEvents(ProgramData programData, System.Windows.Controls.Calendar calendar)
        {
            if (string.IsNullOrEmpty(programData.RefreshToken)) // No token; authenticate user
                AuthAndGetGoogleCalendarEvents(programData, calendar);
            else // Authentication tokens exists
            {
                var calendarEvents = new GoogleCalendarProvider();
                try
                {
                    // On this path the stored refresh token is handed to the provider with the
                    // flag set to true, while after sign-in the access token is passed with false.
                    CalendarEventConverter.dict = calendarEvents.GetCalendarEvents(programData.RefreshToken, true);
                    CreateCalendarReminders(calendarEvents.Reminders);
                }
                catch (Exception)
                {
                    AuthAndGetGoogleCalendarEvents(programData, calendar); // Token not valid, but has a refresh token; properly re-authenticate
                }
            }
        }

        private static void AuthAndGetGoogleCalendarEvents(ProgramData programData, System.Windows.Controls.Calendar calendar)
        {
            var authWindow = new AuthenticationDialog(programData);
            authWindow.Topmost = true;
            authWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            var dialogResult = authWindow.ShowDialog();
            if (dialogResult.Value)
            {
                var calendarEvents = new GoogleCalendarProvider();
                CalendarEventConverter.dict = calendarEvents.GetCalendarEvents(programData.AuthenticationToken, false);
                CreateCalendarReminders(calendarEvents.Reminders);
                // The refresh token from the sign-in exchange comes from a static field on the
                // provider and is copied into ProgramData so later loads take the stored-token
                // path.
                programData.RefreshToken = CalendarProvider.refreshToken;
            }
        }

        private static void CreateCalendarReminders(List<Reminder> reminders)
        {
            // Timers from a previous load are disposed first so their reminders do not fire as
            // well. A null or empty list leaves _eventTimers and _reminders as they were.
            DisposeOfReminderTimers();
            lock (_timersLock)
            {
                if (reminders != null && reminders.Count > 0)
                {
                    _eventTimers = new List<Timer>();
                    _reminders = reminders;

                    foreach (var reminder in reminders)
                    {
                        try
                        {
                            // The interval is reminder.Delay in milliseconds; the Timer
                            // constructor throws for an interval of zero or less, or one beyond
                            // Int32.MaxValue, and such reminders are skipped silently.
                            Timer t = new Timer(reminder.Delay);
                            t.Elapsed += t_Elapsed;
                            t.Start();
                            _eventTimers.Add(t);
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        private static void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The interval is read before Dispose because it is the key for finding the matching
            // reminder; disposing at once makes the timer fire only once even though AutoReset is
            // on by default.
            double timerInterval = ((Timer)sender).Interval;
            ((Timer)sender).Dispose();
            lock (_timersLock)
                _eventTimers.Remove((Timer)sender);
            // Invoke moves to the UI thread, where the window must be created and where _reminders
            // is changed.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Reminders may share a delay: each timer takes the next one and removes it.
                var r = _reminders.First(s => s.Delay == timerInterval);
                _reminders.Remove(r);
                var reminder = new EventReminder(r, MainWindow._programData);
                reminder.Show();
            }));
        }

        private static void DisposeOfReminderTimers()
        {
            lock (_timersLock)
            {
                // The timers are disposed but the list is kept; CreateCalendarReminders replaces
                // it when new reminders arrive.
                if (_eventTimers != null)
                {
                    foreach (var timer in _eventTimers)
                    {
                        timer.Dispose();
                    }
                }
            }
        }
    }

	public class CalendarEventConverter : IValueConverter
	{
		/// <summary>
		/// Static map from date to event text, replaced whole by the loaders above and set to null
		/// by ClearCalendarData.
		/// </summary>
		public static Dictionary<DateTime, string> dict;

        static CalendarEventConverter()
		{
			dict = new Dictionary<DateTime, string>();
		}
		/// <summary>
		/// Returns the event text for a bound date, or null when the map is null, the value is not
		/// a DateTime, or no entry exists; the lookup needs an exact DateTime match, time part
		/// included.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string eventText = null;
			if (dict != null)
			{
				try
				{
					if (!dict.TryGetValue((DateTime)value, out eventText))
						eventText = null;
				}
				catch
				{
					eventText = null;
				}
			}
			return eventText;
		}

		/// <summary>
		/// One-way only: converting back always yields null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
