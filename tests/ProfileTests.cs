using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void MenusAreRebuiltFromTheFolderKeepingAHotkeyByName()
        {
            using (MainForm form = FormAccess.Start())
            {
                // This is the profile folder under ApplicationData, where each file becomes one
                // profile.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FormAccess.ProductName + ByteText.Decode(new byte[] { 11, 17, 8, 7, 4, 25, 11, 19, 12, 21, 26, 7, 6 }));
                // Empty files are enough because the menus use only the file names.
                File.WriteAllText(Path.Combine(folder, "Evening.xml"), "");
                File.WriteAllText(Path.Combine(folder, "Gaming.xml"), "");
                FormAccess.Call(form, "RebuildProfileMenus");
                ItemInfo evening = (ItemInfo)FormAccess.Call(form, "FindCommandShortcut", "Evening");
                evening.Key = Keys.F7;
                evening.Binding = BindingMode.Control;

                // A rebuild makes new ItemInfo objects but carries each key and binding over by
                // profile name, without adding a second shortcut entry.
                FormAccess.Call(form, "RebuildProfileMenus");
                ItemInfo rebuilt = (ItemInfo)FormAccess.Call(form, "FindCommandShortcut", "Evening");
                Assert.NotSame(evening, rebuilt);
                Assert.Equal(Keys.F7, rebuilt.Key);
                Assert.Equal(BindingMode.Control, rebuilt.Binding);
                // A profile that had no key stays at Keys.None.
                Assert.Equal(Keys.None, ((ItemInfo)FormAccess.Call(form, "FindCommandShortcut", "Gaming")).Key);
                Assert.Single(AppState.Shortcuts.FindAll(s => s.Command == "Evening"));

                ContextMenuStrip profileMenu = FormAccess.Get<ContextMenuStrip>(form, "ProfileMenu");
                ContextMenuStrip profileSubMenu = FormAccess.Get<ContextMenuStrip>(form, "profileSubMenu");
                // ProfileMenu keeps its two fixed items ahead of the files, while the submenu
                // holds only the files, in Directory.GetFiles order.
                Assert.Equal(2 + Directory.GetFiles(folder).Length, profileMenu.Items.Count);
                Assert.Equal(Directory.GetFiles(folder).Length, profileSubMenu.Items.Count);
                Assert.Same(FormAccess.Get<ToolStripMenuItem>(form, "SaveProfileMenuItem"), profileMenu.Items[0]);
                Assert.NotNull(((ToolStripMenuItem)profileSubMenu.Items[Array.IndexOf(Directory.GetFiles(folder), Path.Combine(folder, "Evening.xml"))]).ShortcutKeyDisplayString);
            }
        }

        [Fact]
        public void HotkeyMessageRunsOnlyASupportedAction()
        {
            using (MainForm form = FormAccess.Start())
            {
                ItemInfo hdmi = (ItemInfo)FormAccess.Call(form, "FindShortcut", HotkeyAction.InputHdmi1);
                hdmi.Key = Keys.F9;
                hdmi.Binding = BindingMode.Control | BindingMode.Alt;
                ItemInfo standby = (ItemInfo)FormAccess.Call(form, "FindShortcut", HotkeyAction.PowerStandby);
                standby.Key = Keys.F10;
                NativeMethods.Codes[0x60].Current = 1;
                NativeMethods.Codes[0xD6].Current = 1;

                // The key travels in wParam and the modifier bits in lParam, and 3 is sent with
                // the Control plus Alt binding.
                object[] args = { Message.Create(form.Handle, 32768, (IntPtr)Keys.F9, (IntPtr)3) };
                FormAccess.Call(form, "WndProc", args);
                Assert.Equal(17, NativeMethods.Codes[0x60].Current);

                // Power standby is not run from a hotkey, so the mode stays 1.
                args[0] = Message.Create(form.Handle, 32768, (IntPtr)Keys.F10, IntPtr.Zero);
                FormAccess.Call(form, "WndProc", args);
                Assert.Equal(1, NativeMethods.Codes[0xD6].Current);
                // Shortcuts are shared state, so the keys are cleared for later tests.
                hdmi.Key = standby.Key = Keys.None;
            }
        }

        [Fact]
        public void LookupsGiveNullWhenNothingMatches()
        {
            using (MainForm form = FormAccess.Start())
            {
                Assert.Null(FormAccess.Call(form, "FindShortcut", (HotkeyAction)999));
                Assert.Null(FormAccess.Call(form, "FindCommandShortcut", "no such profile"));
            }
        }
    }
}
