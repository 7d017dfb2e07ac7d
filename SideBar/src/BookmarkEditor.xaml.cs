/*
 * Lets the user pick which group items to keep. Each item passed in is mirrored as a selector
 * entry that starts out selected, and the window binds to itself. Saving removes every item whose
 * selector was cleared from the caller's own collection, so the caller sees the change through the
 * same ObservableCollection instance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for BookmarkEditor.xaml
    /// </summary>
    public partial class BookmarkEditor : Window
    {
        private ObservableCollection<GroupItem> _groupItems;
        private ObservableCollection<GroupItemSelector> _groupItemsSelector;

        private ProgramData _programData { get; set; }
        public ProgramData ProgramData { get { return _programData; } set { _programData = value; } }
        public ObservableCollection<GroupItemSelector> GroupItems { get { return _groupItemsSelector; } set { _groupItemsSelector = value; } }

        public BookmarkEditor(ObservableCollection<GroupItem> groupItems, ProgramData programData)
        {
            InitializeComponent();
            _groupItems = groupItems;
            GroupItems = new ObservableCollection<GroupItemSelector>();

            foreach (GroupItem groupItem in groupItems)
            {
                GroupItems.Add(new GroupItemSelector() { Name = groupItem.Name, Selected = true, Path = groupItem.Path });
            }

            this.ProgramData = programData;
            this.DataContext = this;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            foreach (GroupItemSelector item in GroupItems)
            {
                if (!item.Selected)
                {
                    // Items are matched by Name, and only the first item with that name is removed
                    // for each cleared selector.
                    _groupItems.Remove(_groupItems.Where(g => g.Name == item.Name).First());
                }   
            }

            this.Close();
        }

        private void chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
            ToggleGroupItems(chkSelectAll.IsChecked);
        }

        private void ToggleGroupItems(bool? selected)
        {
            foreach (GroupItemSelector item in GroupItems)
            {
                // A null (indeterminate) check state counts as cleared, so only a true state
                // selects every item.
                item.Selected = (selected == null || selected == false) ? false : true;
            }
        }   
    }
}
