/*
 * Hosts a browser that takes the user through the calendar provider's sign-in page and closes with
 * a dialog result once the outcome shows up. The constructor picks the provider from the program
 * data's link type and navigates to its sign-in address; every completed navigation is then
 * inspected. On success the token, and on the Microsoft code path also a refresh token, is written
 * into the ProgramData passed in, which the caller reads after ShowDialog returns true.
 */
using Calendar;
using mshtml;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for AuthenticationDialog.xaml
    /// </summary>
    public partial class AuthenticationDialog : Window
    {
        private ProgramData _programData;
        private CalendarProvider _calendarProvider;

        public AuthenticationDialog(ProgramData programData)
        {
            InitializeComponent();
            _programData = programData;
            // Only the Google and Microsoft link types create a provider here.
            if (_programData.CalendarLinkType == CalendarLink.Google)
                _calendarProvider = new GoogleCalendarProvider();
            else if (_programData.CalendarLinkType == CalendarLink.Microsoft)
                _calendarProvider = new MicrosoftCalendarProvider();

            wbAuthenticator.Navigate(_calendarProvider.AuthUri);
			wbAuthenticator.Navigated +=new NavigatedEventHandler(wbAuthenticator_Navigated);
        }

        private void wbAuthenticator_Navigated(object sender,NavigationEventArgs e)
        {
            if (_programData.CalendarLinkType == CalendarLink.Google)
            {
                IHTMLDocument2 document = ((WebBrowser)sender).Document as IHTMLDocument2;
                // Google reports the result in the page title; on success everything after the
                // first '=' in the title is taken as the token.
                if (document.title.Contains("Success code"))
                {
                    _programData.AuthenticationToken = document.title.Substring(document.title.IndexOf('=') + 1);
                    DialogResult = true;
                    this.Close();
                    return;
                }

                if (document.title.Contains("Denied") || document.url.Contains("The%20user%20has%20denied%20access"))
                {
                    DialogResult = false;
                    this.Close();
                    return;
                }
            }
            else if (_programData.CalendarLinkType == CalendarLink.Microsoft)
            {
                // Implicit-flow reply: the fragment starts with '#access_token=', which is 14
                // characters, so those are stripped before splitting off the value.
                if (e.Uri.Fragment.Contains("access_token"))
                {
                    // The fragment holds further form-encoded fields after the token.
                    var token = Uri.UnescapeDataString(e.Uri.Fragment.Remove(0, 14).Split('&')[0]);
                    _programData.AuthenticationToken = token;
                    DialogResult = true;
                    this.Close();
                }

                if (e.Uri.Query.Contains("?code="))
                {
                    // The query begins with '?code=', six characters; the code is the value up to
                    // the next '&'. The provider exchanges it for an access token and a refresh
                    // token, and both are stored.
                    var code = e.Uri.Query.Remove(0, 6).Split('&')[0];
                    TokenResponse tokens = ((MicrosoftCalendarProvider)_calendarProvider).GetTokens(code, false);
                    _programData.AuthenticationToken = tokens.access_token;
                    _programData.RefreshToken = tokens.refresh_token;

                    DialogResult = true;
                    this.Close();
                    return;
                }

                if (e.Uri.Fragment.Contains("access_denied"))
                {
                    DialogResult = false;
                    this.Close();
                }
            }	
        }
    }
}
