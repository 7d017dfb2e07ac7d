/*
 * Five plain data classes, each holding only public string auto-properties with no logic, so every
 * value stays null until set. MetaInfo and MetaInfo2 declare the same five properties, MetaInfo4
 * and MetaInfo5 the same four, and MetaInfo3 keeps just the id and sync flag.
 */
namespace SideBar_v2._0.Bookmark_Classes
{
    public class MetaInfo
    {
        public string starsid { get; set; }
        public string starsimageData { get; set; }
        /// <summary>
        /// Held as a string rather than a bool, so any text is accepted and nothing here checks or
        /// parses it.
        /// </summary>
        public string starsisSynced { get; set; }
        public string starspageData { get; set; }
        public string starstype { get; set; }
    }

    public class MetaInfo2
    {
        public string starsid { get; set; }
        public string starsimageData { get; set; }
        public string starsisSynced { get; set; }
        public string starspageData { get; set; }
        public string starstype { get; set; }
    }

    public class MetaInfo3
    {
        public string starsid { get; set; }
        public string starsisSynced { get; set; }
    }

    public class MetaInfo4
    {
        public string starsid { get; set; }
        public string starsisSynced { get; set; }
        public string starspageData { get; set; }
        public string starstype { get; set; }
    }

    public class MetaInfo5
    {
        public string starsid { get; set; }
        public string starsisSynced { get; set; }
        public string starspageData { get; set; }
        public string starstype { get; set; }
    }
}
