/*
 * Holds one row of the bookmark list: setting Name, Path or Selected stores the value and raises
 * PropertyChanged with that property's name on every set, even when the value is unchanged, so a
 * view bound to the row refreshes as soon as any of them is assigned.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SideBar_v2._0
{
    /// <summary>
    /// An imported bookmark as BookmarkEditor lists it: its name and path, and whether it is kept.
    /// </summary>
    public class GroupItemSelector : INotifyPropertyChanged
    {
        #region Private Fields
        string _name;
        string _path;
        bool _selected;
        #endregion Private Fields

        #region Public Properties
        public string Name { get { return _name; } set { _name = value; NotifyPropertyChanged("Name"); } }

        public string Path { get { return _path; } set { _path = value; NotifyPropertyChanged("Path"); } }

        public bool Selected { get { return _selected; } set { _selected = value; NotifyPropertyChanged("Selected"); } }
        #endregion Public Properties

        #region INotifyChangedSupport
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter passes its own name explicitly, so the CallerMemberName default is used only
        /// by a call that gives no name; with no subscriber, nothing is raised.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyChangedSupport
    }
}
