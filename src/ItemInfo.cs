using System.Windows.Forms;

/// <summary>
/// The kind of a device value that OpenItem reports: a momentary action or a set parameter.
/// </summary>
public enum ItemInfo
{
    Momentary = 0,
    SetParameter = 1
}

namespace App.Interop
{
    /// <summary>
    /// One hotkey: the action it runs, its key and modifier keys, and for a profile's hotkey the
    /// profile name in Command. IsSupported marks an action that the monitor supports.
    /// </summary>
    public class ItemInfo
    {
        public HotkeyAction Action;
        public Keys Key;
        public BindingMode Binding;
        public string Command = "";
        public bool IsSupported;

        public ItemInfo(HotkeyAction action)
        {
            Action = action;
        }
    }

    /// <summary>
    /// A hotkey's modifier keys.
    /// </summary>
    [System.Flags]
    public enum BindingMode
    {
        Alt = 1,
        Control = 2,
        Shift = 4
    }

    /// <summary>
    /// The modifier state that message 32768 carries in LParam, with the bits of BindingMode.
    /// </summary>
    public enum ControlCode
    {
    }
}
