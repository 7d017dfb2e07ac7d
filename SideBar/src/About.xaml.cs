/*
 * Shows program information: binds to the shared program data held on MainWindow, puts the current
 * Windows account name in the license field and shows the assembly version. Closing disposes the
 * embedded browser before the base handler runs.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            this.DataContext = MainWindow._programData;
            txtLicense.Text = WindowsIdentity.GetCurrent().Name;

            // Cuts the assembly path at its last backslash to get its folder, then appends the
            // page name so the button page loads from disk next to the executable.
            webBrowser.Source = new Uri(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\")) + "/PaypalButton.html");

            txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

		private void lblEmail_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Process.Start("mailto:support@feedback.example?subject=SideBar User Feedback");
		}

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            webBrowser.Dispose();
            webBrowser = null;
            base.OnClosing(e);
        }
    }
}
