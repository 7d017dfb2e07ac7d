/*
 * Holds the panel's settings and content and saves them as XML. ProgramData is the root: it
 * carries appearance values, flags, stock symbols, shortcut groups and tokens. Serialize writes it
 * to a file under the local application data folder, and CreateProgramData reads it back.
 * XmlSerializer writes only public read/write properties not marked XmlIgnore, so prices and the
 * energy list are never saved and are rebuilt on each run. Setters with backing fields raise
 * PropertyChanged so bound controls update, while plain auto-properties notify nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace SideBar_v2._0
{
    public delegate void SerializationCompleteEventHandler(object o);

    public delegate void ShowCheckForUpdateDialog();

    /// <summary>
    /// [Serializable] and [field: NonSerialized] affect only runtime binary serialization; the XML
    /// file written here depends on public properties alone.
    /// </summary>
    [Serializable]
    public class ProgramData : INotifyPropertyChanged
    {
        #region Private Fields
        /// <summary>
        /// XmlSerializer builds the object through the parameterless constructor, field
        /// initializers included, before applying saved elements, so these defaults remain only for
        /// values missing from the file.
        /// </summary>
        bool _onTop = true;
        /// <summary>
        /// With no initializer, a new ProgramData has opacity 0, GroupItemsMaxHeight 0 and null
        /// colours and tokens until they are set or loaded.
        /// </summary>
        double _windowOpacity;
        string _textColor;
        string _highlightColor = "#FFFF4500";
        string _backgroundColor;
        string _groupBackgroundColor;
        string _calendarBackgroundColor;
        string _titleText = "SideBar";
        ObservableCollection<Energy> _energyList;
        string _authenticationToken;
        string _refreshToken;
        double _groupItemsMaxHeight;
        #endregion Private Fields

        #region Public Properties
        public bool DockRightSide { get; set; }

        public bool PinOpen { get; set; }

        public bool ShowStocks { get; set; }

        public bool ShowEnergy { get; set; }

        /// <summary>
        /// Nullable, so null is a third state beside true and false.
        /// </summary>
        public bool? CheckForUpdates { get; set; }

        public bool? RunAtStartup { get; set; }

        public bool AlwaysOnTop { get { return _onTop; } set { _onTop = value; NotifyPropertyChanged("AlwaysOnTop"); } }

        public string TitleText { get { return _titleText; } set { _titleText = value; NotifyPropertyChanged("TitleText"); } }

        public bool ShowCalendar { get; set; }

        public double WindowOpacity { get { return _windowOpacity; } set { _windowOpacity = value; NotifyPropertyChanged("WindowOpacity"); } }

        public string TextColor { get { return _textColor; } set { _textColor = value; NotifyPropertyChanged("TextColor"); } }

        public string HighlightColor { get { return _highlightColor; } set { _highlightColor = value; NotifyPropertyChanged("HighlightColor"); } }

        public string BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; NotifyPropertyChanged("BackgroundColor"); } }

        public string GroupBackgroundColor { get { return _groupBackgroundColor; } set { _groupBackgroundColor = value; NotifyPropertyChanged("GroupBackgroundColor"); } }

        public string CalendarBackgroundColor { get { return _calendarBackgroundColor; } set { _calendarBackgroundColor = value; NotifyPropertyChanged("CalendarBackgroundColor"); } }

        public CalendarLink CalendarLinkType { get; set; }

        public FinanceLink FinanceLinkType { get; set; }

        public ObservableCollection<Group> Groups { get; set; }

        public ObservableCollection<Stock> Stocks { get; set; }

        /// <summary>
        /// Read-only and XmlIgnore, so it is never written or read from the file; the first read
        /// builds three named entries with no prices.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Energy> EnergyList
        {
            get
            {
                if (_energyList == null)
                    InitializeEnergyDefaults();

                return _energyList;
            }
        }

        public string AuthenticationToken { get { return _authenticationToken; } set { _authenticationToken = value; NotifyPropertyChanged("AuthenticationToken"); } }

        public string RefreshToken { get { return _refreshToken; } set { _refreshToken = value; NotifyPropertyChanged("RefreshToken"); } }

        public double GroupItemsMaxHeight { get { return _groupItemsMaxHeight; } set { _groupItemsMaxHeight = value; NotifyPropertyChanged("GroupItemsMaxHeight"); } }
        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Groups and Stocks start as empty collections, so a default ProgramData has no null
        /// lists.
        /// </summary>
        public ProgramData()
        {
            this.Stocks = new ObservableCollection<Stock>();
            this.Groups = new ObservableCollection<Group>();
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Creates the folder if absent, then overwrites ProgramData.xml with the whole object
        /// graph. I/O or serialization exceptions reach the caller.
        /// </summary>
        public void Serialize()
        {
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DrataDor Applications\SideBar\"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DrataDor Applications\SideBar\");
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ProgramData));
            // StreamWriter truncates the existing file, so each call replaces the previous save
            // completely.
            using (StreamWriter sw = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DrataDor Applications\SideBar\ProgramData.xml"))
            {
                serializer.Serialize(sw, this);
            }
        }

        /// <summary>
        /// First reads the local application data file that Serialize writes. If that fails for any
        /// reason, such as a missing file or bad XML, it tries the same relative path under the
        /// roaming application data folder. If that also fails, it returns a fresh ProgramData with
        /// constructor defaults instead of throwing.
        /// </summary>
        public static ProgramData CreateProgramData()
        {
            ProgramData pd;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ProgramData));
                try
                {
                    using (StreamReader sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DrataDor Applications\SideBar\ProgramData.xml"))
                    {
                        pd = serializer.Deserialize(sr) as ProgramData;
                    }
                }
                catch
                {
                    // Reached only when the first read threw; an exception here falls through to
                    // the outer catch.
                    using (StreamReader sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\DrataDor Applications\SideBar\ProgramData.xml"))
                    {
                        pd = serializer.Deserialize(sr) as ProgramData;
                    }
                }
            }
            catch
            {
                pd = new ProgramData();
            }
            return pd;
        }
        #endregion Public Methods

        #region INotifyChangedSupport
        /// <summary>
        /// Handlers are kept out of binary serialization; XmlSerializer does not write events at
        /// all.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass their own name explicitly, so the CallerMemberName default is not relied
        /// on.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyChangedSupport

        /// <summary>
        /// Replaces any existing list with a new collection without raising PropertyChanged, so a
        /// control already bound to EnergyList keeps the old instance.
        /// </summary>
        public void InitializeEnergyDefaults()
        {
            _energyList = new ObservableCollection<Energy>();

            _energyList.Add(new Energy()
            {
                Name = "Natural Gas (Nymex)"
            });
            _energyList.Add(new Energy()
            {
                Name = "WTI Crude Oil (Nymex)"
            });
            _energyList.Add(new Energy()
            {
                Name = "Brent Crude (ICE)"
            });
        }
    }


    /// <summary>
    /// A named shortcut group. Position is a byte, so it holds 0 to 255. Items is not created here,
    /// so it is null on a new Group until it is assigned or loaded.
    /// </summary>
    [Serializable]
    public class Group : INotifyPropertyChanged
    {
        #region Private Fields
        byte _position;
        string _name;
        #endregion Private Fields

        #region Public Properties
        public byte Position { get { return _position; } set { _position = value; NotifyPropertyChanged("Position"); } }

        public string Name { get { return _name; } set { _name = value; NotifyPropertyChanged("Name"); } }

        public ObservableCollection<GroupItem> Items { get; set; }
        #endregion Public Properties

        #region INotifyChangedSupport
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyChangedSupport
    }

    /// <summary>
    /// Name is the label and Path the file path or web address, both stored exactly as given;
    /// nothing here checks them.
    /// </summary>
    [Serializable]
    public class GroupItem : INotifyPropertyChanged
    {
        #region Private Fields
        string _name;
        string _path;
        #endregion Private Fields

        #region Public Properties
        public string Name { get { return _name; } set { _name = value; NotifyPropertyChanged("Name"); } }

        public string Path { get { return _path; } set { _path = value; NotifyPropertyChanged("Path"); } }
        #endregion Public Properties

        #region INotifyChangedSupport
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyChangedSupport
    }

    /// <summary>
    /// Only Symbol is saved, because Price is XmlIgnore; after a load every price is null until it
    /// is set again.
    /// </summary>
    [Serializable]
    public class Stock : INotifyPropertyChanged
    {
        #region Private Fields
        string _symbol;
        string _price;
        #endregion Private Fields

        #region Public Properties
        public string Symbol { get { return _symbol; } set { _symbol = value; NotifyPropertyChanged("Symbol"); } }

        [XmlIgnore]
        public string Price { get { return _price; } set { _price = value; NotifyPropertyChanged("Price"); } }
        #endregion Public Properties

        #region INotifyChangedSupport
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyChangedSupport
    }

    /// <summary>
    /// Price is XmlIgnore, and ProgramData's EnergyList is XmlIgnore too, so energy entries and
    /// their names come from InitializeEnergyDefaults on each run.
    /// </summary>
    [Serializable]
    public class Energy : INotifyPropertyChanged
    {
        #region Private Fields
        string _name;
        string _price;
        #endregion Private Fields

        #region Public Properties
        public string Name { get { return _name; } set { _name = value; NotifyPropertyChanged("Name"); } }

        [XmlIgnore]
        public string Price { get { return _price; } set { _price = value; NotifyPropertyChanged("Price"); } }
        #endregion Public Properties

        #region INotifyChangedSupport
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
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
