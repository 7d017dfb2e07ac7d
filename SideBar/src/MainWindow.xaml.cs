/*
 * A sidebar window that docks to the left or right edge of the desktop, tucks itself away when the
 * mouse leaves and slides back out after the mouse rests on it for half a second. One shared
 * ProgramData instance holds the settings and lists. It is bound as the DataContext and handed to
 * every editor window, which opens only when no window of the same type is already open. A
 * six-hour timer, also fired once at startup, runs the update check and reloads calendar events.
 * Stock and energy prices are fetched only when their group titles are clicked, by pulling fields
 * out of the raw response text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SideBar_v2._0.Utility;
using Action = System.Action;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using Screen = System.Windows.Forms.Screen;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using StackPanel = System.Windows.Controls.StackPanel;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Set on mouse enter and cleared only when the mouse leaves while no other window is open;
        /// the reveal timer reads it to decide whether the pointer stayed long enough to show the
        /// bar.
        /// </summary>
        private bool _mouseInWindow;
        /// <summary>
        /// Guards the hide branch of ToggleDisplay so repeated hide requests leave the window
        /// alone; it is reset every time the bar is shown.
        /// </summary>
        private bool _hidden;
        /// <summary>
        /// Reveal delay: started on mouse enter and stopped inside its own Elapsed handler, so each
        /// entry produces at most one tick.
        /// </summary>
        private readonly Timer _timer = new Timer(500);
        /// <summary>
        /// 21600000 ms is six hours; each tick repeats the update check and the calendar refresh.
        /// </summary>
        private readonly Timer _calendarTimer = new Timer(21600000);
        /// <summary>
        /// Shared by every window this class opens and bound as the DataContext, so edits made in
        /// those windows show up here through bindings.
        /// </summary>
        public static ProgramData _programData;

        public MainWindow()
        {
            InitializeComponent();

            // Only the top-left corner is fixed here; ToggleDisplay then sets the final width,
            // left edge and height.
            Top = 0.0;
            Left = 0.0;
            
            _timer.Elapsed += _timer_Elapsed;
            // Must exist before ToggleDisplay runs, which reads PinOpen and DockRightSide and
            // writes GroupItemsMaxHeight.
            _programData = ProgramData.CreateProgramData();
            DataContext = _programData;

            // A restored pinned state shows the bar fully and sets the pin button to match,
            // because btnPin_Click decides the state from the ToolTip text rather than from
            // PinOpen.
            if (_programData.PinOpen)
            {
                ToggleDisplay(false);
                btnPin.Style = ((Style)FindResource("UnPinButton"));
                btnPin.ToolTip = "Click to un-pin";
            }
            else
            {
                ToggleDisplay(true);
            }

            // Wired here, not in XAML: Minimum="1" moves the slider's value while the XAML loads,
            // before _programData is set.
            sliderOpacity.ValueChanged += sliderOpacity_ValueChanged;
            // Runs after the first ToggleDisplay. Setting sliderOpacity.Value at its end fires the
            // handler wired just above whenever the value changes, which refreshes txtPercent.
            SetProgramDefaults();

            _calendarTimer.Elapsed += _calendarTimer_Elapsed;
            // Calling the handler directly makes the update check and the calendar load happen at
            // startup instead of six hours later. SetProgramDefaults has already given
            // CheckForUpdates a value, which the handler's .Value requires.
            _calendarTimer.Start();
            _calendarTimer_Elapsed(this, null);
        }
        

        #region  "Button click events"

        /// <summary>
        /// Settings receives both the shared data and this window.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(Settings)))
            {
                Settings settingsPage = new Settings(_programData, this);
                settingsPage.Show();
            }
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(About)))
            {
                About about = new About();
                about.Show();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Handled stops the click from bubbling further after shutdown is requested.
            Application.Current.Shutdown();
            e.Handled = true;
        }

        private void btnPin_Click(object sender, RoutedEventArgs e)
        {
            // The current state is read from the ToolTip string, so these texts must match the
            // constructor's exactly. Pinning only sets the flag: the bar stays where it is, and
            // later hide requests are skipped while PinOpen is true.
            Button btnSender = (sender as Button);
            if (btnSender.ToolTip.Equals("Click to pin open"))
            {
                _programData.PinOpen = true;
                btnSender.Style = ((Style)FindResource("UnPinButton"));
                btnSender.ToolTip = "Click to un-pin";
            }
            else
            {
                _programData.PinOpen = false;
                btnSender.ToolTip = "Click to pin open";
                btnSender.Style = ((Style)FindResource("PinButton"));
            }
            e.Handled = true;
        }

        #endregion


        #region Image Mouse Events

        /// <summary>
        /// Image counterparts of the button handlers above, with the same one-window-per-type rule.
        /// </summary>
        private void imgGearButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(Settings)))
            {
                Settings settingsPage = new Settings(_programData, this);
                settingsPage.Show();
            }
        }

        private void imgAboutButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(About)))
            {
                About about = new About();
                about.Show();
            }
        }

        private void imgCloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Application.Current.Shutdown();
            e.Handled = true;
        }

        private void imgPinButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image imgSender = (sender as Image);
            if (imgSender.ToolTip.Equals("Click to pin open"))
            {
                _programData.PinOpen = true;
                // The pin image swaps between two application-level image resources instead of
                // button styles.
                imgSender.Source = (Application.Current.Resources["PushPinPushed"] as System.Windows.Media.ImageSource);
                imgSender.ToolTip = "Click to un-pin";
            }
            else
            {
                _programData.PinOpen = false;
                imgSender.ToolTip = "Click to pin open";
                imgSender.Source = (Application.Current.Resources["PushPinNormal"] as System.Windows.Media.ImageSource);
            }
            e.Handled = true;
        }

        #endregion

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Builds the help file path from the executing assembly's folder, cut at the last
            // backslash: a location of C:\Apps\SideBar.exe gives C:\Apps/SideBarHelp.pdf.
            System.Diagnostics.Process.Start(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\")) + "/SideBarHelp.pdf");
        }

        private void tbAddGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens GroupWindow with no group, to create one; right-clicking a title passes the
            // existing group instead.
            if (!IsWindowOpenAlready(typeof(GroupWindow)))
            {
                GroupWindow grpWindow = new GroupWindow(_programData);
                grpWindow.Show();
            }
        }

        #region Item (GroupItem) events

        /// <summary>
        /// Undoes what item_MouseEnter sets: normal weight, the TextColor brush parsed from the
        /// stored color string, and no blur.
        /// </summary>
        private void item_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as System.Windows.Controls.TextBlock).FontWeight = FontWeights.Normal;
            (sender as System.Windows.Controls.TextBlock).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_programData.TextColor));
            (sender as System.Windows.Controls.TextBlock).Effect = null;
        }

        private void item_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as System.Windows.Controls.TextBlock).FontWeight = FontWeights.Bold;
            (sender as System.Windows.Controls.TextBlock).Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_programData.HighlightColor));
            (sender as System.Windows.Controls.TextBlock).Effect = new System.Windows.Media.Effects.BlurEffect() { Radius = 1, KernelType = System.Windows.Media.Effects.KernelType.Gaussian };
        }

        private void item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // An item's target path or URL is kept in its TextBlock's ToolTip. A direct start is
            // tried first; on any failure the same string is passed as an argument to a named
            // browser executable, and only if that also fails is an error shown.
            String path = (sender as System.Windows.Controls.TextBlock).ToolTip.ToString();
            try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch
            {
                try
                {
                    System.Diagnostics.Process.Start("IEXPLORE.EXE", path);
                }
                catch (Exception)
                {
                    MessageBox.Show("Item path or url is incorrect, please fix.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void ticker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            String ticker = (sender as System.Windows.Controls.TextBlock).Text;
            string path = string.Empty;
            // The prefix comes from FinanceLinkType. A value matching none of the cases leaves the
            // path empty, so only the escaped ticker is started.
            switch (_programData.FinanceLinkType)
            {
                case FinanceLink.MSN:
                    path = "http://investing.money.msn.com/investments/stock-price?symbol=";
                    break;
                case FinanceLink.CNN:
                    path = "http://money.cnn.com/quote/quote.html?symb=";
                    break;
                case FinanceLink.Yahoo:
                    path = "http://finance.yahoo.com/q?s=";
                    break;
            }
            try
            {
                // The symbol is escaped before it is appended: a ticker of A&B becomes A%26B.
                System.Diagnostics.Process.Start(path + Uri.EscapeDataString(ticker));
            }
            catch
            {
                try
                {
                    System.Diagnostics.Process.Start("IEXPLORE.EXE", path + Uri.EscapeDataString(ticker));
                }
                catch (Exception)
                {
                    MessageBox.Show("Item path or url is incorrect, please fix.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        #endregion


        #region GroupHeader events

        private void newTitle_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as System.Windows.Controls.TextBlock).FontWeight = FontWeights.Normal;
        }

        private void newTitle_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as System.Windows.Controls.TextBlock).FontWeight = FontWeights.Bold;
        }

        /// <summary>
        /// The title TextBlock sits in a DockPanel inside the group's StackPanel. A NaN height
        /// means auto-size, which expands the group to show all of its items.
        /// GroupBorder_MouseLeave collapses it again.
        /// </summary>
        private void newTitle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((((sender as System.Windows.Controls.TextBlock).Parent as System.Windows.Controls.DockPanel).Parent as StackPanel)).Height = double.NaN;
        }

        private void txtAddGroupItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(GroupItemWindow)))
            {
                var sndrTxtBlock = (sender as System.Windows.Controls.TextBlock);
                // The group comes from the TextBlock's DataContext, and its StackPanel is passed
                // along with it to the editor.
                Group selGroup = ((sender as System.Windows.Controls.TextBlock).DataContext) as Group;
                StackPanel parentStack = (sndrTxtBlock.Parent as System.Windows.Controls.DockPanel).Parent as StackPanel;
                GroupItemWindow grpWindow = new GroupItemWindow(_programData, parentStack, selGroup);
                grpWindow.Show();
            }
        }

        #endregion


        private void GroupBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            // Collapses the group back to its 21-pixel header row, except while a GroupItemWindow
            // is open, so the group stays expanded during editing.
            if (!IsWindowOpenAlready(typeof(GroupItemWindow)))
            {
                ((sender as System.Windows.Controls.Border).Child as StackPanel).Height = 21;
            }
        }

        private void newTitle_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(GroupWindow)))
            {
                // Right-clicking a title opens GroupWindow on the bound group, for editing rather
                // than creating.
                Group selGroup = ((sender as System.Windows.Controls.TextBlock).DataContext) as Group;
                GroupWindow grpWindow = new GroupWindow(_programData, selGroup);
                grpWindow.Show();
            }
        }

        private void item_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(GroupItemWindow)))
            {
                // Right-clicking an item opens the item editor on the bound GroupItem.
                GroupItem selItem = ((sender as System.Windows.Controls.TextBlock).DataContext) as GroupItem;
                GroupItemWindow grpItemWindow = new GroupItemWindow(_programData, selItem);
                grpItemWindow.Show();
            }
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            _mouseInWindow = true;
            // Starts the timer only if it is idle. The bar is revealed 500 ms later only if
            // _mouseInWindow is still true when the timer ticks.
            if (!_timer.Enabled)
            {
                _timer.Start();
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hides only when this is the only open window. With Settings or an editor open, the
            // bar stays out and _mouseInWindow stays true.
            if (Application.Current.Windows.Count <= 1)
            {
                ToggleDisplay(true);
                _mouseInWindow = false;
            }
        }

        /// <summary>
        /// Reached both from the six-hour timer and once directly from the constructor.
        /// </summary>
        private void _calendarTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_programData.CheckForUpdates.Value)
            {
                CheckForUpdates();
            }

            if (_programData.ShowCalendar)
            {
                CalendarEventController.SetCalendarEvents(_programData, mainCalendar);
            }
        }

        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first makes the timer one-shot. Elapsed arrives off the UI thread, so the
            // window change is posted to the dispatcher at Send, its highest priority.
            _timer.Stop();
            if (_mouseInWindow)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {
                    ToggleDisplay(false);
                }));
            }
        }

        private void mainCalendar_DisplayDateChanged(object sender, System.Windows.Controls.CalendarDateChangedEventArgs e)
        {
            System.Windows.Controls.Calendar sndrCalendar = (System.Windows.Controls.Calendar)sender;
            // MinValue is skipped. The load range is reset only when the displayed month differs
            // from the month of the current range start.
            if (!sndrCalendar.DisplayDate.Equals(DateTime.MinValue))
            {
                if (!sndrCalendar.DisplayDate.Month.Equals(Calendar.CalendarProvider.DateStartLook.Month))
                {
                    // The start is the first day of the displayed month: a display date on the
                    // 17th subtracts 16 days. The end is 40 days after the display date.
                    Calendar.CalendarProvider.DateStartLook = sndrCalendar.DisplayDate.AddDays(-1 * (sndrCalendar.DisplayDate.Day - 1));
                    Calendar.CalendarProvider.DateEndLook = sndrCalendar.DisplayDate.AddDays(40);
                    UIServices.SetBusyState();
                    CalendarEventController.SetCalendarEvents(_programData, mainCalendar);
                }
            }
        }

        private void dckToolBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove returns once the button is released. SetFormLocation(true) then flips
                // the dock side and snaps the bar to that edge, so every drag switches sides
                // wherever the window is dropped.
                DragMove();
                SetFormLocation(true);
            }
        }

        private void stocksEdit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsWindowOpenAlready(typeof(StockManager)))
            {
                StockManager stockManager = new StockManager(_programData);
                stockManager.Show();
            }
        }

        private void stockTitle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Refreshes prices, then reuses the title handler to expand the group; the sender must
            // sit in the same DockPanel-in-StackPanel layout.
            GetStockQuotes();
            newTitle_MouseLeftButtonUp(sender, e);
        }

        private void energyTitle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GetEnergyQuotes();
            newTitle_MouseLeftButtonUp(sender, e);
        }

        #region  Calendar

        private void mainCalendar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reacts only when the clicked element is a Path whose DataContext is a DateTime, that
            // is, a day cell rather than navigation or header parts.
            if (e.OriginalSource.GetType() == typeof(System.Windows.Shapes.Path) && ((System.Windows.FrameworkElement)e.OriginalSource).DataContext.GetType() == typeof(DateTime))
            {
                string calendarUrl = null;
                switch (_programData.CalendarLinkType)
                {
                    case CalendarLink.Google:
                        // Only this link type carries the clicked date, formatted as yyyyMMdd; the
                        // other opens a fixed day view. An unmatched type leaves the URL null, and
                        // nothing is launched.
                        calendarUrl = string.Format("https://www.google.com/calendar/render?date={0}&mode=day", ((DateTime)((System.Windows.FrameworkElement)e.OriginalSource).DataContext).ToString("yyyyMMdd"));
                        break;
                    case CalendarLink.Microsoft:
                        calendarUrl = "https://www.calendar.live.com/calendar/calendar.aspx?rru=day";
                        break;
                }

                if (calendarUrl != null)
                {
                    var calendarProcess = System.Diagnostics.Process.Start("IEXPLORE.EXE", calendarUrl);
                    // Raising events must be enabled for Exited to fire; events are reloaded when
                    // the browser closes.
                    calendarProcess.EnableRaisingEvents = true;
                    calendarProcess.Exited += calendarProcess_Exited;
                }
            }
        }
        
        private void calendarProcess_Exited(object sender, EventArgs e)
        {
            // Exited is raised on a thread-pool thread, not the UI thread.
            CalendarEventController.SetCalendarEvents(_programData, mainCalendar);
        }

        #endregion


        #region  "Context Menu items"

        private void muiTop_Click(object sender, RoutedEventArgs e)
        {
            _programData.AlwaysOnTop = ((sender as MenuItem).IsChecked);
        }

        private void dock_Click(object sender, RoutedEventArgs e)
        {
            // Trace: clicking Right sets DockRightSide to false, then SetFormLocation(true) flips
            // it to true, so the bar ends docked on the clicked side.
            if ((sender as MenuItem).Header.ToString() == "Right")
            {
                _programData.DockRightSide = false;
            }
            else if ((sender as MenuItem).Header.ToString() == "Left")
            {
                _programData.DockRightSide = true;
            }
            SetFormLocation(true);
        }

        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider units are percent: 75 becomes 0.75, which the P format shows as a percentage
            // in the current culture.
            _programData.WindowOpacity = e.NewValue * .01;
            txtPercent.Text = _programData.WindowOpacity.ToString("P");
        }

        #endregion

        private void TaskbarIcon_TrayMouseUp(object sender, RoutedEventArgs e)
        {
            // A tray click always shows the bar; hiding again depends on the mouse leaving.
            ToggleDisplay(false);
        }

        private void btnCollapseCalendars_Click(object sender, RoutedEventArgs e)
        {
            var sndrButton = (sender as Button);
            // The screen is found from the window's top-left corner. Passing true toggles between
            // the full calendar and the single date button.
            Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(this.Left), Convert.ToInt32(this.Top)));
            this.SetCalendarSize(screen, sndrButton, true);
        }

        private void btnSmallCalendar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(this.Left), Convert.ToInt32(this.Top)));
            this.SetCalendarSize(screen, btnCollapseCalendars, true);
        }


        private void CheckForUpdates()
        {
            try
            {
                // The assembly version string is compared to the whole response body as plain
                // text, so any difference, including extra whitespace, counts as out of date.
                string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                HttpWebRequest myWebRequest = (HttpWebRequest)WebRequest.Create("http://updates.example/home/getversion");
                using (HttpWebResponse myWebResponse = (HttpWebResponse)myWebRequest.GetResponse())
                {
                    if (myWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        Stream ReceiveStream = myWebResponse.GetResponseStream();
                        using (StreamReader readStream = new StreamReader(ReceiveStream))
                        {
                            string versionAvailable = readStream.ReadToEnd();
                            if (version != versionAvailable)
                            {
                                if (MessageBox.Show("Your SideBar is out of date, would you like to get the new version?", "New Version Available", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                                {
                                    System.Diagnostics.Process.Start("IEXPLORE.EXE", "http://updates.example/#/Downloads");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Any failure, network or otherwise, is only logged. The inner catch keeps a
                    // logging failure from escaping the timer tick.
                    Logger.LoggerWrapper.LogError(this.GetType(), "Unable to check for updates, error happened.", ex);
                }
                catch { }
            }
        }


        private void SetProgramDefaults()
        {
            // These checks only make sections visible and never collapse them.
            if (_programData.ShowStocks)
            {
                stocksBorder.Visibility = System.Windows.Visibility.Visible;
            }
            if (_programData.ShowEnergy)
            {
                energyBorder.Visibility = System.Windows.Visibility.Visible;
            }
            if (_programData.ShowCalendar)
            {
                mainCalendar.Visibility = System.Windows.Visibility.Visible;
                btnCollapseCalendars.Visibility = System.Windows.Visibility.Visible;
            }
            // Colors are stored as strings that ColorConverter parses in the hover handlers; null
            // values get fixed defaults here.
            if (_programData.TextColor == null)
            {
                _programData.TextColor = "#FFFFFF";
            }
            if (_programData.BackgroundColor == null)
            {
                _programData.BackgroundColor = "#FF8B7E7E";
            }
            if (_programData.GroupBackgroundColor == null)
            {
                _programData.GroupBackgroundColor = "Black";
            }
            if (_programData.CalendarBackgroundColor == null)
            {
                _programData.CalendarBackgroundColor = "Transparent";
            }
            // An opacity below 1 percent, including an unset 0, is reset to fully opaque, so the
            // window can't end up invisible.
            if (_programData.WindowOpacity < .01)
            {
                _programData.WindowOpacity = 1;
            }
            // Unset nullable options default to true.
            if (!_programData.RunAtStartup.HasValue)
            {
                _programData.RunAtStartup = true;
            }
            if (!_programData.CheckForUpdates.HasValue)
            {
                _programData.CheckForUpdates = true;
            }
            dockLeft.IsChecked = !_programData.DockRightSide;
            dockRight.IsChecked = _programData.DockRightSide;
            // The slider works in percent while WindowOpacity is a fraction, hence the factor of
            // 100.
            sliderOpacity.Value = _programData.WindowOpacity * 100;
        }

        private bool IsWindowOpenAlready(Type windowType)
        {
            foreach (Window wind in Application.Current.Windows)
            {
                // Compares exact runtime types, so subclasses don't match. The open windows
                // include this MainWindow itself.
                if (wind.GetType() == windowType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This looks up Stock quotes and fills them into the groups of Stocks
        /// </summary>
        private void GetStockQuotes()
        {
            UIServices.SetBusyState();
            string quoteList = "";
            if (_programData.Stocks.Count > 0)
            {

                // Builds a comma-joined symbol list with a trailing comma, for example "ABC,XYZ,".
                _programData.Stocks.ToList().ForEach((e) =>
                {
                    quoteList += e.Symbol + ",";
                });
                var quoteURI = "http://www.google.com/finance/info?q=" + quoteList;
                try
                {
                    var webReq = WebRequest.Create(quoteURI);

                    using (System.IO.Stream stream = webReq.GetResponse().GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            var stockString = sr.ReadToEnd();
                            // The response is split on '}' into one chunk per quote, and each
                            // chunk on ',' into fields.
                            foreach (string stock in stockString.Split('}'))
                            {
                                Stock cstock = null;
                                string[] items = stock.Split(',');
                                for (int i = 0; i < items.Length; i++)
                                {
                                    string item = items[i];
                                    // A field whose key is "l" writes the price onto the stock
                                    // chosen by the most recent "t" field in the same chunk, so
                                    // "t" must come first.
                                    if (item.IndexOf("\"l\"") == 0)
                                    {
                                        // The value starts three characters past the colon and
                                        // ends at the last quote. For "l" : "12.50", the colon is
                                        // at 4, the start at 7 and the last quote at 12, giving
                                        // 12.50, stored as "$ 12.50".
                                        cstock.Price = "$ " + item.Substring(item.IndexOf(":") + 3, item.LastIndexOf("\"") - (item.IndexOf(":") + 3));
                                    }
                                    else if (item.IndexOf("\"t\"") == 0)
                                    {
                                        // First matches the symbol case-insensitively; a symbol
                                        // that isn't in Stocks throws and falls to the single
                                        // warning below.
                                        cstock = _programData.Stocks.First((s) => s.Symbol.ToLower() == item.Substring(item.IndexOf(":") + 3, item.LastIndexOf("\"") - (item.IndexOf(":") + 3)).ToLower());
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // One message covers every failure in the request or the parsing.
                    MessageBox.Show("Unable to obtain stock quotes, please try again.", "Sorry", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }


        /// <summary>
        /// This looks up Energy quotes and fills them into the groups of Energys
        /// </summary>
        private void GetEnergyQuotes()
        {
            UIServices.SetBusyState();
            var quoteURI = "http://www.bloomberg.com/energy/";
            try
            {
                var webReq = WebRequest.Create(quoteURI);

                using (System.IO.Stream stream = webReq.GetResponse().GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        var pageCode = sr.ReadToEnd();
                        foreach (Energy energy in _programData.EnergyList)
                        {
                            try
                            {
                                // Each price is found inside an 800-character window that starts
                                // at the first occurrence of the energy's name in the page.
                                int indx = pageCode.IndexOf(energy.Name);
                                // The 18 added is the length of the data-type="value"> marker, so
                                // the price starts right after it and runs up to the next closing
                                // td tag.
                                int startPos = pageCode.Substring(indx, 800).IndexOf("data-type=\"value\">") + 18;
                                int nextPos = pageCode.Substring(indx, 800).IndexOf("</td>", pageCode.Substring(indx, 800).IndexOf("data-type=\"value\">"));
                                energy.Price = "$ " + pageCode.Substring(indx, 800).Substring(startPos, nextPos - startPos);
                            }
                            catch
                            {
                                // A failure for one entry marks only that entry and continues with
                                // the rest.
                                energy.Price = "error";
                            }
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("Unable to obtain energy results, please try again.", "Sorry", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ToggleDisplay(bool hide)
        {
            int minWidth = 0;
            int maxWidth = 0;
            // Spans the whole desktop: minWidth is the leftmost screen edge, capped at 0, and
            // maxWidth the rightmost. With two 1920-pixel screens side by side starting at 0, the
            // right-docked shown bar sits at 3840 - 278 = 3562.
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.Bounds.Left < minWidth)
                {
                    minWidth = screen.Bounds.Left;
                }
                if (screen.Bounds.Right > maxWidth)
                {
                    maxWidth = screen.Bounds.Right;
                }
            }

            this.Top = 0;
            // When pinned, a hide request falls through to the show branch.
            if (hide && !_programData.PinOpen)
            {
                if (!_hidden)
                {
                    if (_programData.DockRightSide)
                    {
                        // Hidden on the right, the bar keeps its 278 width but moves so that only
                        // one pixel column stays on the screen. Hidden on the left, it shrinks to
                        // 1 pixel wide.
                        this.Width = 278;
                        this.Left = maxWidth - 1;
                    }
                    else
                    {
                        this.Width = 1;
                        this.Left = minWidth;
                    }

                    _hidden = true;
                }
            }
            else
            {
                this.Width = 278;
                if (_programData.DockRightSide)
                {
                    this.Left = maxWidth - 278;
                }
                else
                {
                    this.Left = minWidth;
                }

                _hidden = false;
            }

            // Height comes from the screen under the window's top-left corner, after which the
            // group height limit and the calendar position are recomputed for that screen.
            Screen screen1 = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(this.Left), Convert.ToInt32(this.Top)));

            Height = screen1.Bounds.Height;
            SetMaxHeightDeduction();
            SetCalendarSize(screen1, btnCollapseCalendars, false);
        }


        private void SetMaxHeightDeduction()
        {
            // Pixels reserved outside the group list: 110 base, 37 for each quote panel, and 216
            // for the expanded calendar or 32 for the collapsed one. With everything shown and
            // expanded on a 1080-pixel screen, 1080 - 400 = 680.
            int baseHeight = 110;

            if (_programData.ShowEnergy)
            {
                baseHeight += 37;
            }
            if (_programData.ShowStocks)
            {
                baseHeight += 37 ;
            }
            if (_programData.ShowCalendar && this.btnCollapseCalendars.Visibility == System.Windows.Visibility.Visible)
            {
                baseHeight += 216;
            }
            else if (_programData.ShowCalendar && this.btnCollapseCalendars.Visibility == System.Windows.Visibility.Collapsed)
            {
                baseHeight += 32;
            }

            // Uses the window Height that ToggleDisplay sets, so it must run after that
            // assignment.
            _programData.GroupItemsMaxHeight = Height - baseHeight;
        }

        private void SetFormLocation(bool changeSides)
        {
            // With false, nothing happens. With true, the side, the two menu checks and the
            // position all flip together.
            if (changeSides)
            {
                if (_programData.DockRightSide)
                {
                    _programData.DockRightSide = false;
                    dockLeft.IsChecked = true;
                    dockRight.IsChecked = false;
                    this.ToggleDisplay(false);
                }
                else
                {
                    _programData.DockRightSide = true;
                    dockLeft.IsChecked = false;
                    dockRight.IsChecked = true;
                    this.ToggleDisplay(false);
                }
            }
        }

        private void SetCalendarSize(Screen screen, Button button, bool changeButton)
        {
            // Every call resets the calendar to today and refreshes the date text, whether or not
            // the mode changes.
            this.mainCalendar.DisplayDate = DateTime.Today;
            this.txtDate.Text = DateTime.Now.ToString("dddd, MMMM dd, yyyy");
            // The collapse button's visibility records the current mode: visible means the full
            // calendar is shown.
            if (button.Visibility == System.Windows.Visibility.Visible)
            {
                if (changeButton)
                {
                    this.mainCalendar.DisplayMode = System.Windows.Controls.CalendarMode.Month;
                    this.mainCalendar.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnDate.Height = 28;
                    // Collapsed mode leaves only the date button, 35 pixels above the screen
                    // bottom: 1045 on a 1080-pixel screen.
                    this.btnDate.Margin = new Thickness(22, screen.Bounds.Height - 35, 0, 0);
                    this.btnDate.Visibility = System.Windows.Visibility.Visible;
                    button.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.mainCalendar.Height = double.NaN;
                    // Without toggling, the current mode is re-anchored to the bottom of the given
                    // screen: the full calendar's top sits 220 pixels above it, 860 on a
                    // 1080-pixel screen.
                    this.mainCalendar.Margin = new Thickness(22, screen.Bounds.Height - 220, 0, 0);
                    button.Margin = new Thickness(24, screen.Bounds.Height - 215, 0, 0);
                }
            }
            else
            {
                if (changeButton)
                {
                    this.mainCalendar.Visibility = System.Windows.Visibility.Visible;
                    this.btnDate.Visibility = System.Windows.Visibility.Collapsed;
                    this.mainCalendar.Height = double.NaN;
                    this.mainCalendar.Margin = new Thickness(22, screen.Bounds.Height - 220, 0, 0);
                    this.mainCalendar.DisplayMode = System.Windows.Controls.CalendarMode.Month;
                    button.Margin = new Thickness(24, screen.Bounds.Height - 215, 0, 0);
                    button.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.mainCalendar.Height = 28;
                    this.mainCalendar.Margin = new Thickness(22, screen.Bounds.Height - 35, 0, 0);
                }
            }
            // Visibility may have changed above, so the group height limit is recomputed.
            SetMaxHeightDeduction();
        }
    }
}
