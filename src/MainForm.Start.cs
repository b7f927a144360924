using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace App.Interop
{
    public partial class MainForm : Form
    {
        private List<CommandEntry> commandEntries = new List<CommandEntry>();
        /// <summary>
        /// One menu item per input source, at the index of its device value; index 0 is unused.
        /// inputMenuItems go to InputMenu and inputSubMenuItems to inputSubMenu.
        /// </summary>
        private List<ToolStripMenuItem> inputMenuItems = new List<ToolStripMenuItem>();
        private List<ToolStripMenuItem> inputSubMenuItems = new List<ToolStripMenuItem>();

        public MainForm()
        {
            InitializeComponent();
            for (int i = 0; i <= (int)MenuKind.Hdmi2; i++)
            {
                string text = i == 0 ? "" : ((MenuKind)i).ToString();
                inputMenuItems.Add(new ToolStripMenuItem(text, null, OnInputMenuClick));
                inputSubMenuItems.Add(new ToolStripMenuItem(text, null, OnInputMenuClick));
            }
            LoadSettings();
            ResetControls();
            RebuildProfileMenus();
            this.FormClosed += (sender, e) => SaveSettings();
        }

        /// <summary>
        /// Opens the monitor, reads its capabilities (or builds them by probing when it gives
        /// none) into commandEntries[0] and fills the controls from them.
        /// </summary>
        private void RefreshEntries()
        {
            string capabilities;
            if (!TryOpenDevice() || DeviceSlots == null)
            {
                TryEnumerateDevices();
            }
            if (DeviceSlots == null)
            {
                return;
            }
            if (commandEntries.Count == 0)
            {
                commandEntries.Add(new CommandEntry());
            }
            commandEntries[0].Description = DeviceSlots[0].Description;
            if (NativeMethods.ReadCapabilities(DeviceSlots[0].Handle, out capabilities) && capabilities != "")
            {
                commandEntries[0].Capabilities = capabilities;
            }
            else
            {
                commandEntries[0].Capabilities = BuildConfigString();
            }
            ParseCapabilities(0);
            ApplyDeviceState(0);
        }

        private ItemInfo FindShortcut(HotkeyAction action)
        {
            for (int i = 0; i < AppState.Shortcuts.Count; i++)
            {
                if (AppState.Shortcuts[i].Action == action)
                {
                    return AppState.Shortcuts[i];
                }
            }
            return null;
        }

        private ItemInfo FindCommandShortcut(string command)
        {
            for (int i = 0; i < AppState.Shortcuts.Count; i++)
            {
                if (AppState.Shortcuts[i].Action == HotkeyAction.CustomCommand && AppState.Shortcuts[i].Command == command)
                {
                    return AppState.Shortcuts[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Marks the action as one the monitor supports, so its hotkey runs.
        /// </summary>
        private void EnableAction(HotkeyAction action)
        {
            FindShortcut(action).IsSupported = true;
        }

        /// <summary>
        /// The power button is enabled while one of its menu's modes is.
        /// </summary>
        private void RefreshActionMenus()
        {
            PowerButton.Enabled = PowerOnMenuItem.Enabled || PowerStandbyMenuItem.Enabled || PowerSuspendMenuItem.Enabled || PowerOffMenuItem.Enabled || PowerOffButtonMenuItem.Enabled;
        }

        /// <summary>
        /// Runs the shortcut with this key and modifier state: a power mode or an input the
        /// monitor supports, or a profile.
        /// </summary>
        private void HandleHotkey(Keys key, ControlCode code)
        {
            for (int i = 0; i < AppState.Shortcuts.Count; i++)
            {
                ItemInfo shortcut = AppState.Shortcuts[i];
                if (shortcut.Key != key || shortcut.Binding != (BindingMode)code)
                {
                    continue;
                }
                if (shortcut.Action == HotkeyAction.CustomCommand)
                {
                    LoadProfile(shortcut.Command);
                }
                else if (shortcut.IsSupported && shortcut.Action >= HotkeyAction.PowerOn && shortcut.Action <= HotkeyAction.PowerOffButton)
                {
                    ApplyPowerMode(shortcut.Action - HotkeyAction.PowerOn + 1);
                }
                else if (shortcut.IsSupported && shortcut.Action >= HotkeyAction.InputVga1 && shortcut.Action <= HotkeyAction.InputHdmi2)
                {
                    ApplyInput((int)MenuKind.Vga1 + (shortcut.Action - HotkeyAction.InputVga1));
                }
                return;
            }
        }

        /// <summary>
        /// The shortcut's key with its modifier keys.
        /// </summary>
        private Keys GetProfileHotkey(ItemInfo shortcut)
        {
            Keys hotkey = shortcut.Key;
            if ((shortcut.Binding & BindingMode.Alt) != 0) hotkey |= Keys.Alt;
            if ((shortcut.Binding & BindingMode.Control) != 0) hotkey |= Keys.Control;
            if ((shortcut.Binding & BindingMode.Shift) != 0) hotkey |= Keys.Shift;
            return hotkey;
        }

        /// <summary>
        /// Shows the profile's hotkey beside its items in both profile menus.
        /// </summary>
        private void SetProfileHotkey(string name, Keys hotkey)
        {
            string text = hotkey == Keys.None ? null : new KeysConverter().ConvertToString(hotkey);
            for (int i = 2; i < ProfileMenu.Items.Count; i++)
            {
                if (ProfileMenu.Items[i].Text == name) ((ToolStripMenuItem)ProfileMenu.Items[i]).ShortcutKeyDisplayString = text;
            }
            for (int i = 0; i < profileSubMenu.Items.Count; i++)
            {
                if (profileSubMenu.Items[i].Text == name) ((ToolStripMenuItem)profileSubMenu.Items[i]).ShortcutKeyDisplayString = text;
            }
        }

        /// <summary>
        /// Appends a line to the log file beside the settings, named after the program.
        /// </summary>
        private void AppendLog(string text)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, Application.ProductName + ".log"), DateTime.Now.ToString("s") + " " + text + Environment.NewLine);
        }

        private void OnReportMenuClick(object sender, EventArgs e)
        {
            try
            {
                MessageBox.Show(CollectRegionReport(true), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
