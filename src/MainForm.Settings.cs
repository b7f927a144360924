using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Management;

namespace App.Interop
{
    public partial class MainForm : Form
    {
        #region functions

        /// <summary>
        /// Every step runs inside one try with an empty catch. A missing child node or a value that
        /// Convert rejects stops the load at that point. Settings read before it keep their new
        /// values, and everything after keeps its defaults, with no message.
        /// </summary>
        private void LoadSettings() // read config xml
        {
            XmlDocument document = new XmlDocument();
            XmlNode node = null;
            XmlNodeList nodes = null;
            Int32 version = 1;
            bool flag = false;
            string path = "";
            int index;
            CommandEntry entry;
            int hotkeyIndex;
            HotkeyAction action;
            ItemInfo shortcut;
            int legacyIndex;
            HotkeyAction legacyAction;
            ItemInfo legacyShortcut, command1, command2, command3, command4, command5;

            // launch count
            Int32 count = Convert.ToInt32(AppState.LaunchCount);
            count.ToString(); // trick .net NGEN

            try
            {
                // open file
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName + ByteText.Decode(new byte[]{11, 17, 17, 22, 30, 27, 19, 6, 13, 5, 19, 16}));

                if (File.Exists(path))
                {
                    document = SettingsFile.Load("");
                }
                else
                {
                    // First run: no file exists yet. The install value is stored as the plain sum
                    // of year, month and day. The defaults are written out at once and nothing
                    // else is read.
                    DateTime now = DateTime.Now;
                    // SaveSettings writes this same integer back, and line 74 reads it as an
                    // Int32, so the stored format stays a sum.
                    AutoStart.InstallDate = now.Year + DateTime.Now.Month + DateTime.Now.Day;

                    SaveSettings();
                    return;
                }

                // application area

                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 18, 12, 21, 27, 6, 18, 28, 27, 9, 13, 29, 23, 0}));
                // TryParse sets version to 0 when the text is not a number. The value 1 is kept
                // only when the node is absent.
                if (node != null) Int32.TryParse(node.InnerText, out version);

                // alert area
                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 21, 14, 13, 18, 20, 6, 27, 27, 21, 13, 25, 26, 0}));
                // Convert.ToUInt32 throws on negative or non-numeric text. That aborts the
                // remaining reads through the outer catch.
                if (node != null) AppState.AlertInterval = Convert.ToUInt32(node.InnerText);

                // lock area
                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 14, 13, 29, 26, 6, 18, 25, 19, 25, 9, 25, 18, 23, 14, 21, 19, 5, 14, 9, 25, 22, 18, 27, 27, 14, 0}));
                // Boolean.TryParse ignores case and reads the "True"/"False" text that
                // bool.ToString writes in SaveSettings. Text it cannot parse leaves the menu item
                // as it was.
                if (node != null && Boolean.TryParse(node.InnerText, out flag)) this.ShowLogMenuItem.Checked = flag;

                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 12, 12, 5, 25, 23, 8, 19, 19, 22, 8, 13, 20, 6, 10, 24, 27, 11, 10, 17, 20, 22, 26, 25, 8}));
                if (node != null) AutoStart.InstallDate = Convert.ToInt32(node.InnerText);

                // options area
                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 1, 14, 21, 26, 6, 30, 20, 3, 15, 14, 29, 18, 23, 4, 19, 27, 14, 0}));
                if (node != null && Boolean.TryParse(node.InnerText, out flag)) this.StartupEnabledMenuItem.Checked = flag;

                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 1, 14, 21, 26, 6, 30, 20, 3, 15, 14, 29, 18, 23, 4, 19, 27, 6, 12, 25, 11, 22, 16, 25, 11, 14, 10, 13, 20, 7, 10, 29, 3, 4, 13, 29, 27, 22, 28}));
                if (node != null && Boolean.TryParse(node.InnerText, out flag)) this.StartupDisabledMenuItem.Checked = flag;

                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 1, 14, 21, 26, 6, 30, 20, 3, 15, 14, 29, 18, 23, 4, 19, 27, 6, 12, 25, 11, 22, 16, 25, 11, 14, 9, 21, 23, 22, 28, 26, 11, 20, 13, 29, 25, 5, 6, 29, 3, 1, 13, 25, 18, 6, 4, 30, 8}));
                if (node != null && Boolean.TryParse(node.InnerText, out flag)) this.TimerEnabledMenuItem.Checked = flag;

                // speak area
                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 19, 13, 13, 20, 23, 0, 19, 11, 15, 13, 25, 20, 23, 8, 27, 27, 18, 8, 13, 20, 6, 10, 24, 27, 11, 0}));
                // The clear-history item is enabled only while auto-refresh is checked, so both
                // are set from the same value.
                if (node != null && Boolean.TryParse(node.InnerText, out flag)) { this.AutoRefreshMenuItem.Checked = flag; this.ClearHistoryMenuItem.Enabled = flag; }
                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 19, 13, 13, 20, 23, 0, 19, 11, 15, 13, 25, 20, 23, 8, 27, 27, 18, 8, 13, 20, 6, 10, 24, 27, 11, 0}));
                if (node != null && Boolean.TryParse(node.InnerText, out flag)) { this.AutoRefreshMenuItem.Checked = flag; this.ClearHistoryMenuItem.Enabled = flag; }

                // process area
                node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 13, 13, 29, 23, 6, 18, 29, 3, 15, 14, 9, 25, 16}));

                if (node != null)
                {
                    // Each command element must have at least four children: name, file name,
                    // arguments and hotkey. With fewer, the index throws and the outer catch ends
                    // the load.
                    for (index = 0; index < node.ChildNodes.Count; index++)
                    {
                        // A new CommandEntry is created per element, so each list item is a
                        // separate object.
                        entry = new CommandEntry();
                        // Only name, file, arguments and hotkey are saved. Every loaded entry is
                        // therefore enabled, with empty window, process and status fields and no
                        // actions.
                        entry.Enabled = true;
                        entry.Name = node.ChildNodes[index].ChildNodes[0].InnerText;
                        entry.FileName = node.ChildNodes[index].ChildNodes[1].InnerText;
                        entry.Arguments = node.ChildNodes[index].ChildNodes[2].InnerText;
                        entry.WindowTitle = "";
                        entry.WindowClass = "";
                        entry.ProcessName = "";
                        entry.Hotkey = node.ChildNodes[index].ChildNodes[3].InnerText;
                        entry.Status = "";
                        entry.Actions = new List<CommandAction>();
                        // Entries are appended to the existing list rather than replacing it.
                        commandEntries.Add(entry);
                    }
                }

                // hotkeys area
                nodes = document.SelectNodes(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 19, 13, 1, 23, 23, 4, 29, 2, 3, 14, 21, 26, 4, 22, 25, 11, 25, 9, 17, 20, 23, 6, 29, 1, 18, 5, 29, 25, 22, 16, 27, 27, 18, 14, 17, 1, 23, 10, 29, 2, 11, 12, 21, 28, 16}));

                if (nodes != null)
                {
                    for (hotkeyIndex = 0; hotkeyIndex < nodes.Count; hotkeyIndex++)
                    {
                        // Each hotkey element is expected to hold action, key, binding and command
                        // text, in that order, as written by SaveSettings.
                        action = (HotkeyAction)(Convert.ToInt32(nodes[hotkeyIndex].ChildNodes[0].InnerText));

                        shortcut = null;
                        // A custom command has no action of its own, so its shortcut is found by
                        // the stored command text. Every other shortcut is found by action. If no
                        // shortcut matches, the element is ignored.
                        if (action == HotkeyAction.CustomCommand) shortcut = FindCommandShortcut(nodes[hotkeyIndex].ChildNodes[3].InnerText);
                        else shortcut = FindShortcut(action);

                        if (shortcut != null)
                        {
                            // Key is parsed as Int16 and binding as Int32, the same widths
                            // SaveSettings writes.
                            shortcut.Key = (Keys)(Convert.ToInt16(nodes[hotkeyIndex].ChildNodes[1].InnerText));
                            shortcut.Binding = (BindingMode)(Convert.ToInt32(nodes[hotkeyIndex].ChildNodes[2].InnerText));
                        }
                    }
                }
                else
                {
                    // patch for pre 1.1 hotkeys
                    nodes = document.SelectNodes(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 19, 13, 1, 23, 23, 4, 29, 2, 3, 14, 21, 26, 4, 22, 25, 11, 25, 9, 17, 20, 23, 6, 29, 1, 15, 14, 13, 20, 6, 30, 28, 19, 20, 8, 13, 26, 23, 8, 18, 27, 5, 15, 4}));

                    if (nodes != null)
                    {
                        for (legacyIndex = 0; legacyIndex < nodes.Count; legacyIndex++)
                        {
                            // Pre-1.1 files used a different numbering, and this switch maps it
                            // onto the current enum. Old 1..4 map to Action1, Action4, Action7 and
                            // Action10 (3n-2). Old 17..21 map to Command1..Command5. Old 22..39
                            // map to Action46..Action63 (n+24, so 22 becomes 46 and 39 becomes
                            // 63). Old 40 maps to CustomCommand.
                            legacyAction = HotkeyAction.None;
                            // Numbers not listed leave the action as HotkeyAction.None, which is
                            // still passed to FindShortcut below.
                            switch (Convert.ToInt32(nodes[legacyIndex].ChildNodes[0].InnerText))
                            {
                                case 1: legacyAction = HotkeyAction.Action1; break;
                                case 2: legacyAction = HotkeyAction.Action4; break;
                                case 3: legacyAction = HotkeyAction.Action7; break;
                                case 4: legacyAction = HotkeyAction.Action10; break;
                                case 17: legacyAction = HotkeyAction.Command1; break;
                                case 18: legacyAction = HotkeyAction.Command2; break;
                                case 19: legacyAction = HotkeyAction.Command3; break;
                                case 20: legacyAction = HotkeyAction.Command4; break;
                                case 21: legacyAction = HotkeyAction.Command5; break;
                                case 22: legacyAction = HotkeyAction.Action46; break;
                                case 23: legacyAction = HotkeyAction.Action47; break;
                                case 24: legacyAction = HotkeyAction.Action48; break;
                                case 25: legacyAction = HotkeyAction.Action49; break;
                                case 26: legacyAction = HotkeyAction.Action50; break;
                                case 27: legacyAction = HotkeyAction.Action51; break;
                                case 28: legacyAction = HotkeyAction.Action52; break;
                                case 29: legacyAction = HotkeyAction.Action53; break;
                                case 30: legacyAction = HotkeyAction.Action54; break;
                                case 31: legacyAction = HotkeyAction.Action55; break;
                                case 32: legacyAction = HotkeyAction.Action56; break;
                                case 33: legacyAction = HotkeyAction.Action57; break;
                                case 34: legacyAction = HotkeyAction.Action58; break;
                                case 35: legacyAction = HotkeyAction.Action59; break;
                                case 36: legacyAction = HotkeyAction.Action60; break;
                                case 37: legacyAction = HotkeyAction.Action61; break;
                                case 38: legacyAction = HotkeyAction.Action62; break;
                                case 39: legacyAction = HotkeyAction.Action63; break;
                                case 40: legacyAction = HotkeyAction.CustomCommand; break;
                            }

                            legacyShortcut = null;
                            if (legacyAction == HotkeyAction.CustomCommand) legacyShortcut = FindCommandShortcut(nodes[legacyIndex].ChildNodes[3].InnerText);
                            else legacyShortcut = FindShortcut(legacyAction);

                            if (legacyShortcut != null)
                            {
                                legacyShortcut.Key = (Keys)(Convert.ToInt16(nodes[legacyIndex].ChildNodes[1].InnerText));
                                legacyShortcut.Binding = (BindingMode)(Convert.ToInt32(nodes[legacyIndex].ChildNodes[2].InnerText));
                            }
                        }
                    }
                    else
                    {
                        // patch for pre 1.2 commands hotkeys
                        node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 16, 13, 29, 27, 22, 10, 28, 18, 13, 13, 29, 18, 6, 10, 20, 27, 8, 13, 29, 25, 7, 8, 16, 27, 21, 14, 17, 25, 18, 30, 25, 3, 16, 13, 21, 25, 20, 30, 27, 16}));
                        if (node != null)
                        {
                            // Pre-1.2 files kept one node per command slot, with only two
                            // children: key, then binding.
                            command1 = FindShortcut(HotkeyAction.Command1);
                            // The key is read here as Int32, unlike the Int16 used for the current
                            // format.
                            command1.Key = (Keys)(Convert.ToInt32(node.ChildNodes[0].InnerText));
                            command1.Binding = (BindingMode)(Convert.ToInt32(node.ChildNodes[1].InnerText));
                        }

                        node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 16, 13, 29, 27, 22, 10, 28, 18, 13, 13, 29, 18, 6, 10, 20, 27, 8, 13, 29, 25, 7, 8, 16, 27, 21, 14, 17, 25, 18, 30, 25, 3, 16, 13, 21, 25, 21, 6, 29, 3, 1, 13, 25, 18, 6, 4, 30, 8}));
                        if (node != null)
                        {
                            command2 = FindShortcut(HotkeyAction.Command2);
                            command2.Key = (Keys)(Convert.ToInt32(node.ChildNodes[0].InnerText));
                            command2.Binding = (BindingMode)(Convert.ToInt32(node.ChildNodes[1].InnerText));
                        }

                        node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 16, 13, 29, 27, 22, 10, 28, 18, 13, 13, 29, 18, 6, 10, 20, 27, 8, 13, 29, 25, 7, 8, 16, 27, 21, 14, 17, 25, 18, 30, 25, 3, 16, 13, 21, 25, 21, 6, 29, 11, 19, 14, 1, 18, 22, 28, 25, 0}));
                        if (node != null)
                        {
                            command3 = FindShortcut(HotkeyAction.Command3);
                            command3.Key = (Keys)(Convert.ToInt32(node.ChildNodes[0].InnerText));
                            command3.Binding = (BindingMode)(Convert.ToInt32(node.ChildNodes[1].InnerText));
                        }

                        node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 16, 13, 29, 27, 22, 10, 28, 18, 13, 13, 29, 18, 6, 10, 20, 27, 8, 13, 29, 25, 7, 8, 16, 27, 21, 14, 17, 25, 18, 30, 25, 3, 16, 13, 21, 25, 20, 30, 25, 19, 6, 0}));
                        if (node != null)
                        {
                            command4 = FindShortcut(HotkeyAction.Command4);
                            command4.Key = (Keys)(Convert.ToInt32(node.ChildNodes[0].InnerText));
                            command4.Binding = (BindingMode)(Convert.ToInt32(node.ChildNodes[1].InnerText));
                        }

                        node = document.SelectSingleNode(ByteText.Decode(new byte[]{12, 13, 23, 22, 28, 25, 19, 9, 12, 29, 26, 23, 4, 24, 11, 20, 13, 5, 23, 22, 28, 11, 27, 16, 13, 29, 27, 22, 10, 28, 18, 13, 13, 29, 18, 6, 10, 20, 27, 8, 13, 29, 25, 7, 8, 16, 27, 21, 14, 17, 25, 18, 30, 28, 3, 15, 14, 29, 18, 23, 4, 19, 27, 6, 12, 24}));
                        if (node != null)
                        {
                            command5 = FindShortcut(HotkeyAction.Command5);
                            command5.Key = (Keys)(Convert.ToInt32(node.ChildNodes[0].InnerText));
                            command5.Binding = (BindingMode)(Convert.ToInt32(node.ChildNodes[1].InnerText));
                        }
                    }
                }
            }
            catch { }
        }

        private void SaveSettings() // save config xml
        {
            // Once data has been removed, no file is written. The settings file is then not
            // recreated until this flag is cleared.
            if(this.dataRemoved) return; // prevent xml save

            XmlDocument document = new XmlDocument();
            StringBuilder xml = new StringBuilder();
            int index, shortcutIndex;

            int count = Convert.ToInt32(AppState.LaunchCount);
            count.ToString(); // trick .net NGEN

            // create xml
            xml.Append(ByteText.Decode(new byte[]{7, 16, 31, 23, 16, 27, 11, 12, 4, 1, 27, 6, 10, 28, 19, 19, 13, 5, 23, 22, 28, 15, 9, 2, 6, 4, 23, 3, 0, 8, 17, 31, 7, 24}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 17, 22, 30, 27, 19, 6, 13, 5, 19, 23, 10, 28, 19, 1, 14, 17, 20, 22, 30, 27, 17, 30, 0}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 25, 6, 10, 29, 19, 9, 14, 13, 20, 22, 30, 27, 17, 30, 6, 4, 30, 2, 30, 28, 19, 5, 14, 25, 20, 23, 6, 26, 11, 15, 13, 24, 31, 0}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 26, 23, 6, 25, 11, 18, 9, 17, 20, 23, 6, 29, 1, 30, 7, 16, 23, 23, 10, 28, 27, 5, 14, 9, 6, 6, 18, 28, 27, 20, 7, 24}));
            // Numbers and booleans are inserted unescaped. Their ToString output contains no XML
            // markup characters.
            xml.Append(ByteText.Decode(new byte[]{7, 17, 26, 23, 6, 25, 10, 3, 13, 29, 26, 22, 28, 29, 1, 30, 0}) + AppState.AlertInterval.ToString() + ByteText.Decode(new byte[]{7, 16, 23, 23, 10, 28, 27, 5, 8, 13, 23, 23, 10, 27, 19, 20, 7, 24}));
            // bool.ToString yields "True"/"False", which the Boolean.TryParse calls in
            // LoadSettings accept.
            xml.Append(ByteText.Decode(new byte[]{7, 17, 23, 6, 30, 29, 3, 9, 12, 25, 28, 20, 28, 25, 11, 23, 10, 25, 18, 23, 4, 28, 27, 9, 13, 29, 23, 3, 28}) + this.ShowLogMenuItem.Checked.ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 28, 27, 27, 20, 13, 5, 19, 7, 18, 19, 19, 5, 14, 29, 11, 6, 10, 28, 19, 19, 13, 5, 23, 22, 28, 15, 16}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 22, 6, 2, 28, 27, 20, 9, 25, 27, 4, 6, 26, 3, 5, 12, 13, 21, 21, 8, 26, 11, 13, 12, 20, 31, 0}) + AutoStart.InstallDate.ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 24, 24, 11, 19, 14, 17, 7, 7, 12, 16, 27, 8, 12, 21, 17, 22, 22, 21, 3, 9, 13, 21, 18, 19, 28}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 16, 23, 10, 29, 3, 15, 10, 1, 23, 23, 14, 25, 11, 18, 9, 29, 23, 3, 28}) + this.StartupEnabledMenuItem.Checked.ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 2, 29, 11, 20, 13, 29, 8, 6, 30, 29, 27, 5, 14, 9, 7, 22, 28, 15, 16}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 16, 23, 10, 29, 3, 15, 10, 1, 23, 23, 14, 25, 11, 18, 9, 29, 19, 6, 12, 21, 27, 8, 12, 21, 23, 5, 6, 26, 3, 21, 14, 17, 18, 6, 30, 29, 27, 14, 7, 24}) + this.StartupDisabledMenuItem.Checked.ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 2, 29, 11, 20, 13, 29, 8, 6, 30, 29, 27, 5, 14, 9, 7, 22, 12, 25, 18, 23, 13, 1, 18, 22, 28, 20, 27, 8, 14, 21, 26, 6, 8, 27, 27, 23, 13, 24, 31, 0}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 16, 23, 10, 29, 3, 15, 10, 1, 23, 23, 14, 25, 11, 18, 9, 29, 19, 6, 12, 21, 27, 8, 12, 21, 23, 4, 26, 27, 27, 14, 13, 5, 26, 6, 30, 28, 18, 19, 14, 17, 16, 22, 28, 25, 3, 2, 15, 4, 31, 0}) + this.TimerEnabledMenuItem.Checked.ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 2, 29, 11, 20, 13, 29, 8, 6, 30, 29, 27, 5, 14, 9, 7, 22, 12, 25, 18, 23, 13, 1, 18, 22, 28, 19, 11, 15, 13, 25, 20, 23, 8, 27, 27, 18, 10, 13, 26, 6, 2, 27, 19, 4, 12, 9, 28, 19, 28}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 25, 22, 22, 26, 11, 16, 9, 21, 23, 22, 28, 26, 11, 20, 13, 29, 25, 4, 6, 26, 3, 5, 12, 13, 21, 19, 28}) + this.AutoRefreshMenuItem.Checked.ToString() + ByteText.Decode(new byte[]{7, 16, 23, 23, 6, 26, 27, 9, 14, 1, 6, 22, 30, 27, 19, 9, 14, 17, 23, 23, 4, 16, 27, 8, 12, 21, 17, 22, 22, 15, 16}));
            xml.Append(ByteText.Decode(new byte[]{7, 17, 22, 22, 30, 27, 19, 9, 14, 17, 23, 23, 4, 28, 25, 30, 0}));

            // process area
            for (index = 0; index < this.commandEntries.Count; index++)
            {
                // Each command element holds four children in the order LoadSettings reads them by
                // index: name, file name, arguments, hotkey.
                xml.Append(ByteText.Decode(new byte[]{7, 17, 22, 22, 30, 27, 19, 9, 14, 17, 23, 23, 4, 15, 16}));
                // User-entered text can contain <, >, & or quotes. SecurityElement.Escape turns
                // them into entities so the built string stays well-formed XML.
                xml.Append(ByteText.Decode(new byte[]{7, 17, 22, 22, 2, 27, 19, 21, 12, 25, 16, 22, 6, 29, 3, 21, 14, 9, 18, 23, 4, 18, 11, 4, 7, 24}) + System.Security.SecurityElement.Escape(commandEntries[index].Name) + ByteText.Decode(new byte[]{7, 16, 23, 22, 26, 24, 11, 14, 14, 21, 19, 6, 2, 24, 27, 20, 14, 21, 25, 6, 10, 28, 18, 9, 12, 16, 31, 0}));
                xml.Append(ByteText.Decode(new byte[]{7, 17, 24, 7, 4, 27, 27, 4, 14, 21, 17, 23, 8, 16, 27, 15, 12, 17, 18, 20, 18, 25, 1, 30, 0}) + System.Security.SecurityElement.Escape(commandEntries[index].FileName) + ByteText.Decode(new byte[]{7, 16, 23, 23, 0, 28, 19, 15, 12, 17, 26, 22, 6, 29, 2, 3, 13, 29, 18, 6, 10, 18, 11, 4, 7, 24}));
                xml.Append(ByteText.Decode(new byte[]{7, 17, 25, 22, 10, 28, 19, 9, 12, 5, 22, 4, 28, 29, 11, 13, 12, 9, 18, 23, 4, 18, 11, 4, 7, 24}) + System.Security.SecurityElement.Escape(commandEntries[index].Arguments) + ByteText.Decode(new byte[]{7, 16, 23, 23, 6, 25, 11, 18, 13, 5, 16, 22, 24, 19, 19, 21, 13, 21, 17, 6, 10, 28, 18, 9, 12, 16, 31, 0}));
                // The hotkey text is escaped as well, since it is stored as free text.
                xml.Append(ByteText.Decode(new byte[]{7, 17, 17, 22, 2, 28, 3, 19, 7, 24}) + System.Security.SecurityElement.Escape(commandEntries[index].Hotkey) + ByteText.Decode(new byte[]{7, 16, 23, 22, 6, 24, 11, 16, 14, 12, 31, 0}));
                xml.Append(ByteText.Decode(new byte[]{7, 16, 23, 22, 26, 27, 27, 14, 13, 5, 26, 6, 30, 28, 17, 30, 0}));
            }

            xml.Append(ByteText.Decode(new byte[]{7, 16, 23, 22, 26, 27, 27, 14, 13, 5, 26, 6, 30, 28, 19, 19, 7, 24}));

            // shortcuts area
            xml.Append(ByteText.Decode(new byte[]{7, 17, 25, 22, 16, 27, 27, 18, 14, 17, 1, 23, 10, 29, 2, 11, 12, 21, 28, 20, 24, 26, 11, 19, 14, 16, 25, 3, 28}));

            // The loop starts at 1, so Shortcuts[0] is never written. LoadSettings looks shortcuts
            // up by action or command, not by position, so the missing first slot does not shift
            // the others.
            for (shortcutIndex = 1; shortcutIndex < AppState.Shortcuts.Count; shortcutIndex++)
            {
                xml.Append(ByteText.Decode(new byte[]{7, 17, 25, 22, 16, 27, 27, 18, 14, 17, 1, 23, 10, 29, 2, 11, 12, 21, 28, 19, 28}));
                // The child order here (action, key, binding, command) must match the
                // ChildNodes[0..3] indexes read in LoadSettings. The widths must match too: action
                // and binding as Int32, key as Int16.
                xml.Append(ByteText.Decode(new byte[]{7, 17, 17, 22, 30, 27, 11, 13, 12, 5, 23, 6, 8, 15, 16}) + Convert.ToInt32(AppState.Shortcuts[shortcutIndex].Action).ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 6, 27, 27, 13, 13, 21, 16, 22, 28, 25, 1, 30, 0}));
                // Convert.ToInt16 throws OverflowException for a Keys value outside -32768..32767.
                // LoadSettings reads the key back with the same Int16 conversion.
                xml.Append(ByteText.Decode(new byte[]{7, 17, 21, 22, 10, 30, 10, 3, 13, 29, 18, 6, 10, 15, 16}) + Convert.ToInt16(AppState.Shortcuts[shortcutIndex].Key).ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 22, 25, 11, 25, 8, 13, 23, 22, 8, 25, 9, 30, 0}));
                xml.Append(ByteText.Decode(new byte[]{7, 17, 22, 22, 30, 25, 3, 9, 12, 25, 20, 22, 10, 28, 18, 11, 12, 21, 28, 23, 6, 15, 16}) + Convert.ToInt32(AppState.Shortcuts[shortcutIndex].Binding).ToString() + ByteText.Decode(new byte[]{7, 16, 23, 22, 26, 27, 27, 4, 13, 5, 19, 6, 18, 25, 11, 18, 9, 13, 18, 23, 18, 28, 25, 30, 0}));
                // The command text is what LoadSettings uses to find the shortcut of a custom
                // command, so it must round-trip unchanged.
                xml.Append(ByteText.Decode(new byte[]{7, 17, 24, 7, 4, 25, 11, 19, 12, 21, 26, 4, 28, 24, 11, 13, 12, 20, 31, 0}) + System.Security.SecurityElement.Escape(AppState.Shortcuts[shortcutIndex].Command) + ByteText.Decode(new byte[]{7, 16, 23, 23, 0, 28, 19, 5, 14, 13, 18, 23, 8, 19, 19, 1, 13, 21, 18, 19, 28}));
                xml.Append(ByteText.Decode(new byte[]{7, 16, 23, 23, 6, 26, 3, 15, 14, 9, 26, 4, 6, 29, 11, 20, 9, 13, 18, 23, 18, 15, 16}));
            }

            xml.Append(ByteText.Decode(new byte[]{7, 16, 23, 23, 6, 26, 3, 15, 14, 9, 26, 4, 6, 29, 11, 20, 9, 13, 18, 23, 18, 19, 3, 9, 14, 13, 26, 3, 4, 15, 16}));
            xml.Append(ByteText.Decode(new byte[]{7, 16, 23, 22, 6, 27, 27, 14, 12, 25, 20, 22, 14, 29, 11, 18, 12, 5, 26, 6, 18, 27, 27, 14, 7, 24}));

            // The whole document is built as one string and handed over in a single call.
            SettingsFile.Save(xml.ToString()); // save file
        }

        private void HandleMenuItemClick(object sender, EventArgs e)
        {
            // The menu is closed and the form repainted before Process.Start. Starting the browser
            // can take a moment, and the menu would otherwise stay drawn on screen.
            this.MainMenu.Close();
            this.Update();

            // For the localized language, one address is tried first. If starting it throws for
            // any reason, a second address is tried, and only the second failure is shown to the
            // user.
            if (AppState.CurrentLanguage == Language.Localized)
            {
                try
                {
                    Process.Start(ByteText.Decode(new byte[]{13, 21, 16, 22, 18, 27, 3, 20, 13, 28, 29, 6, 4, 27, 3, 21, 12, 21, 25, 22, 22, 30, 9, 14, 12, 5, 26, 19, 4, 12, 26, 0, 12, 29, 22, 22, 2, 26, 11, 12, 5, 25, 17, 22, 30, 27, 9, 31, 14, 13, 26, 22, 4, 26, 19, 5, 12, 13, 26, 3, 26}) + Application.ProductName + ByteText.Decode(new byte[]{4, 3, 18, 26, 31, 1, 7, 4, 23, 14, 12, 2, 12, 24, 19, 15, 12, 17, 28, 19, 26}) + ByteText.Decode(new byte[]{29, 30, 30, 8, 17, 24, 28, 1, 18, 15, 17, 24, 3, 11, 23, 3, 16, 6, 31, 14, 7, 0, 13, 30, 29, 6, 0, 8, 3, 25, 5, 31, 20, 7, 17, 24, 3, 5, 31, 3, 16, 6, 19, 14, 9, 14, 4, 11, 28, 14, 0, 25, 11, 24, 28, 1, 16, 19, 17, 24, 1, 0, 23, 6, 17, 10, 12, 14, 7, 0, 20, 10, 29, 2, 31, 25, 9, 24, 28, 1, 18, 31, 19, 8, 25, 11, 31, 8, 23, 26, 30, 14, 11, 1, 12, 8, 28, 14, 0, 26, 29, 26, 12, 10, 16, 3, 20, 10, 3, 3, 7, 5, 17, 30, 17, 30, 11, 14, 21, 7, 28, 14, 1, 9, 5, 24, 28, 1, 17, 11, 19, 25, 31, 9, 15, 3, 16, 10, 4, 30, 7, 0, 12, 27, 28, 14, 0, 25, 15, 24, 28, 1, 23, 27, 17, 24, 3, 6, 15, 3, 16, 2, 1, 14, 31, 15, 4, 9, 0}));
                }
                catch
                {
                    try
                    {
                        Process.Start(ByteText.Decode(new byte[]{13, 1, 26, 7, 8, 28, 1, 26, 5, 28, 23, 22, 4, 27, 3, 21, 12, 21, 25, 22, 22, 30, 9, 18, 6, 12, 23, 7, 18, 29, 11, 11, 13, 5, 25, 22, 16, 26, 11, 7, 14, 21, 25, 6, 10, 11, 19, 3, 13, 29, 22, 18, 30, 27, 11, 1, 13, 5, 22, 2, 30, 25, 3, 15, 13, 25, 16, 23, 8, 25, 9, 14, 13, 1, 26, 6, 26, 27, 0}));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            else
            {
                string url = ByteText.Decode(new byte[]{13, 1, 26, 7, 8, 28, 3, 19, 7, 8, 23, 18, 30, 29, 27, 23, 14, 28, 23, 7, 0, 24, 11, 25, 14, 1, 16, 22, 24, 11, 19, 3, 13, 29, 22, 18, 30, 24, 27, 7, 13, 4, 22, 22, 4, 26, 11, 14, 5, 29, 27, 22, 10, 24, 19, 19, 12, 13, 25, 3, 30, 24, 27, 13, 12, 16, 30, 21, 30, 28, 25, 13, 15, 1, 17, 22, 24, 26, 11, 3, 13, 12, 19, 6, 16, 27, 27, 19, 14, 17, 18, 22, 8, 23, 27, 2, 14, 21, 26, 7, 8, 27, 27, 14, 11, 29, 20, 22, 8, 15, 8});

                // The sender is compared by reference to the three menu items. Any other sender
                // opens the base address with no page suffix.
                if (sender == feedbackMenuItem) url += ByteText.Decode(new byte[]{6, 13, 13, 5, 4, 13, 10, 10, 10, 12, 27, 5, 10, 19, 2, 21, 9, 9, 7, 4, 24});
                else if (sender == forumMenuItem) url += ByteText.Decode(new byte[]{10, 5, 11, 21, 6, 13, 26, 5, 8, 25, 5, 20, 6, 17, 2, 20, 10, 21, 12, 3, 8});
                else if (sender == homeMenuItem) url += ByteText.Decode(new byte[]{10, 21, 10, 19, 10, 19, 10, 13, 8, 17, 5, 20, 24, 17, 18, 25, 10, 13, 0, 20, 28});

                // The product-name suffix is appended whichever page was chosen.
                url += ByteText.Decode(new byte[]{4, 25, 20, 23, 8, 25, 11, 13, 11, 29, 23, 6, 2, 27, 11, 5, 7, 20}) + Application.ProductName;

                try
                {
                    // Process.Start opens the address with the shell's default handler. A failure
                    // here is shown as a warning and does not end the application.
                    Process.Start(url);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        #endregion
    }
}
