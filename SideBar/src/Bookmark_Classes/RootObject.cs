using System.Collections.Generic;

namespace SideBar_v2._0.Bookmark_Classes
{
    /// <summary>
    /// Chrome's Bookmarks file; DataContractJsonSerializer fills these by their JSON names.
    /// </summary>
    public class RootObject
    {
        public Roots roots { get; set; }
    }

    public class Roots
    {
        public Child bookmark_bar { get; set; }
        public Child other { get; set; }
        public Child synced { get; set; }
    }

    /// <summary>
    /// A bookmark (type "url") or a folder (type "folder", with children).
    /// </summary>
    public class Child
    {
        public List<Child> children { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string url { get; set; }
    }
}
