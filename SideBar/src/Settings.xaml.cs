/*
 * Lets the user edit a shared ProgramData while the sidebar is running. The constructor copies the
 * current values into the checkboxes, the title box and the color pickers, and binds the group
 * list. Each control's handler then writes its change back to ProgramData right away, and several
 * also show or hide parts of the MainWindow passed in. Groups are reordered by Telerik drag and
 * drop, which moves items inside the Groups collection itself. Settings are written to storage
 * only in OnClosed, through Serialize.
 */
using SideBar_v2._0.Utility;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.DragDrop;
using Microsoft.Win32;
using System.Reflection;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        /// <summary>
        /// Set only by the two-argument constructor; every handler reads and writes settings
        /// through it.
        /// </summary>
        private ProgramData _programData;
        /// <summary>
        /// Source of the named MainWindow elements (stocksBorder, energyBorder, btnDate,
        /// mainCalendar, btnCollapseCalendars) whose Visibility the checkbox handlers change
        /// directly.
        /// </summary>
        private MainWindow _mainWindow;

        /// <summary>
        /// Leaves both fields null, so the handlers below can only run in a window built with the
        /// two-argument overload.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
        }

        public Settings(ProgramData programData, MainWindow window)
        {
            InitializeComponent();

            _programData = programData;
            DataContext = _programData;

            _mainWindow = window;

            // Only the true case is set here; a false setting leaves whatever IsChecked the XAML
            // declares.
            if (_programData.ShowStocks) ckbxShowStocks.IsChecked = true;
            if (_programData.ShowEnergy) ckbxEnergy.IsChecked = true;
            if (_programData.RunAtStartup.Value) ckbxRunAtStartup.IsChecked = true;
            if (_programData.CheckForUpdates.Value) ckbxCheckForUpdates.IsChecked = true;

            txtTitleText.Text = _programData.TitleText;

            // The link radios and the calendar color picker are enabled only when the calendar is
            // shown; otherwise they keep their XAML state.
            if (_programData.ShowCalendar)
            {
                ckbxShowCalendar.IsChecked = true;
                ToggleCalendarLinks(true);
            }

            // Stored colors are parsed by the WPF ColorConverter, and the SelectedColorChanged
            // handlers write them back with Color.ToString(), which gives the "#AARRGGBB" form
            // this parser accepts.
            clrpkrText.SelectedColor = (Color)ColorConverter.ConvertFromString(_programData.TextColor);
            clrpkrHighlight.SelectedColor = (Color)ColorConverter.ConvertFromString(_programData.HighlightColor);
            clrpkrBackground.SelectedColor = (Color)ColorConverter.ConvertFromString(_programData.BackgroundColor);
            clrpkrGroupBackground.SelectedColor = (Color)ColorConverter.ConvertFromString(_programData.GroupBackgroundColor);
            clrpkrCalendarBackground.SelectedColor = (Color)ColorConverter.ConvertFromString(_programData.CalendarBackgroundColor);

            // OnDrop uses indices from GroupsList.Items as indices into Groups, so this relies on
            // the list showing Groups in its own order.
            GroupsList.ItemsSource = _programData.Groups;

            // Drag initialize builds the payload, give-feedback fixes the cursor, and drop moves
            // the group within Groups.
            DragDropManager.AddDragInitializeHandler(GroupsList, OnDragInitialize);
            DragDropManager.AddGiveFeedbackHandler(GroupsList, OnGiveFeedback);
            DragDropManager.AddDropHandler(GroupsList, OnDrop);
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            args.AllowedEffects = DragDropEffects.All;

            // The dragged Group is the DataContext of the element where the drag started; it is
            // stored under the key "DragData", which OnDrop reads back.
            var payload = DragDropPayloadManager.GeneratePayload(null);
            var data = ((FrameworkElement)args.OriginalSource).DataContext;
            payload.SetData("DragData", data);
            args.Data = payload;

            // The drag visual renders the dragged item with the same GroupTemplate the list uses,
            // taken from the GroupsGrid resources.
            args.DragVisual = new ContentControl()
            {
                Content = data,
                ContentTemplate = GroupsGrid.Resources["GroupTemplate"] as DataTemplate,
            };
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
        {
            // Keeps the arrow cursor for the whole drag; setting Handled stops the default effect
            // cursors.
            args.SetCursor(Cursors.Arrow);
            args.Handled = true;
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
        {
            var data = ((DataObject)args.Data).GetData("DragData") as Group;
            // Target is whatever the element under the drop point is bound to; only a drop onto
            // another Group reorders anything.
            var target = ((FrameworkElement)args.OriginalSource).DataContext;

            if (target.GetType() == typeof(Group))
            {
                int fromIndex = GroupsList.Items.IndexOf(data);
                int toIndex = GroupsList.Items.IndexOf(target);

                // The item is inserted before the old copy is removed. Moving down, with [A,B,C,D]
                // and A (0) dropped on C (2): inserting at 3 gives [A,B,C,A,D], then removing at 0
                // gives [B,C,A,D], so A ends up after C.
                if (fromIndex < toIndex)
                {
                    _programData.Groups.Insert(toIndex + 1, data);
                    _programData.Groups.RemoveAt(fromIndex);
                }
                else
                {
                    // Moving up, the insert pushes the old copy one slot right. With D (3) dropped
                    // on B (1): inserting at 1 gives [A,D,B,C,D], then removing at 4 gives
                    // [A,D,B,C]. Dropping an item on itself inserts at i and removes i+1, which
                    // leaves the list unchanged.
                    int removeIndex = fromIndex + 1;
                    // Returns without changing anything unless removeIndex is at most Count, that
                    // is, unless fromIndex is less than Count.
                    if (!(_programData.Groups.Count + 1 > removeIndex)) return;
                    _programData.Groups.Insert(toIndex, data);
                    _programData.Groups.RemoveAt(removeIndex);
                }
            }
        }

        /// <summary>
        /// All four link radios, the calendar color picker and its label are switched together.
        /// Enabling also checks the radio that matches CalendarLinkType, with any unlisted value
        /// falling to "no link". Disabling leaves the checked radio as it is.
        /// </summary>
        private void ToggleCalendarLinks(bool enable)
        {
            rdGoogleLink.IsEnabled = enable;
            rdMicrosoftLink.IsEnabled = enable;
            rdNoLink.IsEnabled = enable;
            rdOutlookLink.IsEnabled = enable;
            clrpkrCalendarBackground.IsEnabled = enable;
            lblCalendar.IsEnabled = enable;

            if (enable)
            {
                switch (_programData.CalendarLinkType)
                {
                    case CalendarLink.Microsoft:
                        rdMicrosoftLink.IsChecked = true;
                        break;
                    case CalendarLink.Google:
                        rdGoogleLink.IsChecked = true;
                        break;
                    case CalendarLink.Outlook:
                        rdOutlookLink.IsChecked = true;
                        break;
                    default:
                        rdNoLink.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// A null source counts as unchecked. Collapsed removes the panel from the MainWindow
        /// layout instead of just hiding it.
        /// </summary>
        private void ckbxShowStocks_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = e.Source as CheckBox;
            if (checkBox != null && checkBox.IsChecked.GetValueOrDefault())
            {
                _programData.ShowStocks = true;
                _mainWindow.stocksBorder.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _programData.ShowStocks = false;
                _mainWindow.stocksBorder.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void txtTitleText_TextChanged(object sender, TextChangedEventArgs e)
        {
            _programData.TitleText = txtTitleText.Text;
        }

        private void ckbxEnergy_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the stocks handler, this one has no null check, so e.Source must be a
            // CheckBox.
            if ((e.Source as CheckBox).IsChecked.GetValueOrDefault())
            {
                _programData.ShowEnergy = true;
                _mainWindow.energyBorder.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _programData.ShowEnergy = false;
                _mainWindow.energyBorder.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void ckbxShowCalendar_Click(object sender, RoutedEventArgs e)
        {
            // btnDate is collapsed whichever way the box is toggled.
            _mainWindow.btnDate.Visibility = Visibility.Collapsed;
            if ((e.Source as CheckBox).IsChecked.GetValueOrDefault())
            {
                _programData.ShowCalendar = true;
                ToggleCalendarLinks(true);
                _mainWindow.mainCalendar.Visibility = Visibility.Visible;
                _mainWindow.btnCollapseCalendars.Visibility = Visibility.Visible;
            }
            else
            {
                _programData.ShowCalendar = false;
                ToggleCalendarLinks(false);
                _mainWindow.mainCalendar.Visibility = Visibility.Collapsed;
                _mainWindow.btnCollapseCalendars.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shared by all four link radios, which are told apart by their XAML Name strings. Stored
        /// calendar data is cleared only when the link type actually changes, but events are
        /// reloaded into mainCalendar on every Checked call.
        /// </summary>
        private void rdLink_Checked(object sender, RoutedEventArgs e)
        {
            bool needToClearCalendarData = false;

            switch (((RadioButton)e.OriginalSource).Name)
            {
                case ("rdNoLink"):
                    if (_programData.CalendarLinkType != CalendarLink.NoLink)
                    {
                        needToClearCalendarData = true;
                        _programData.CalendarLinkType = CalendarLink.NoLink;
                    }
                    break;

                case ("rdGoogleLink"):
                    if (_programData.CalendarLinkType != CalendarLink.Google)
                    {
                        needToClearCalendarData = true;
                        _programData.CalendarLinkType = CalendarLink.Google;
                    }
                    break;

                case ("rdMicrosoftLink"):
                    if (_programData.CalendarLinkType != CalendarLink.Microsoft)
                    {
                        needToClearCalendarData = true;
                        _programData.CalendarLinkType = CalendarLink.Microsoft;
                    }
                    break;

                case ("rdOutlookLink"):
                    if (_programData.CalendarLinkType != CalendarLink.Outlook)
                    {
                        needToClearCalendarData = true;
                        _programData.CalendarLinkType = CalendarLink.Outlook;
                    }
                    break;
            }

            if (needToClearCalendarData)
            {
                CalendarEventController.ClearCalendarData(_programData);
            }

            UIServices.SetBusyState();
            CalendarEventController.SetCalendarEvents(_programData, _mainWindow.mainCalendar);
        }

        /// <summary>
        /// Each color picker stores its SelectedColor as the string that the constructor parses
        /// back with ColorConverter on the next open.
        /// </summary>
        private void clrpkrText_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            _programData.TextColor = ((Xceed.Wpf.Toolkit.ColorPicker)sender).SelectedColor.ToString();
        }

        private void clrpkrHighlight_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            _programData.HighlightColor = ((Xceed.Wpf.Toolkit.ColorPicker)sender).SelectedColor.ToString();
        }

        private void clrpkrBackground_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            _programData.BackgroundColor = ((Xceed.Wpf.Toolkit.ColorPicker)sender).SelectedColor.ToString();
        }

        private void clrpkrGroupBackground_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            _programData.GroupBackgroundColor = ((Xceed.Wpf.Toolkit.ColorPicker)sender).SelectedColor.ToString();
        }

        private void clrpkrCalendarBackground_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            _programData.CalendarBackgroundColor = ((Xceed.Wpf.Toolkit.ColorPicker)sender).SelectedColor.ToString();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Saving happens before base.OnClosed raises the Closed event. Edits made while the
            // window was open stay in memory until this point.
            _programData.Serialize();
            base.OnClosed(e);
        }

        private void ckbxRunAtStartup_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = (e.Source as CheckBox);
            if (checkbox != null && checkbox.IsChecked.GetValueOrDefault())
            {
                _programData.RunAtStartup = true;
                // Writes a value named "SideBar" under the current user's Run key. It holds the
                // quoted path of an exe in the application base directory, named after the
                // executing assembly.
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run","SideBar", string.Format("\"{0}{1}.exe\"", AppDomain.CurrentDomain.BaseDirectory, Assembly.GetExecutingAssembly().GetName().Name));
            }
            else
            {
                _programData.RunAtStartup = false;
                // Unchecking sets the value to an empty string; it does not delete the value.
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", "SideBar", "");
            }
        }

        private void tbSettingsFile_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the settings file ProgramData.xml, found under the local application data
            // folder, in the Notepad from the system directory.
            Process.Start(Environment.SystemDirectory + @"\notepad.exe", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DrataDor Applications\SideBar\ProgramData.xml");
        }

        /// <summary>
        /// The hover handlers bold the group name while the pointer is over it and set it back to
        /// normal on leave; the sender must be a TextBlock.
        /// </summary>
        private void txtGroupName_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontWeight = FontWeights.Bold;
        }

        private void txtGroupName_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// Only stores the flag; nothing else changes here.
        /// </summary>
        private void ckbxCheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = (e.Source as CheckBox);
            if (checkbox != null && checkbox.IsChecked.GetValueOrDefault())
            {
                _programData.CheckForUpdates = true;
            }
            else
            {
                _programData.CheckForUpdates = false;
            }
        }
    }
}
