/*
 * Stand-in for Outlook, a host program that this machine lacks. On Windows,
 * Interaction.CreateObject("Outlook.Application") reaches Outlook through COM; under Mono it makes
 * this class, found by its ProgId. It holds only what OutlookCalendarEvents calls: the MAPI
 * namespace's default calendar folder, whose appointments a test puts in Application.Calendar.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Outlook
{
    [ProgId("Outlook.Application")]
    public class Application
    {
        /// <summary>
        /// The default calendar folder (folder number 9), shared by every Application made.
        /// </summary>
        public static readonly Folder Calendar = new Folder();

        public NameSpace GetNamespace(string type)
        {
            if (type != "MAPI")
            {
                throw new ArgumentException("Only the MAPI namespace is held.", "type");
            }
            return new NameSpace();
        }
    }

    public class NameSpace
    {
        public Folder GetDefaultFolder(int folderType)
        {
            if (folderType != 9)
            {
                throw new ArgumentException("Only the calendar folder (9) is held.", "folderType");
            }
            return Application.Calendar;
        }
    }

    public class Folder
    {
        public List<AppointmentItem> Items { get; } = new List<AppointmentItem>();
    }

    public class AppointmentItem
    {
        public DateTime Start { get; set; }

        public string Subject { get; set; }
    }
}
