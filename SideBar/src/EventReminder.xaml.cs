/*
 * Pops up a reminder window for one calendar event and binds to itself so the XAML can reach the
 * reminder and the program data. The hyperlink opens the linked provider's web calendar in
 * Internet Explorer, and the close button just closes the window.
 */
using Calendar;
using System.Diagnostics;
using System.Windows;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for EventReminder.xaml
    /// </summary>
    public partial class EventReminder : Window
    {
        private ProgramData _programData { get; set; }
        public ProgramData ProgramData { get { return _programData; } set { _programData = value; } }
        private Reminder _eventReminder { get; set; }
        public Reminder Reminder { get { return _eventReminder; } set { _eventReminder = value; } }

        public EventReminder(Reminder eventReminder, ProgramData programData)
        {
            InitializeComponent();
            ProgramData = programData;
            Reminder = eventReminder;

            this.DataContext = this;
        }

        private void hyperCalendar_Click(object sender, RoutedEventArgs e)
        {
            string s = null;

            switch (_programData.CalendarLinkType)
            {
                case CalendarLink.Google:
                    // Google's link opens the day view for the reminder's date written as
                    // yyyyMMdd; Microsoft's opens a fixed day view that carries no date.
                    s = string.Format("https://www.google.com/calendar/render?date={0}&mode=day", Reminder.Date.ToString("yyyyMMdd"));
                    break;

                case CalendarLink.Microsoft:
                    s = "https://www.calendar.live.com/calendar/calendar.aspx?rru=day";
                    break;
            }

            // Other link types, such as Outlook, build no address, so clicking opens nothing.
            if (s != null)
                Process.Start("IEXPLORE.EXE", s);
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
