/*
 * Handles MainForm's device controls: the paired sliders and numeric boxes, the preset list,
 * profile files, the power and input menus, and a scan of device addresses. A control change is
 * sent through WaitForWrite with a byte code. Controls are refreshed from WaitForValue with their
 * own change handlers detached, so that a refresh does not write the same value back.
 * commandEntries[0].Commands lists the codes the device exposes, and HasEntry, FindItemIndex,
 * ReadEntryAt and the reload loops all search it. Profiles are XML files in a folder under the
 * roaming application data, which RebuildProfileMenus lists, SaveProfile writes and LoadProfile
 * replays onto the device.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Runtime.InteropServices;

namespace App.Interop
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Lists each address that OpenItem accepts but that has no matching Code in
        /// commandEntries[0].Commands. Each line holds the address and the two integers the native
        /// call wrote. Returns an empty string when every accepted address is already known.
        /// </summary>
        private string CollectRegionReport(bool fullRange)
        {
            global::ItemInfo codeType = 0;
            IntPtr current = IntPtr.Zero;
            IntPtr maximum = IntPtr.Zero;
            bool success = false;
            // address is a byte, so the scan loop below ends on an explicit check at 255 rather
            // than on a counter test.
            byte address = 0;
            StringBuilder buffer = new StringBuilder();
            try
            {
                // Each block holds one 32-bit integer for OpenItem to fill, and Marshal.ReadInt32
                // reads it back. If the second allocation throws, the finally block still frees
                // the first, because current is already non-zero by then.
                current = Marshal.AllocCoTaskMem(4);
                maximum = Marshal.AllocCoTaskMem(4);
                // The start address is 0 for a full scan and 224 otherwise. Example: fullRange
                // false probes 224 through 255, which is 32 addresses, while true probes all 256.
                if (!fullRange)
                {
                    address = 224;
                }
                while (true)
                {
                    // The same two blocks are reused for every address. Their contents are read
                    // right after a successful call, before the next call can overwrite them.
                    success = NativeMethods.OpenItem(DeviceSlots[0].Handle, address, out codeType, current, maximum);
                    if (success)
                    {
                        // success is reused from here as a found-in-Commands flag, and is only set
                        // back to true by a matching Code.
                        success = false;
                        for (int i = 0; i < commandEntries[0].Commands.Count; i++)
                        {
                            if (commandEntries[0].Commands[i].Code == address)
                            {
                                success = true;
                                break;
                            }
                        }
                        if (!success)
                        {
                            // Only addresses that OpenItem accepts and Commands does not list
                            // reach this point. ReadInt32 picks up the values OpenItem left in the
                            // blocks for this address.
                            buffer.AppendLine(address.ToString(ByteText.Decode(new byte[] { 11, 0, 25, 0 })) + ByteText.Decode(new byte[] { 7, 8, 16, 0 }) + Marshal.ReadInt32(current) + ByteText.Decode(new byte[] { 5, 28 }) + Marshal.ReadInt32(maximum));
                        }
                    }
                    // The test comes before the increment. A byte at 255 incremented in an
                    // unchecked context wraps to 0, so without this break the scan would restart
                    // from 0 and never end.
                    if (address == 255)
                    {
                        break;
                    }
                    address++;
                }
            }
            finally
            {
                // The blocks are freed in finally, so an exception from OpenItem or from the
                // Commands lookup does not leave them allocated.
                if (current != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(current);
                    current = IntPtr.Zero;
                }
                if (maximum != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(maximum);
                    maximum = IntPtr.Zero;
                }
            }
            // The result is an empty string when no line was appended.
            return buffer.ToString();
        }

        /// <summary>
        /// Chooses a threshold from form state and returns true only when elapsed strictly exceeds
        /// it. The threshold is 10000 when selectedIndex is above 0, otherwise 3000 while
        /// isUpdating is true, otherwise 1000. Example: selectedIndex 0, isUpdating false and
        /// elapsed 1000 give false, and 1001 gives true. A selectedIndex of 0 or below takes the
        /// lower two branches.
        /// </summary>
        private bool IsAboveLimit(long elapsed)
        {
            bool result = false;
            if (selectedIndex > 0)
            {
                if (elapsed > 10000)
                {
                    result = true;
                }
            }
            else
            {
                if (isUpdating == true)
                {
                    if (elapsed > 3000)
                    {
                        result = true;
                    }
                }
                else
                {
                    if (elapsed > 1000)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        protected override void WndProc(ref Message msg)
        {
            int message = msg.Msg;
            // Only hotkeyMessage is acted on here. displayChangeMessage is filtered out first and,
            // like every other message, simply goes on to base.WndProc.
            if (message != displayChangeMessage)
            {
                if (message == hotkeyMessage)
                {
                    // WParam is narrowed to an int and cast to Keys, and LParam to ControlCode,
                    // before HandleHotkey runs.
                    HandleHotkey((Keys)msg.WParam.ToInt32(), (ControlCode)msg.LParam.ToInt32());
                }
            }
            // This runs for every message, handled or not, so the default form processing still
            // takes place.
            base.WndProc(ref msg);
        }
        /// <summary>
        /// Sends the selected preset's value to code 20. It then reloads codes 22, 24 and 26 into
        /// their control pairs when the preset name holds the marker text, or zeroes and disables
        /// those pairs through ResetSliders when it does not.
        /// </summary>
        private void OnPresetIndexChanged(object sender, EventArgs e)
        {
            String presetName = "";
            int value = 0;
            try
            {
                // The -1 makes ReadEntryAt find the code-20 entry itself. The value comes from its
                // Values list at the same position as the selected combo box item.
                ReadEntryAt(-1, presetComboBox.SelectedIndex, out value, out presetName);
                // The write comes before the marker test, so the dependent codes are read back
                // after the device has received the new preset.
                WaitForWrite(20, value);
                if (presetName.Contains(ByteText.Decode(new byte[] { 10, 21, 25, 22, 10, 28, 16 })) == true)
                {
                    bool isOK = false;
                    NumericUpDown numeric = null;
                    TrackBar track = null;
                    Int32 maximum = 0;
                    for (int i = 0; i < commandEntries[0].Commands.Count; i++)
                    {
                        // This mapping matches NumericValueChanged. Code 24 pairs slider4Value
                        // with slider5, and code 26 pairs slider5Value with slider4.
                        switch (commandEntries[0].Commands[i].Code)
                        {
                            case 22:
                                numeric = slider3Value;
                                track = slider3;
                                break;
                            case 24:
                                numeric = slider4Value;
                                track = slider5;
                                break;
                            case 26:
                                numeric = slider5Value;
                                track = slider4;
                                break;
                        }
                        if (track != null)
                        {
                            // value and maximum serve only as out targets here, and only value is
                            // applied to the controls.
                            isOK = WaitForValue(commandEntries[0].Commands[i].Code, out value, out maximum);
                            if (isOK == true)
                            {
                                numeric.Enabled = true;
                                // Handlers are detached around each assignment, so loading a
                                // device value does not raise NumericValueChanged or
                                // TrackValueChanged, which would write that value straight back.
                                numeric.ValueChanged -= NumericValueChanged;
                                numeric.Value = value;
                                numeric.ValueChanged += NumericValueChanged;
                                track.Enabled = true;
                                track.ValueChanged -= TrackValueChanged;
                                track.Value = value;
                                track.ValueChanged += TrackValueChanged;
                            }
                            // track is reset so that a later code outside 22, 24 and 26 does not
                            // reuse this pair. numeric is not reset, but it is only used when
                            // track is set.
                            track = null;
                        }
                    }
                }
                else
                {
                    ResetSliders();
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere, including in ReadEntryAt, stops the reload at that point.
                // Controls already updated keep their new values.
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Zeroes and disables the pairs for codes 22, 24 and 26 with their handlers detached, so
        /// nothing is sent to the device. Assigning 0 throws if a control's Minimum is above 0,
        /// because NumericUpDown and TrackBar reject out-of-range values.
        /// </summary>
        private void ResetSliders()
        {
            slider3Value.ValueChanged -= NumericValueChanged;
            slider3Value.Value = 0;
            slider3Value.Enabled = false;
            slider3Value.ValueChanged += NumericValueChanged;
            slider3.ValueChanged -= TrackValueChanged;
            slider3.Value = 0;
            slider3.Enabled = false;
            slider3.ValueChanged += TrackValueChanged;
            slider4Value.ValueChanged -= NumericValueChanged;
            slider4Value.Value = 0;
            slider4Value.Enabled = false;
            slider4Value.ValueChanged += NumericValueChanged;
            slider5.ValueChanged -= TrackValueChanged;
            slider5.Value = 0;
            slider5.Enabled = false;
            slider5.ValueChanged += TrackValueChanged;
            slider5Value.ValueChanged -= NumericValueChanged;
            slider5Value.Value = 0;
            slider5Value.Enabled = false;
            slider5Value.ValueChanged += NumericValueChanged;
            slider4.ValueChanged -= TrackValueChanged;
            slider4.Value = 0;
            slider4.Enabled = false;
            slider4.ValueChanged += TrackValueChanged;
        }
        /// <summary>
        /// Maps the changed NumericUpDown to its code and its partner TrackBar, writes the value,
        /// then mirrors it onto the track. Example: setting slider4Value to 40 writes 40 to code 24
        /// and then sets slider5 to 40.
        /// </summary>
        private void NumericValueChanged(object sender, EventArgs e)
        {
            TrackBar tb = null;
            byte currentDataCommandByte = 0x00;
            int currentDataCommandValue = 0;
            if (sender == slider1Value)
            {
                currentDataCommandByte = 16;
                // The (int) cast on the decimal Value drops any fraction toward zero, so 12.7 is
                // sent as 12.
                currentDataCommandValue = (int)slider1Value.Value;
                tb = slider1;
            }
            else if (sender == slider2Value)
            {
                currentDataCommandByte = 18;
                currentDataCommandValue = (int)slider2Value.Value;
                tb = slider2;
            }
            else if (sender == slider3Value)
            {
                currentDataCommandByte = 22;
                currentDataCommandValue = (int)slider3Value.Value;
                tb = slider3;
            }
            else if (sender == slider4Value)
            {
                currentDataCommandByte = 24;
                currentDataCommandValue = (int)slider4Value.Value;
                // slider4Value is paired with the slider5 track, and slider5Value below with
                // slider4. The same crossing appears in TrackValueChanged, ResetSliders,
                // ApplyReset and the profile code.
                tb = slider5;
            }
            else if (sender == slider5Value)
            {
                currentDataCommandByte = 26;
                currentDataCommandValue = (int)slider5Value.Value;
                tb = slider4;
            }
            else if (sender == slider6Value)
            {
                currentDataCommandByte = 108;
                currentDataCommandValue = (int)slider6Value.Value;
                tb = slider6;
            }
            else if (sender == slider7Value)
            {
                currentDataCommandByte = 110;
                currentDataCommandValue = (int)slider7Value.Value;
                tb = slider7;
            }
            else if (sender == slider8Value)
            {
                currentDataCommandByte = 112;
                currentDataCommandValue = (int)slider8Value.Value;
                tb = slider8;
            }
            try
            {
                // The track is updated after this call whether WaitForWrite reports success or
                // not. Only an exception skips the mirroring.
                WaitForWrite(currentDataCommandByte, currentDataCommandValue);
                // TrackValueChanged is detached so that mirroring does not send the same value to
                // the device a second time.
                tb.ValueChanged -= TrackValueChanged;
                tb.Value = currentDataCommandValue;
                tb.ValueChanged += TrackValueChanged;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// The counterpart of NumericValueChanged for the TrackBars. It uses the same code table,
        /// writes the track value, and mirrors it into the NumericUpDown with NumericValueChanged
        /// detached.
        /// </summary>
        private void TrackValueChanged(object sender, EventArgs e)
        {
            NumericUpDown numeric = null;
            byte currentDataCommandByte = 0x00;
            int currentDataCommandValue = 0;
            if (sender == slider1)
            {
                currentDataCommandByte = 16;
                currentDataCommandValue = slider1.Value;
                numeric = slider1Value;
            }
            else if (sender == slider2)
            {
                currentDataCommandByte = 18;
                currentDataCommandValue = slider2.Value;
                numeric = slider2Value;
            }
            else if (sender == slider3)
            {
                currentDataCommandByte = 22;
                currentDataCommandValue = slider3.Value;
                numeric = slider3Value;
            }
            else if (sender == slider5)
            {
                // slider5 belongs to code 24 and slider4 to code 26, which keeps each track tied
                // to the same numeric box that NumericValueChanged updates.
                currentDataCommandByte = 24;
                currentDataCommandValue = slider5.Value;
                numeric = slider4Value;
            }
            else if (sender == slider4)
            {
                currentDataCommandByte = 26;
                currentDataCommandValue = slider4.Value;
                numeric = slider5Value;
            }
            else if (sender == slider6)
            {
                currentDataCommandByte = 108;
                currentDataCommandValue = slider6.Value;
                numeric = slider6Value;
            }
            else if (sender == slider7)
            {
                currentDataCommandByte = 110;
                currentDataCommandValue = slider7.Value;
                numeric = slider7Value;
            }
            else if (sender == slider8)
            {
                currentDataCommandByte = 112;
                currentDataCommandValue = slider8.Value;
                numeric = slider8Value;
            }
            try
            {
                WaitForWrite(currentDataCommandByte, currentDataCommandValue);
                numeric.ValueChanged -= NumericValueChanged;
                // Assigning the int to the decimal Value throws if it lies outside the
                // NumericUpDown's range. The catch then reports the error after the device write
                // has already happened.
                numeric.Value = currentDataCommandValue;
                numeric.ValueChanged += NumericValueChanged;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Works the reverse of ReadEntryAt. It finds the first position whose Values item equals
        /// value and returns that position with the presetComboBox text at the same index, so
        /// Values and Items are treated as parallel lists. Example: Values 3, 5, 8 with value 5
        /// give index 1 and the text of Items[1]. With no match, index stays 0 and name stays
        /// empty.
        /// </summary>
        private void FindItemIndex(int entryIndex, int value, out int index, out String name)
        {
            index = 0;
            name = "";
            // -1 requests a search for the entry whose Code is 20, and the first such entry is
            // used. Any other entryIndex is taken as a direct position in Commands.
            if (entryIndex == -1)
            {
                for (int k = 0; k < commandEntries[0].Commands.Count; k++)
                {
                    if (commandEntries[0].Commands[k].Code == 20)
                    {
                        entryIndex = k;
                        break;
                    }
                }
            }
            for (int k = 0; k < commandEntries[0].Commands[entryIndex].Values.Count; k++)
            {
                if (commandEntries[0].Commands[entryIndex].Values[k] == value)
                {
                    index = k;
                    // Items is indexed by the Values position, so the combo box must hold an item
                    // at every position Values can match.
                    name = presetComboBox.Items[k].ToString();
                    return;
                }
            }
        }
        /// <summary>
        /// Returns the value and combo box text stored at position, in the code-20 entry or in the
        /// entry at entryIndex when one is given. position must be a valid index in both Values and
        /// presetComboBox.Items. A combo box with no selection reports SelectedIndex -1, which is
        /// not valid.
        /// </summary>
        private void ReadEntryAt(int entryIndex, int position, out int value, out String name)
        {
            if (entryIndex == -1)
            {
                for (int k = 0; k < commandEntries[0].Commands.Count; k++)
                {
                    if (commandEntries[0].Commands[k].Code == 20)
                    {
                        entryIndex = k;
                        break;
                    }
                }
            }
            value = commandEntries[0].Commands[entryIndex].Values[position];
            name = presetComboBox.Items[position].ToString();
        }
        /// <summary>
        /// Makes sure the profile folder exists, then rebuilds both profile menus and the
        /// CustomCommand shortcuts from the files it holds. Hotkeys survive for profiles whose
        /// names still match a file. OnProfileMenuClick calls it after a save so that the new file
        /// appears.
        /// </summary>
        private void RebuildProfileMenus()
        {
            // This is the same folder path that OnProfileMenuClick gives the save dialog, and the
            // one under which LoadProfile looks for a profile.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName + ByteText.Decode(new byte[] { 11, 17, 8, 7, 4, 25, 11, 19, 12, 21, 26, 7, 6 }));
            if (Directory.Exists(folder) == false)
            {
                // Only on first creation is a folder beside the executable carried over: its
                // matching files are copied in and that folder is then deleted with its contents.
                // The destination was just created, so File.Copy finds no existing file to collide
                // with.
                Directory.CreateDirectory(folder);
                if (Directory.Exists(Path.Combine(Application.StartupPath, ByteText.Decode(new byte[] { 10, 1, 25, 6, 10, 28, 27, 5, 14, 17, 25, 16 }))) == true)
                {
                    string[] files = Directory.GetFiles(Path.Combine(Application.StartupPath, ByteText.Decode(new byte[] { 10, 1, 25, 6, 10, 28, 27, 5, 14, 17, 25, 21, 24 })), ByteText.Decode(new byte[] { 5, 8, 23, 2, 20 }), SearchOption.TopDirectoryOnly);
                    for (int i = 0; i < files.Length; i++)
                    {
                        System.IO.File.Copy(files[i], Path.Combine(folder, Path.GetFileName(files[i])));
                    }
                    Directory.Delete(Path.Combine(Application.StartupPath, ByteText.Decode(new byte[] { 10, 1, 25, 6, 10, 28, 27, 5, 14, 17, 25, 16 })), true);
                }
            }
            // Removes items from the end down to index 2, so the first two ProfileMenu entries
            // stay and only profile items are dropped. Each item is unhooked and disposed before
            // the list is rebuilt.
            for (int i = ProfileMenu.Items.Count - 1; i >= 2; i--)
            {
                ToolStripItem k = ProfileMenu.Items[i];
                k.Click -= OnProfileMenuClick;
                ProfileMenu.Items.Remove(k);
                k.Dispose();
            }
            // profileSubMenu holds only profile items, so it is emptied completely.
            for (int i = profileSubMenu.Items.Count - 1; i >= 0; i--)
            {
                ToolStripItem k = profileSubMenu.Items[i];
                k.Click -= OnProfileMenuClick;
                profileSubMenu.Items.Remove(k);
                k.Dispose();
            }
            // Pull every CustomCommand shortcut out of the settings and keep its Key and Binding. The
            // list is then rebuilt from the files on disk. A profile whose file is gone loses its
            // hotkey, and a new file gets a fresh entry.
            List<ItemInfo> savedEntries = new List<ItemInfo>();
            // RemoveAt shifts later items down, so i-- stops the loop from skipping one. Example:
            // with CustomCommand shortcuts at 0 and 1, removing the first moves the second to 0,
            // and i-- makes the next pass check index 0 again.
            for (int i = 0; i < AppState.Shortcuts.Count; i++)
            {
                if (AppState.Shortcuts[i].Action == HotkeyAction.CustomCommand)
                {
                    ItemInfo entry = new ItemInfo(HotkeyAction.CustomCommand);
                    entry.Key = AppState.Shortcuts[i].Key;
                    entry.Binding = AppState.Shortcuts[i].Binding;
                    entry.Command = AppState.Shortcuts[i].Command;
                    savedEntries.Add(entry);
                    AppState.Shortcuts.RemoveAt(i);
                    i--;
                }
            }
            // Every file in the folder becomes a profile, whatever its extension. Two files that
            // share a base name give two items with the same text and two shortcuts with the same
            // Command.
            string[] profileFiles = Directory.GetFiles(folder);
            string profileName = "";
            for (int i = 0; i < profileFiles.Length; i++)
            {
                profileName = Path.GetFileNameWithoutExtension(profileFiles[i]);
                ToolStripMenuItem profileItem = new ToolStripMenuItem();
                profileItem.Text = profileName;
                profileItem.Click += OnProfileMenuClick;
                ProfileMenu.Items.Add(profileItem);
                ToolStripMenuItem profileSubItem = new ToolStripMenuItem();
                profileSubItem.Text = profileName;
                profileSubItem.Click += OnProfileMenuClick;
                profileSubMenu.Items.Add(profileSubItem);
                // A new shortcut carries only the profile name as its Command. Key and Binding
                // stay at their defaults unless the loop below restores them.
                ItemInfo entry = new ItemInfo(HotkeyAction.CustomCommand);
                entry.Command = profileName;
                AppState.Shortcuts.Add(entry);
            }
            for (int i = 0; i < AppState.Shortcuts.Count; i++)
            {
                if (AppState.Shortcuts[i].Action == HotkeyAction.CustomCommand)
                {
                    for (int k = 0; k < savedEntries.Count; k++)
                    {
                        // Hotkeys are restored by exact name match. Every CustomCommand shortcut is then
                        // registered, even one that found no saved hotkey.
                        if (AppState.Shortcuts[i].Command == savedEntries[k].Command)
                        {
                            // When several saved entries share a Command, the last one in
                            // savedEntries wins, because the inner loop does not stop at the first
                            // match.
                            AppState.Shortcuts[i].Key = savedEntries[k].Key;
                            AppState.Shortcuts[i].Binding = savedEntries[k].Binding;
                        }
                    }
                    SetProfileHotkey(AppState.Shortcuts[i].Command, GetProfileHotkey(AppState.Shortcuts[i]));
                }
            }
            // The item is added and removed at once, so the menu contents end unchanged. The button
            // offset is then taken from ProfileMenu.Height after the rebuild, so it follows the
            // number of profile items.
            ToolStripMenuItem placeholder = new ToolStripMenuItem();
            placeholder.Text = "";
            ProfileMenu.Items.Add(placeholder);
            ProfileMenu.Items.Remove(placeholder);
            ProfileButton.Offset = new Point(0, -ProfileMenu.Height);
        }
        /// <summary>
        /// SaveProfileMenuItem opens the save dialog. Every other item is a profile entry whose Text is
        /// the profile name to load.
        /// </summary>
        private void OnProfileMenuClick(object sender, EventArgs e)
        {
            // Control.Update makes the form paint any invalidated areas now, before the dialog
            // opens or the profile loads.
            this.Update();
            if (sender == SaveProfileMenuItem)
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName + ByteText.Decode(new byte[] { 11, 17, 8, 7, 4, 25, 11, 19, 12, 21, 26, 7, 6 }));
                // The dialog opens in the profile folder with an empty name, so an earlier choice
                // is not prefilled.
                saveDialog.InitialDirectory = folder;
                saveDialog.FileName = "";
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    SaveProfile(saveDialog.FileName);
                    // Rebuilding after a save adds the new file to both menus and gives it a
                    // CustomCommand shortcut.
                    RebuildProfileMenus();
                }
                return;
            }
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            // Text is the file name without extension, as RebuildProfileMenus set it. LoadProfile
            // adds the folder and a fixed suffix to turn it back into a path.
            LoadProfile(menuItem.Text);
        }
        /// <summary>
        /// Builds the profile XML as a string from fixed text fragments and the current control
        /// values, parses it, then saves it to path. Each value is appended between its two
        /// fragments only when HasEntry finds its code. Otherwise nothing goes there, and
        /// LoadProfile skips such empty nodes.
        /// </summary>
        private void SaveProfile(string path)
        {
            StringBuilder xml = new StringBuilder();
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 31, 23, 16, 27, 11, 12, 4, 1, 27, 6, 10, 28, 19, 19, 13, 5, 23, 22, 28, 15, 9, 2, 6, 4, 23, 3, 0, 8, 17, 31, 7, 24 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 24, 7, 4, 25, 11, 19, 12, 21, 26, 3, 28 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 22, 7, 10, 27, 11, 9, 13, 25, 16, 22, 28, 24, 27, 5, 7, 24 }));
            if (HasEntry(16) == true)
            {
                xml.Append(slider1.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 22, 24, 29, 11, 13, 13, 5, 23, 6, 2, 27, 19, 3, 12, 20, 31, 0 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 17, 22, 30, 27, 19, 20, 14, 9, 16, 23, 6, 29, 1, 30, 0 }));
            if (HasEntry(18) == true)
            {
                xml.Append(slider2.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 22, 6, 27, 27, 14, 14, 17, 25, 6, 2, 28, 27, 20, 7, 24 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 17, 22, 30, 27, 3, 15, 14, 9, 8, 7, 4, 25, 11, 19, 12, 21, 26, 3, 28 }));
            // The preset is taken from the combo box selection through ReadEntryAt and formatted
            // with a fixed format string. LoadProfile parses this node with Convert.ToInt32 in
            // base 16, so the two must agree.
            if (HasEntry(20) == true)
            {
                int presetValue = 0;
                String presetName = "";
                ReadEntryAt(-1, presetComboBox.SelectedIndex, out presetValue, out presetName);
                xml.Append(ByteText.Decode(new byte[] { 6, 1, 28, 0 }) + presetValue.ToString(ByteText.Decode(new byte[] { 11, 0 })));
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 22, 6, 27, 27, 12, 13, 29, 25, 5, 0, 28, 19, 5, 14, 13, 18, 23, 8, 15, 16 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 25, 6, 10, 25, 2, 7, 12, 5, 20, 22, 28, 15, 16 }));
            if (HasEntry(22) == true)
            {
                xml.Append(slider3.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 23, 4, 25, 11, 4, 8, 29, 16, 22, 18, 27, 17, 30, 0 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 19, 23, 4, 25, 11, 5, 13, 25, 3, 22, 2, 26, 11, 14, 7, 24 }));
            // Code 24 is saved from slider5 and code 26 from slider4, the same pairing the change
            // handlers use. LoadProfile restores each value to the same track.
            if (HasEntry(24) == true)
            {
                xml.Append(slider5.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 22, 14, 28, 19, 5, 12, 21, 23, 4, 14, 24, 11, 9, 13, 24, 31, 0 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 17, 6, 24, 29, 11, 5, 8, 29, 16, 22, 18, 27, 17, 30, 0 }));
            if (HasEntry(26) == true)
            {
                xml.Append(slider4.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 22, 4, 27, 3, 21, 12, 21, 3, 22, 2, 26, 11, 14, 7, 24 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 25, 6, 10, 25, 2, 2, 13, 17, 16, 22, 6, 26, 26, 12, 12, 21, 27, 6, 10, 27, 1, 30, 0 }));
            if (HasEntry(108) == true)
            {
                xml.Append(slider6.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 23, 4, 25, 11, 4, 8, 9, 22, 6, 2, 24, 27, 11, 9, 17, 18, 23, 12, 25, 11, 12, 7, 24 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 19, 23, 4, 25, 11, 5, 13, 25, 1, 6, 24, 24, 11, 3, 13, 13, 6, 6, 10, 29, 19, 5, 13, 16, 31, 0 }));
            if (HasEntry(110) == true)
            {
                xml.Append(slider7.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 22, 14, 28, 19, 5, 12, 21, 23, 4, 4, 27, 3, 1, 12, 13, 21, 20, 24, 25, 11, 22, 12, 21, 22, 3, 28 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 17, 17, 6, 24, 29, 11, 5, 8, 9, 22, 6, 2, 24, 27, 11, 9, 17, 18, 23, 12, 25, 11, 12, 7, 24 }));
            if (HasEntry(112) == true)
            {
                xml.Append(slider8.Value.ToString());
            }
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 22, 4, 27, 3, 21, 12, 21, 1, 6, 24, 24, 11, 3, 13, 13, 6, 6, 10, 29, 19, 5, 13, 16, 31, 0 }));
            xml.Append(ByteText.Decode(new byte[] { 7, 16, 23, 23, 0, 28, 19, 5, 14, 13, 18, 23, 8, 15, 16 }));
            XmlDocument document = new XmlDocument();
            // Parsing before Save means a string that is not well-formed XML throws here, and no
            // file is written.
            document.LoadXml(xml.ToString());
            document.Save(path);
        }
        /// <summary>
        /// Reads the named profile file and replays the stored values onto the device in a fixed
        /// order: 16, 18, the preset 20, then 22, 24 and 26 for a marker preset only, then 108, 110
        /// and 112. A value is sent only when HasEntry finds the code, its node exists and its text
        /// is not empty. The track is set only after WaitForWrite succeeds.
        /// </summary>
        private void LoadProfile(string name)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName + ByteText.Decode(new byte[] { 11, 17, 8, 7, 4, 25, 11, 19, 12, 21, 26, 7, 6, 23, 0 }) + name + ByteText.Decode(new byte[] { 5, 25, 18, 22, 26, 28, 0 }));
            XmlDocument document = new XmlDocument();
            // With no resolver, loading does not fetch any external DTD or entity the file refers
            // to.
            document.XmlResolver = null;
            XmlNode node = null;
            int value = 0;
            bool written = false;
            bool userPreset = false;
            try
            {
                document.Load(path);
                if (HasEntry(16) == true)
                {
                    node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 22, 24, 29, 11, 13, 13, 5, 23, 6, 2, 27, 19, 3, 12, 20 }));
                    if (node != null)
                    {
                        if (node.InnerText != "")
                        {
                            // Convert.ToInt32 throws on non-numeric text. The catch below then
                            // ends the load, and the values already sent stay on the device.
                            value = Convert.ToInt32(node.InnerText);
                            written = WaitForWrite(16, value);
                            if (written == true)
                            {
                                // TrackValueChanged stays attached here. If this assignment
                                // changes the value, that handler runs, writes the value to code
                                // 16 again and updates slider1Value.
                                slider1.Value = value;
                            }
                        }
                    }
                }
                if (HasEntry(18) == true)
                {
                    node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 22, 6, 27, 27, 14, 14, 17, 25, 6, 2, 28, 27, 20, 0 }));
                    if (node != null)
                    {
                        if (node.InnerText != "")
                        {
                            value = Convert.ToInt32(node.InnerText);
                            written = WaitForWrite(18, value);
                            if (written == true)
                            {
                                slider2.Value = value;
                            }
                        }
                    }
                }
                if (HasEntry(20) == true)
                {
                    node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 22, 6, 27, 27, 12, 13, 29, 25, 5, 0, 28, 19, 5, 14, 13, 18, 23, 8 }));
                    if (node != null)
                    {
                        if (node.InnerText != "")
                        {
                            int itemIndex = 0;
                            String itemName = "";
                            // The preset is read in base 16 to match the format SaveProfile uses
                            // for this node.
                            value = Convert.ToInt32(node.InnerText, 16);
                            FindItemIndex(-1, value, out itemIndex, out itemName);
                            // Unlike in ApplyReset, SelectedIndexChanged is not detached here. A
                            // change of index therefore also runs OnPresetIndexChanged, which
                            // writes code 20 and reloads the marker-dependent sliders. If the
                            // value is not found, FindItemIndex gives index 0 and an empty name.
                            presetComboBox.SelectedIndex = itemIndex;
                            if (itemName.Contains(ByteText.Decode(new byte[] { 10, 21, 25, 22, 10, 28, 16 })) == true)
                            {
                                userPreset = true;
                            }
                        }
                    }
                }
                // Codes 22, 24 and 26 follow the preset, so the file's values are applied after
                // any reload that the preset change started through OnPresetIndexChanged.
                if (userPreset == true)
                {
                    if (HasEntry(22) == true)
                    {
                        node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 23, 4, 25, 11, 4, 8, 29, 16, 22, 18, 27, 16 }));
                        if (node != null)
                        {
                            if (node.InnerText != "")
                            {
                                value = Convert.ToInt32(node.InnerText);
                                written = WaitForWrite(22, value);
                                if (written == true)
                                {
                                    slider3.Value = value;
                                }
                            }
                        }
                    }
                    if (HasEntry(24) == true)
                    {
                        node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 22, 14, 28, 19, 5, 12, 21, 23, 4, 14, 24, 11, 9, 13, 24 }));
                        if (node != null)
                        {
                            if (node.InnerText != "")
                            {
                                value = Convert.ToInt32(node.InnerText);
                                written = WaitForWrite(24, value);
                                if (written == true)
                                {
                                    // Code 24 goes to slider5 and code 26 below to slider4, as in
                                    // SaveProfile.
                                    slider5.Value = value;
                                }
                            }
                        }
                    }
                    if (HasEntry(26) == true)
                    {
                        node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 22, 4, 27, 3, 21, 12, 21, 3, 22, 2, 26, 11, 14, 0 }));
                        if (node != null)
                        {
                            if (node.InnerText != "")
                            {
                                value = Convert.ToInt32(node.InnerText);
                                written = WaitForWrite(26, value);
                                if (written == true)
                                {
                                    slider4.Value = value;
                                }
                            }
                        }
                    }
                }
                if (HasEntry(108) == true)
                {
                    node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 23, 4, 25, 11, 4, 8, 9, 22, 6, 2, 24, 27, 11, 9, 17, 18, 23, 12, 25, 11, 12, 0 }));
                    if (node != null)
                    {
                        if (node.InnerText != "")
                        {
                            value = Convert.ToInt32(node.InnerText);
                            written = WaitForWrite(108, value);
                            if (written == true)
                            {
                                slider6.Value = value;
                            }
                        }
                    }
                }
                if (HasEntry(110) == true)
                {
                    node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 22, 14, 28, 19, 5, 12, 21, 23, 4, 4, 27, 3, 1, 12, 13, 21, 20, 24, 25, 11, 22, 12, 21, 22, 0 }));
                    if (node != null)
                    {
                        if (node.InnerText != "")
                        {
                            value = Convert.ToInt32(node.InnerText);
                            written = WaitForWrite(110, value);
                            if (written == true)
                            {
                                slider7.Value = value;
                            }
                        }
                    }
                }
                if (HasEntry(112) == true)
                {
                    node = document.SelectSingleNode(ByteText.Decode(new byte[] { 14, 1, 25, 6, 10, 28, 27, 5, 14, 16, 23, 22, 4, 27, 3, 21, 12, 21, 1, 6, 24, 24, 11, 3, 13, 13, 6, 6, 10, 29, 19, 5, 13, 16 }));
                    if (node != null)
                    {
                        if (node.InnerText != "")
                        {
                            value = Convert.ToInt32(node.InnerText);
                            written = WaitForWrite(112, value);
                            if (written == true)
                            {
                                slider8.Value = value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches a missing file and malformed XML as well as device errors. Nothing
                // is rolled back.
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Linear search of commandEntries[0].Commands; false when the device exposes no entry with
        /// this code.
        /// </summary>
        private bool HasEntry(byte code)
        {
            // Each call is a linear pass over Commands, and SaveProfile and LoadProfile make one
            // call per code.
            for (int i = 0; i < commandEntries[0].Commands.Count; i++)
            {
                if (commandEntries[0].Commands[i].Code == code)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Each mode has a menu item and a radio item that share this handler, and the sender picks
        /// a value from 1 to 5. An unmatched sender leaves mode at 0, which is still passed to
        /// ApplyPowerMode.
        /// </summary>
        private void OnPowerModeClick(object sender, EventArgs e)
        {
            int mode = 0;
            if (sender == PowerOnMenuItem || sender == PowerOnRadioItem)
            {
                mode = 1;
            }
            else if (sender == PowerStandbyMenuItem || sender == PowerStandbyRadioItem)
            {
                mode = 2;
            }
            else if (sender == PowerSuspendMenuItem || sender == PowerSuspendRadioItem)
            {
                mode = 3;
            }
            else if (sender == PowerOffMenuItem || sender == PowerOffRadioItem)
            {
                mode = 4;
            }
            else if (sender == PowerOffButtonMenuItem || sender == PowerOffButtonRadioItem)
            {
                mode = 5;
            }
            ApplyPowerMode(mode);
        }
        /// <summary>
        /// Writes mode to code 214, the code that WatchStandby reads and corrects. A false result
        /// logs a fixed message, and an exception is shown in a message box.
        /// </summary>
        private void ApplyPowerMode(int mode)
        {
            try
            {
                bool isOK = false;
                isOK = WaitForWrite(214, mode);
                if (isOK == true)
                {
                    // A successful switch to mode 2 while StandbyTimer runs is flagged.
                    // WatchStandby then leaves that mode in place.
                    if (mode == 2)
                    {
                        if (StandbyTimer.Enabled == true)
                        {
                            standbyRequested = true;
                        }
                    }
                }
                else
                {
                    AppendLog(ByteText.Decode(new byte[] { 10, 13, 18, 23, 8, 20, 3, 15, 14, 29, 18, 23, 4, 19, 11, 15, 12, 17, 18, 18, 0, 25, 19, 1, 13, 5, 22, 6, 10, 25, 1, 14, 0 }));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// If the device reports mode 2 without the flag that ApplyPowerMode sets, mode 5 is written
        /// back. Any other mode clears the flag. Errors are ignored, and nothing happens while
        /// PowerOffButtonRadioItem is disabled.
        /// </summary>
        private void WatchStandby(object sender, EventArgs e)
        {
            if (PowerOffButtonRadioItem.Enabled == false) return;
            try
            {
                int currentMode = 0;
                int maximum = 0;
                // currentMode is the value compared below, while maximum is only an out target.
                bool isOK = WaitForValue(214, out currentMode, out maximum);
                if (isOK == true)
                {
                    if (currentMode == 2)
                    {
                        if (standbyRequested == false)
                        {
                            // The write result is not checked. If the device still reports 2 on a
                            // later call and the flag is still clear, 5 is written again.
                            isOK = WaitForWrite(214, 5);
                        }
                    }
                    else
                    {
                        // Clearing the flag means a later mode 2 is corrected again, unless
                        // ApplyPowerMode sets the flag once more.
                        standbyRequested = false;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Index 0 of inputMenuItems is never checked or matched. inputSubMenuItems must be at least as long
        /// as inputMenuItems. A failed read leaves the checks as they were, while an exception clears
        /// them all.
        /// </summary>
        private void RefreshInputChecks(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int currentInput = 0;
            int maximum = 0;
            try
            {
                if (WaitForValue(96, out currentInput, out maximum) == false) return;
                // Item i stands for input value i, so the reported value is compared with the loop
                // index. Example: a value of 3 checks item 3 in both lists and unchecks the rest.
                // A value of 0, or one not below Count, leaves every item from 1 up unchecked.
                for (int i = 1; i < inputMenuItems.Count; i++)
                {
                    if (currentInput == i)
                    {
                        inputMenuItems[i].Checked = true;
                        inputSubMenuItems[i].Checked = true;
                    }
                    else
                    {
                        inputMenuItems[i].Checked = false;
                        inputSubMenuItems[i].Checked = false;
                    }
                }
            }
            catch
            {
                for (int i = 1; i < inputMenuItems.Count; i++)
                {
                    inputMenuItems[i].Checked = false;
                    inputSubMenuItems[i].Checked = false;
                }
            }
        }
        /// <summary>
        /// Matches by Text and takes the first match from index 1. With no match, input stays 0
        /// and nothing is written.
        /// </summary>
        private void OnInputMenuClick(object sender, EventArgs e)
        {
            // The cast needs a ToolStripMenuItem sender. An item whose Text equals an entry in
            // inputMenuItems resolves to that entry's index, whichever menu it sits in. Example:
            // Text equal to inputMenuItems[2].Text leads to a write of 2.
            ToolStripMenuItem clickedItem = (ToolStripMenuItem)sender;
            int input = 0;
            for (int i = 1; i < inputMenuItems.Count; i++)
            {
                if (clickedItem.Text == inputMenuItems[i].Text)
                {
                    input = i;
                    break;
                }
            }
            if (input != 0)
            {
                ApplyInput(input);
            }
        }
        /// <summary>
        /// Writes the input to code 96 and logs when the device rejects it.
        /// </summary>
        private void ApplyInput(int input)
        {
            try
            {
                bool isOK = false;
                // This is the same code 96 that RefreshInputChecks reads back to set the menu
                // checks.
                isOK = WaitForWrite(96, input);
                if (isOK == false)
                {
                    AppendLog(ByteText.Decode(new byte[] { 10, 13, 18, 23, 8, 18, 11, 14, 14, 1, 26, 23, 8, 20, 27, 15, 14, 21, 25, 6, 6, 25, 9, 0, 12, 25, 16, 22, 18, 27, 3, 5, 12, 16, 23, 0 }));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Closes MainMenu and sends the restore code chosen by the sender. It then walks
        /// commandEntries[0].Commands in order and reloads each applicable code into its control
        /// pair with handlers detached, so the refreshed values are not written back to the device.
        /// </summary>
        private void ApplyReset(object sender, EventArgs e)
        {
            MainMenu.Close();
            byte currentDataCommandByte = 0x00;
            bool isOK = false;
            NumericUpDown numeric = null;
            TrackBar track = null;
            int maximum = 0;
            int currentDataCommandValue = 0;
            bool userPreset = false;
            try
            {
                // Sends 1 to code 5, 8 or 4, depending on the menu item, and then re-reads the
                // device into the controls. After code 5, the preset and codes 108, 110 and 112
                // are not re-read. userPreset stays false, so 22, 24 and 26 are not re-read
                // either.
                if (sender == RestoreBrightnessMenuItem)
                {
                    currentDataCommandByte = 5;
                }
                else if (sender == RestoreColourMenuItem)
                {
                    currentDataCommandByte = 8;
                }
                else if (sender == RestoreDefaultsMenuItem)
                {
                    currentDataCommandByte = 4;
                }
                // The result is overwritten by the reads below, and the reload runs whether or not
                // this write succeeded.
                isOK = WaitForWrite(currentDataCommandByte, 1);
                // The Commands order matters. The entry with code 20 must come before 22, 24 and
                // 26, because userPreset is set only when code 20 is visited. Before that point
                // those three are skipped.
                for (int i = 0; i < commandEntries[0].Commands.Count; i++)
                {
                    switch (commandEntries[0].Commands[i].Code)
                    {
                        case 16:
                            numeric = slider1Value;
                            track = slider1;
                            break;
                        case 18:
                            numeric = slider2Value;
                            track = slider2;
                            break;
                        case 20:
                            // After code 5 the preset is left alone, which also keeps userPreset
                            // false for the codes that follow it.
                            if (currentDataCommandByte != 5)
                            {
                                isOK = WaitForValue(20, out currentDataCommandValue, out maximum);
                                if (isOK == true)
                                {
                                    String name = "";
                                    // i is passed directly because the loop already sits on the
                                    // code-20 entry, so FindItemIndex skips its own search.
                                    FindItemIndex(i, currentDataCommandValue, out int index, out name);
                                    // OnPresetIndexChanged is detached, so selecting the device's
                                    // current preset neither writes code 20 back nor starts a
                                    // second reload.
                                    presetComboBox.SelectedIndexChanged -= this.OnPresetIndexChanged;
                                    presetComboBox.SelectedIndex = index;
                                    presetComboBox.SelectedIndexChanged += this.OnPresetIndexChanged;
                                    if (name.Contains(ByteText.Decode(new byte[] { 10, 21, 25, 22, 10, 28, 16 })) == true)
                                    {
                                        userPreset = true;
                                    }
                                    else
                                    {
                                        // A preset without the marker zeroes and disables the
                                        // pairs for 22, 24 and 26, and their cases then skip them
                                        // because userPreset stays false.
                                        ResetSliders();
                                    }
                                }
                            }
                            break;
                        case 22:
                            if (userPreset == true)
                            {
                                numeric = slider3Value;
                                track = slider3;
                            }
                            break;
                        case 24:
                            if (userPreset == true)
                            {
                                // This is the crossed pairing again: code 24 uses slider4Value
                                // with slider5, and code 26 below uses slider5Value with slider4.
                                numeric = slider4Value;
                                track = slider5;
                            }
                            break;
                        case 26:
                            if (userPreset == true)
                            {
                                numeric = slider5Value;
                                track = slider4;
                            }
                            break;
                        case 108:
                            if (currentDataCommandByte != 5)
                            {
                                numeric = slider6Value;
                                track = slider6;
                            }
                            break;
                        case 110:
                            if (currentDataCommandByte != 5)
                            {
                                numeric = slider7Value;
                                track = slider7;
                            }
                            break;
                        case 112:
                            if (currentDataCommandByte != 5)
                            {
                                numeric = slider8Value;
                                track = slider8;
                            }
                            break;
                    }
                    if (track != null)
                    {
                        // Every case that sets track also sets numeric, so numeric is not null
                        // inside this block.
                        isOK = WaitForValue(commandEntries[0].Commands[i].Code, out currentDataCommandValue, out maximum);
                        if (isOK == true)
                        {
                            numeric.Enabled = true;
                            numeric.ValueChanged -= NumericValueChanged;
                            numeric.Value = currentDataCommandValue;
                            numeric.ValueChanged += NumericValueChanged;
                            track.Enabled = true;
                            track.ValueChanged -= TrackValueChanged;
                            track.Value = currentDataCommandValue;
                            track.ValueChanged += TrackValueChanged;
                        }
                        // track is cleared so the next code reloads nothing unless its own case
                        // sets a pair. This matters for code 20 and for the skipped cases.
                        track = null;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Clears IsSupported on every shortcut, profiles included.
        /// </summary>
        private void ClearSupportedFlags()
        {
            for (int i = 0; i < AppState.Shortcuts.Count; i++)
            {
                // Only the flag changes. The shortcuts stay in the list with their Key, Binding
                // and Command.
                AppState.Shortcuts[i].IsSupported = false;
            }
        }

    }
}
