using System;
using System.Collections.Generic;

namespace App.Interop
{
    /// <summary>
    /// The program's state that the settings file keeps. Shortcuts holds one hotkey per action
    /// but CustomCommand, None first; RebuildProfileMenus adds one per profile.
    /// </summary>
    public static class AppState
    {
        public static int LaunchCount { get; set; }
        public static uint AlertInterval { get; set; }
        public static Language CurrentLanguage { get; set; }
        public static List<ItemInfo> Shortcuts = new List<ItemInfo>();

        static AppState()
        {
            foreach (HotkeyAction action in Enum.GetValues(typeof(HotkeyAction)))
            {
                if (action != HotkeyAction.CustomCommand)
                {
                    Shortcuts.Add(new ItemInfo(action));
                }
            }
        }
    }

    public static class AutoStart
    {
        /// <summary>
        /// The install date, stored as the sum of year, month and day.
        /// </summary>
        public static int InstallDate { get; set; }
    }
}
