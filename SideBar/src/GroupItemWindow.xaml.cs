/*
 * Provides the dialog that adds a shortcut to a group or edits or deletes an existing one; which
 * of these it does depends on the constructor used. The add constructor keeps the target group and
 * the panel that shows it. The edit constructor keeps the item, fills the boxes from it and shows
 * Delete. Save checks both boxes, then either appends a new item to the group or updates the
 * existing item in place. Every close writes the settings to disk through ProgramData.Serialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for GroupItemWindow.xaml
    /// </summary>
    public partial class GroupItemWindow : Window
    {
        /// <summary>
        /// The panel that lists the group's items, whose height is reset after an add; set only by
        /// the add constructor.
        /// </summary>
        private StackPanel _parentStack;
        private Group _group;
        /// <summary>
        /// Null in add mode until Save creates the item, and this null is what makes Save add
        /// rather than update.
        /// </summary>
        private GroupItem _item;
        private ProgramData _programData;

        public GroupItemWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings in the XAML see the settings
        /// as soon as they are created.
        /// </summary>
        public GroupItemWindow(ProgramData programData, StackPanel parentStack, Group group)
        {
            _programData = programData;
            this.DataContext = _programData;

            _parentStack = parentStack;
            _group = group;
            InitializeComponent();
        }

        /// <summary>
        /// Edit mode: the boxes and title are filled from the item, and Delete is made visible,
        /// since it is collapsed in the XAML.
        /// </summary>
        public GroupItemWindow(ProgramData programData, GroupItem item)
        {
            InitializeComponent();
            _programData = programData;
            this.DataContext = _programData;
            _item = item;

            btnDelete.Visibility = Visibility.Visible;
            txtItemName.Text = item.Name;
            txtItemPath.Text = item.Path;
            this.Title = "Edit group item: " + item.Name;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            // Blank or whitespace-only text is rejected, but the saved value is not trimmed: "  "
            // fails, while " Docs " is stored with its spaces.
            if (txtItemName.Text == null || txtItemName.Text.Trim().Length < 1)
            {
                MessageBox.Show("You must enter an item name.", "Required", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (txtItemPath.Text == null || txtItemPath.Text.Trim().Length < 1)
            {
                MessageBox.Show("You must enter an item path or url.", "Required", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (_item == null)
            {
                _item = new GroupItem();
                _item.Name = txtItemName.Text;
                _item.Path = txtItemPath.Text;

                _group.Items.Add(_item);

                // A NaN Height makes WPF size the panel to its content, so it grows to show the new
                // item.
                _parentStack.Height = double.NaN;
            }
            else
            {
                _item.Name = txtItemName.Text;
                _item.Path = txtItemPath.Text;
            }

            this.Close();
            _programData.Serialize();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only Yes deletes; No, Cancel or closing the box leaves the item and the window as
            // they are.
            MessageBoxResult result = MessageBox.Show("Are you sure you want to delete this item?\nThis action cannot be undone.", "Are you sure?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // Removes the item from the first group whose Items contains it, so the item must
                // belong to one of the loaded groups.
                _programData.Groups.First(g => g.Items.Contains(_item)).Items.Remove(_item);
                _programData.Serialize();
                this.Close();
            }
        }

        /// <summary>
        /// Saves on every close, including when the window is shut without Save or Delete; after
        /// Save or Delete this is a second write of the same data.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _programData.Serialize();

            base.OnClosed(e);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            if (openFileDialog.ShowDialog() == true)
            {
                // Only the chosen file's full path is copied into the box; the name box is left
                // unchanged.
                txtItemPath.Text = openFileDialog.FileName;
            }
        }
    }
}
