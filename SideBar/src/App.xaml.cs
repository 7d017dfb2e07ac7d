/*
 * Hooks two application-wide handlers. When an exception on the UI thread goes unhandled, it is
 * logged, and the user may send the stack trace by email. On exit, the shared settings are saved.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using Logger;
using System.Web;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            this.Exit += new ExitEventHandler(App_Exit);
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // A failure inside logging is swallowed, so the report prompt is still shown.
                LoggerWrapper.LogFatal(this.GetType(), "Unhandled exception occured in SideBar.", e.Exception);
            }
            catch { }
            
            // e.Handled is left false, so after this handler returns WPF still treats the
            // exception as unhandled.
            if (MessageBoxResult.Yes == MessageBox.Show("An unhandled exception occured. Would you like to report the error?", "Sorry", MessageBoxButton.YesNo, MessageBoxImage.Warning))
            {
                string body = e.Exception.ToString();
                // The trace is URL-encoded to fit in the mailto query, with spaces as %20, since
                // mail clients do not read '+' as a space, and is then HTML-encoded.
                body = HttpUtility.UrlEncode(body).Replace("+", "%20");
                body = HttpUtility.HtmlEncode(body);
                // Starting a mailto address hands it to the system's default mail handler.
                Process.Start(String.Format("mailto:help@desk.example?subject=SideBar Unhandled Error&Content-Type=text/html&body={0}", body));
            }
        }

        void App_Exit(object sender, ExitEventArgs e)
        {
            // Saves the settings held in MainWindow's static _programData.
            SideBar_v2._0.MainWindow._programData.Serialize();
        }
    }
}
