using System.Collections.Generic;

namespace App.Interop
{
    /// <summary>
    /// One monitor, or one command of the settings file. Capabilities holds the monitor's
    /// capability string, and ParseCapabilities fills Model and Commands from it.
    /// </summary>
    public class CommandEntry
    {
        public bool Enabled;
        public string Name;
        public string FileName;
        public string Arguments;
        public string WindowTitle;
        public string WindowClass;
        public string ProcessName;
        public string Hotkey;
        public string Status;
        public List<CommandAction> Actions;
        public string Capabilities = "";
        public string Model = "";
        public string Description = "";
        public List<CommandAction> Commands = new List<CommandAction>();
    }

    /// <summary>
    /// One command code of the capability string and the values it lists.
    /// </summary>
    public class CommandAction
    {
        public byte Code;
        public List<int> Values;
    }
}
