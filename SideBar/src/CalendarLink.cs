/*
 * Lists calendar link choices; NoLink comes first, so it is value zero and the default.
 */
using System;

namespace SideBar_v2._0
{
    [Serializable]
    public enum CalendarLink
    {
       NoLink, Google, Microsoft, Outlook
    }
}
