using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SideBar_v2._0.Utility
{
    /// <summary>
    /// Shows the wait cursor while the UI thread is busy.
    /// </summary>
    public static class UIServices
    {
        private static bool _isBusy;

        /// <summary>
        /// Shows the wait cursor until the dispatcher next goes idle, that is, until the work that
        /// follows this call on the UI thread has finished.
        /// </summary>
        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        private static void SetBusyState(bool busy)
        {
            if (busy == _isBusy)
            {
                return;
            }

            _isBusy = busy;
            Mouse.OverrideCursor = busy ? Cursors.Wait : null;

            if (_isBusy)
            {
                new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
            }
        }

        private static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            SetBusyState(false);
        }
    }
}
