/*
 * Turns a device's capability text into a model name and a list of command codes with values,
 * opens or lists native device handles, and updates the form's controls to match what the device
 * supports. ResetControls clears the controls and command lists and releases the device slots.
 * ParseCapabilities then fills commandEntries[index], and ApplyDeviceState walks those commands to
 * enable menus and hotkey actions and to read current values through WaitForValue. WaitForValue
 * and WaitForWrite both poll DeviceSlots[0] every 250 ms until they succeed or IsAboveLimit ends
 * the wait with an exception, so DeviceSlots must be filled by TryOpenDevice or
 * TryEnumerateDevices before either is called. BuildConfigString probes eight codes and writes
 * them in the same layout that ParseCapabilities reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace App.Interop
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Parses the capability string of commandEntries[index] into Model and a list of
        /// CommandAction entries. It only appends to Commands and leaves clearing to ResetControls.
        /// Parsing the same entry twice without a reset would duplicate every command.
        /// </summary>
        private void ParseCapabilities( int index )
        {
            string capabilities = commandEntries[index].Capabilities;
            int paren_index_start = -1;
            int paren_index_end = 0;
            int open_count = 0;
            int close_count = 0;
            string proc = "";
            string letter = "";

            // An empty capability string leaves Model and Commands exactly as they were.
            if ( capabilities == "" )
            {
                return;
            }

            if ( capabilities.Contains ( ByteText.Decode ( new byte[]{13, 21, 23, 22, 8, 25, 11, 12, 5, 0} ) ) )
            {
                // The model text starts six characters past the position where the marker begins.
                // It runs up to the first closing marker found after that start. Model is only
                // overwritten when the marker is present.
                paren_index_start = capabilities.IndexOf ( ByteText.Decode ( new byte[]{13, 21, 23, 22, 8, 25, 11, 12, 5, 0} ) )
                                    + 6;
                paren_index_end = capabilities.IndexOf ( ByteText.Decode ( new byte[]{5, 4} ), paren_index_start );
                proc = capabilities.Substring ( paren_index_start, paren_index_end - paren_index_start );
                commandEntries[index].Model = proc;
            }
            if ( capabilities.Contains ( ByteText.Decode ( new byte[]{14, 25, 17, 23, 0, 10, 0} ) ) )
            {
                // The command section is taken from the first occurrence of its marker to the end
                // of the string. The bracket scan below then trims it down to the first balanced
                // group.
                proc = capabilities.Substring
                    ( capabilities.IndexOf ( ByteText.Decode ( new byte[]{14, 25, 17, 23, 0, 10, 0} ) ) );
                paren_index_start = -1;
                // Each opening marker raises open_count, and the first one fixes the start just
                // after itself. Each closing marker raises close_count, and when the counts match,
                // the outermost group is cut out, so nested groups stay inside proc. Example: with
                // openings at 5 and 9 and closings at 12 and 20, the counts first match at 20, so
                // proc becomes characters 6 through 19. If the counts never match, proc keeps the
                // whole tail from the marker.
                for ( int i = 0; i < proc.Length; i++ )
                {
                    letter = proc.Substring ( i, 1 );
                    if ( letter == ByteText.Decode ( new byte[]{5, 0} ) )
                    {
                        open_count++;
                        if ( paren_index_start == -1 )
                        {
                            paren_index_start = i + 1;
                        }
                    } else if ( letter == ByteText.Decode ( new byte[]{5, 4} ) )
                    {
                        close_count++;
                        if ( open_count == close_count )
                        {
                            proc = proc.Substring ( paren_index_start, i - paren_index_start );
                            break;
                        }
                    }
                }

                // Convert.ToChar on a string throws unless the decoded separator is exactly one
                // character. Repeated separators produce empty tokens, which the check below
                // skips.
                string[] list = proc.Split ( new char[]{Convert.ToChar ( ByteText.Decode ( new byte[]{4, 0} ) )} );
                for ( int i = 0; i < list.Length; i++ )
                {
                    if ( list[i] != "" )
                    {
                        CommandAction arCommand = new CommandAction();
                        // The first two characters of each token are read as hex for the command
                        // code, so a token starting "1A" gives 26. A non-hex pair throws
                        // FormatException, and a token shorter than two characters throws from
                        // Substring. Either exception leaves ParseCapabilities with only the
                        // commands appended so far.
                        arCommand.Code = Convert.ToByte ( list[i].Substring ( 0, 2 ), 16 );
                        arCommand.Values = new List<int>();

                        // A token without an opening marker still becomes a command, with an empty
                        // Values list.
                        if ( list[i].Contains ( ByteText.Decode ( new byte[]{5, 0} ) ) )
                        {
                            if ( list[i].Contains ( ByteText.Decode ( new byte[]{5, 4} ) ) )
                            {
                                // When one token holds both markers, exactly one value is read,
                                // from characters 3 and 4. For example, "0F" there gives 15.
                                arCommand.Values.Add ( Convert.ToInt32 ( list[i].Substring ( 3, 2 ), 16 ) );
                            } else
                            {
                                // When the value group runs on into later tokens, the first value
                                // is the rest of this token from character 3. Each following token
                                // is then consumed by advancing the shared loop index i, so the
                                // outer loop does not treat those tokens as commands again. The
                                // token with the closing marker supplies the last value from its
                                // first two characters.
                                arCommand.Values.Add ( Convert.ToInt32 ( list[i].Substring ( 3 ), 16 ) );
                                while ( true )
                                {
                                    i += 1;
                                    if ( list[i].Contains ( ByteText.Decode ( new byte[]{5, 4} ) ) )
                                    {
                                        arCommand.Values.Add ( Convert.ToInt32 ( list[i].Substring ( 0, 2 ), 16 ) );
                                        break;
                                    }
                                    arCommand.Values.Add ( Convert.ToInt32 ( list[i], 16 ) );
                                }
                            }
                        }

                        // Each non-empty token that starts a command yields exactly one appended
                        // CommandAction, in the order it appears in the capability text.
                        commandEntries[index].Commands.Add ( arCommand );
                    }
                }
            }
        }

        /// <summary>
        /// Builds a string with the same decoded prefix that ParseCapabilities searches for, the
        /// same separator it splits on and the same closing marker. Between them, each probed code
        /// is formatted with a decoded format string and followed by a separator. The last code
        /// therefore also leaves a trailing separator before the closing marker, and
        /// ParseCapabilities skips the empty token this produces.
        /// </summary>
        private string BuildConfigString()
        {
            string proc = ByteText.Decode ( new byte[]{14, 25, 17, 23, 0, 10, 0} );
            int value = 0;
            int size = 0;
            byte code;

            // WaitForValue returns only true or throws, so each of the eight probes either appends
            // its code or aborts the whole build with the exception. The value and size it reads
            // are discarded here. Only the success of the read matters.
            if ( WaitForValue ( 0x10, out value, out size ) )
            {
                code = 0x10;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            if ( WaitForValue ( 0x12, out value, out size ) )
            {
                code = 0x12;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            if ( WaitForValue ( 0x16, out value, out size ) )
            {
                code = 0x16;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            if ( WaitForValue ( 0x18, out value, out size ) )
            {
                code = 0x18;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            if ( WaitForValue ( 0x1A, out value, out size ) )
            {
                code = 0x1A;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            if ( WaitForValue ( 0x6C, out value, out size ) )
            {
                code = 0x6C;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            if ( WaitForValue ( 0x6E, out value, out size ) )
            {
                code = 0x6E;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            if ( WaitForValue ( 0x70, out value, out size ) )
            {
                code = 0x70;
                proc += code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) + ByteText.Decode ( new byte[]{4, 0} );
            }
            proc += ByteText.Decode ( new byte[]{5, 4} );
            return proc;
        }

        /// <summary>
        /// Shows the entry's name, picks label texts, and then walks the parsed commands to enable
        /// the matching menu items, hotkey actions, combo box and slider pairs, reading each
        /// current value from the device. It expects ResetControls to have disabled and emptied
        /// everything first, because it only enables and adds, never disables or removes.
        /// </summary>
        private void ApplyDeviceState( int index )
        {
            bool result = false;
            bool user_preset = false;
            NumericUpDown nud = null;
            TrackBar trk = null;
            int value = 0;
            int size = 0;
            string label_value = "";

            try
            {
                // Description is shown when it is non-empty. Otherwise the Model found by
                // ParseCapabilities is shown.
                if ( commandEntries[index].Description != "" )
                {
                    HeaderLabel.Text = commandEntries[index].Description;
                } else
                {
                    HeaderLabel.Text = commandEntries[index].Model;
                }

                // The brightness label and its restore menu item get one of four decoded texts.
                // The text depends on whether both decoded markers appear in Capabilities and on
                // which language is current.
                if ( commandEntries[index].Capabilities.Contains
                         ( ByteText.Decode ( new byte[]{14, 25, 17, 23, 0, 27, 19, 1, 13, 21, 18, 16} ) )
                     && commandEntries[index].Capabilities.Contains
                         ( ByteText.Decode ( new byte[]{6, 4, 24, 2, 16, 16, 19, 18, 13, 5, 19, 22, 16, 29, 3, 14, 12, 21, 25, 23, 6, 10, 8} ) ) )
                {
                    if ( AppState.CurrentLanguage == Language.Alternate )
                    {
                        BrightnessLabel.Text = ByteText.Decode ( new byte[]{28, 26, 12, 8, 29, 24, 28, 2, 17, 15, 17, 24, 3, 5, 15, 15, 23, 18, 13, 0} );
                        RestoreBrightnessMenuItem.Text = ByteText.Decode ( new byte[]{28, 26, 12, 8, 29, 24, 28, 2, 17, 15, 17, 24, 3, 5, 15, 15, 23, 18, 7, 30, 7, 0, 21, 19, 28, 14, 1, 27, 7, 24, 28, 3, 17, 3, 17, 24, 7, 10, 15, 3, 16, 10, 28, 30, 7, 0, 28, 8, 0} );
                    } else
                    {
                        BrightnessLabel.Text = ByteText.Decode ( new byte[]{8, 9, 25, 6, 18, 25, 27, 8, 14, 17, 23, 6, 10, 28, 27, 19, 7, 8} );
                        RestoreBrightnessMenuItem.Text = ByteText.Decode ( new byte[]{8, 9, 25, 6, 18, 25, 27, 8, 14, 17, 23, 6, 10, 28, 27, 19, 4, 0, 23, 18, 0, 16, 27, 15, 13, 25, 26, 7, 4, 24, 11, 19, 14, 16} );
                    }
                } else
                {
                    if ( AppState.CurrentLanguage == Language.Alternate )
                    {
                        BrightnessLabel.Text = ByteText.Decode ( new byte[]{29, 2, 30, 9, 27, 25, 13, 26, 20, 27, 23, 27, 25, 6, 16} );
                        RestoreBrightnessMenuItem.Text = ByteText.Decode ( new byte[]{29, 2, 30, 9, 27, 25, 13, 26, 20, 27, 23, 27, 25, 3, 31, 3, 16, 10, 25, 30, 7, 0, 29, 19, 28, 14, 1, 24, 17, 24, 28, 3, 21, 7, 17, 24, 5, 14, 15, 3, 16, 14, 4, 0} );
                    } else
                    {
                        BrightnessLabel.Text = ByteText.Decode ( new byte[]{9, 17, 26, 22, 26, 26, 11, 14, 12, 5, 23, 6, 6, 25, 9, 26, 0} );
                        RestoreBrightnessMenuItem.Text = ByteText.Decode ( new byte[]{9, 17, 26, 22, 26, 26, 11, 14, 12, 5, 23, 6, 6, 25, 9, 0, 5, 28, 16, 4, 6, 27, 27, 14, 14, 17, 25, 6, 2, 28, 27, 20, 0} );
                    }
                }

                // Commands are handled in the order ParseCapabilities appended them, which follows
                // the capability text. user_preset is set by the 0x14 case and read by the 22, 24
                // and 26 cases, so those sliders bind only when 0x14 comes earlier in the list.
                for ( int i = 0; i < commandEntries[index].Commands.Count; i++ )
                {
                    switch ( commandEntries[index].Commands[i].Code )
                    {
                        // Codes 0x04, 0x05 and 0x08 each only enable one restore menu item. An
                        // item whose code is absent stays disabled from ResetControls.
                        case 0x04:
                            RestoreDefaultsMenuItem.Enabled = true;
                            break;
                        case 0x05:
                            RestoreBrightnessMenuItem.Enabled = true;
                            break;
                        case 0x08:
                            RestoreColourMenuItem.Enabled = true;
                            break;
                        case 0xD6:
                            // Each 0xD6 value from 1 to 5 enables one menu item, its radio item
                            // and its hotkey action. Any other value is ignored.
                            for ( int j = 0; j < commandEntries[index].Commands[i].Values.Count; j += 1 )
                            {
                                switch ( commandEntries[index].Commands[i].Values[j] )
                                {
                                    case 0x01:
                                        PowerOnMenuItem.Enabled = true;
                                        PowerOnRadioItem.Enabled = true;
                                        EnableAction ( HotkeyAction.PowerOn );
                                        break;
                                    case 0x02:
                                        PowerStandbyMenuItem.Enabled = true;
                                        PowerStandbyRadioItem.Enabled = true;
                                        EnableAction ( HotkeyAction.PowerStandby );
                                        break;
                                    case 0x03:
                                        PowerSuspendMenuItem.Enabled = true;
                                        PowerSuspendRadioItem.Enabled = true;
                                        EnableAction ( HotkeyAction.PowerSuspend );
                                        break;
                                    case 0x04:
                                        PowerOffMenuItem.Enabled = true;
                                        PowerOffRadioItem.Enabled = true;
                                        EnableAction ( HotkeyAction.PowerOff );
                                        break;
                                    case 0x05:
                                        PowerOffButtonMenuItem.Enabled = true;
                                        PowerOffButtonRadioItem.Enabled = true;
                                        EnableAction ( HotkeyAction.PowerOffButton );
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        case 0x60:
                            for ( int j = 0; j < commandEntries[index].Commands[i].Values.Count; j += 1 )
                            {
                                // Each 0x60 value is cast to MenuKind. Listed kinds enable their
                                // hotkey action. Any other value sets known to false, so no input
                                // menu item is added for it.
                                int input = commandEntries[index].Commands[i].Values[j];
                                bool known = true;
                                switch ( ( MenuKind ) input )
                                {
                                    case MenuKind.Vga1:
                                        EnableAction ( HotkeyAction.InputVga1 );
                                        break;
                                    case MenuKind.Vga2:
                                        EnableAction ( HotkeyAction.InputVga2 );
                                        break;
                                    case MenuKind.Dvi1:
                                        EnableAction ( HotkeyAction.InputDvi1 );
                                        break;
                                    case MenuKind.Dvi2:
                                        EnableAction ( HotkeyAction.InputDvi2 );
                                        break;
                                    case MenuKind.Composite1:
                                        EnableAction ( HotkeyAction.InputComposite1 );
                                        break;
                                    case MenuKind.Composite2:
                                        EnableAction ( HotkeyAction.InputComposite2 );
                                        break;
                                    case MenuKind.SVideo1:
                                        EnableAction ( HotkeyAction.InputSVideo1 );
                                        break;
                                    case MenuKind.SVideo2:
                                        EnableAction ( HotkeyAction.InputSVideo2 );
                                        break;
                                    case MenuKind.Tuner1:
                                        EnableAction ( HotkeyAction.InputTuner1 );
                                        break;
                                    case MenuKind.Tuner2:
                                        EnableAction ( HotkeyAction.InputTuner2 );
                                        break;
                                    case MenuKind.Tuner3:
                                        EnableAction ( HotkeyAction.InputTuner3 );
                                        break;
                                    case MenuKind.Component1:
                                        EnableAction ( HotkeyAction.InputComponent1 );
                                        break;
                                    case MenuKind.Component2:
                                        EnableAction ( HotkeyAction.InputComponent2 );
                                        break;
                                    case MenuKind.Component3:
                                        EnableAction ( HotkeyAction.InputComponent3 );
                                        break;
                                    case MenuKind.DisplayPort1:
                                        EnableAction ( HotkeyAction.InputDisplayPort1 );
                                        break;
                                    case MenuKind.DisplayPort2:
                                        EnableAction ( HotkeyAction.InputDisplayPort2 );
                                        break;
                                    case MenuKind.Hdmi1:
                                        EnableAction ( HotkeyAction.InputHdmi1 );
                                        break;
                                    case MenuKind.Hdmi2:
                                        EnableAction ( HotkeyAction.InputHdmi2 );
                                        break;
                                    default:
                                        known = false;
                                        break;
                                }
                                if ( known )
                                {
                                    // inputMenuItems and inputSubMenuItems are looked up by the raw input
                                    // value, so both must hold an item for every value matched
                                    // above. Two separate collections are needed because adding a
                                    // ToolStripItem to another ToolStrip removes it from the one
                                    // it was on.
                                    InputMenu.Items.Add ( inputMenuItems[input] );
                                    inputSubMenu.Items.Add ( inputSubMenuItems[input] );
                                }
                            }
                            break;
                        case 0x14:
                            // Values 1 to 13 add fixed decoded labels. Any other value is added as
                            // its number formatted with a decoded format string. The combo box
                            // therefore gets one item per value, in value order.
                            for ( int line = 0; line < commandEntries[index].Commands[i].Values.Count; line += 1 )
                            {
                                switch ( commandEntries[index].Commands[i].Values[line] )
                                {
                                    case 1:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{14, 13, 9, 4, 14, 16, 16} ) );
                                        break;
                                    case 2:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{8, 17, 20, 23, 6, 28, 3, 12, 12, 5, 28, 18, 0, 27, 19, 1, 14, 17, 20, 23, 12, 25, 8} ) );
                                        break;
                                    case 3:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{6, 16, 24, 3, 0, 12, 1, 0, 9, 12} ) );
                                        break;
                                    case 4:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{6, 20, 24, 3, 0, 12, 1, 0, 9, 12} ) );
                                        break;
                                    case 5:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{6, 24, 26, 19, 0, 12, 1, 0, 9, 12} ) );
                                        break;
                                    case 6:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{6, 28, 26, 19, 0, 12, 1, 0, 9, 12} ) );
                                        break;
                                    case 7:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{7, 0, 25, 3, 0, 12, 1, 0, 9, 12} ) );
                                        break;
                                    case 8:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{7, 4, 25, 19, 0, 12, 1, 0, 9, 12} ) );
                                        break;
                                    case 9:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{6, 4, 24, 3, 0, 12, 1, 16, 4, 1, 5, 16} ) );
                                        break;
                                    case 10:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{6, 4, 24, 19, 10, 12, 1, 16, 4, 1, 5, 16} ) );
                                        break;
                                    case 11:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{10, 21, 25, 22, 10, 28, 17, 17, 0} ) );
                                        break;
                                    case 12:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{10, 21, 25, 22, 10, 28, 17, 18, 0} ) );
                                        break;
                                    case 13:
                                        presetComboBox.Items.Add ( ByteText.Decode ( new byte[]{10, 21, 25, 22, 10, 28, 17, 19, 0} ) );
                                        break;
                                    default:
                                        presetComboBox.Items.Add ( commandEntries[index].Commands[i].Values[line].ToString
                                                                       ( ByteText.Decode ( new byte[]{11, 0, 25, 0} ) ) );
                                        break;
                                }
                            }
                            // 20 is decimal for 0x14, so this reads the current setting of the
                            // same code whose values filled the combo box. The combo box is
                            // enabled only after that read succeeds.
                            result = WaitForValue ( 20, out value, out size );
                            if ( result )
                            {
                                presetComboBox.Enabled = true;
                                // FindItemIndex receives the command index and the value read, and
                                // yields label_value, which chooses the selected item. The handler
                                // is detached around the assignment, so OnPresetIndexChanged does
                                // not run for this selection made in code.
                                FindItemIndex ( i, value, out size, out label_value );
                                presetComboBox.SelectedIndexChanged -= OnPresetIndexChanged;
                                presetComboBox.SelectedItem = label_value;
                                presetComboBox.SelectedIndexChanged += OnPresetIndexChanged;
                                // user_preset is set only when the selected label contains a
                                // decoded marker. It gates the sliders for codes 22, 24 and 26
                                // later in the loop.
                                if ( label_value.Contains ( ByteText.Decode ( new byte[]{10, 21, 25, 22, 10, 28, 16} ) ) )
                                {
                                    user_preset = true;
                                }
                            }
                            break;
                        case 16:
                            // 16 and 18 are decimal for 0x10 and 0x12, two of the codes
                            // BuildConfigString probes. Each enables six preset hotkey actions and
                            // binds one slider pair for the read below.
                            EnableAction ( HotkeyAction.BrightnessPreset1 );
                            EnableAction ( HotkeyAction.BrightnessPreset2 );
                            EnableAction ( HotkeyAction.BrightnessPreset3 );
                            EnableAction ( HotkeyAction.BrightnessPreset4 );
                            EnableAction ( HotkeyAction.BrightnessPreset5 );
                            EnableAction ( HotkeyAction.BrightnessPreset6 );
                            nud = slider1Value;
                            trk = slider1;
                            break;
                        case 18:
                            EnableAction ( HotkeyAction.ContrastPreset1 );
                            EnableAction ( HotkeyAction.ContrastPreset2 );
                            EnableAction ( HotkeyAction.ContrastPreset3 );
                            EnableAction ( HotkeyAction.ContrastPreset4 );
                            EnableAction ( HotkeyAction.ContrastPreset5 );
                            EnableAction ( HotkeyAction.ContrastPreset6 );
                            nud = slider2Value;
                            trk = slider2;
                            break;
                        case 22:
                            // Codes 22, 24 and 26 (0x16, 0x18, 0x1A) bind a pair only when
                            // user_preset is true. Otherwise nud stays null, no read happens, and
                            // the pair stays disabled from ResetControls.
                            if ( user_preset )
                            {
                                nud = slider3Value;
                                trk = slider3;
                            }
                            break;
                        case 24:
                            if ( user_preset )
                            {
                                nud = slider4Value;
                                trk = slider5;
                            }
                            break;
                        case 26:
                            if ( user_preset )
                            {
                                nud = slider5Value;
                                trk = slider4;
                            }
                            break;
                        case 0x6C:
                            // Codes 0x6C, 0x6E and 0x70 bind their pairs with no other condition.
                            nud = slider6Value;
                            trk = slider6;
                            break;
                        case 0x6E:
                            nud = slider7Value;
                            trk = slider7;
                            break;
                        case 0x70:
                            nud = slider8Value;
                            trk = slider8;
                            break;
                        default:
                            break;
                    }
                    if ( nud != null )
                    {
                        // The bound pair reads its current value and range with the command's own
                        // code. size becomes Maximum for both controls, and Minimum is left as it
                        // is.
                        result = WaitForValue ( commandEntries[index].Commands[i].Code, out value, out size );
                        if ( result )
                        {
                            // Maximum is set before Value because both controls throw when Value
                            // exceeds Maximum. For example, a read of 80 with size 100 would fail
                            // if Value were assigned while Maximum was still lower. The handlers
                            // are detached so these assignments do not run TrackValueChanged or
                            // NumericValueChanged.
                            trk.ValueChanged -= TrackValueChanged;
                            trk.Enabled = true;
                            trk.Maximum = size;
                            trk.Value = value;
                            trk.ValueChanged += TrackValueChanged;
                            nud.ValueChanged -= NumericValueChanged;
                            nud.Enabled = true;
                            nud.Maximum = size;
                            nud.Value = value;
                            nud.ValueChanged += NumericValueChanged;
                        }
                        // Both references are cleared so that a later command whose case binds
                        // nothing cannot reuse this pair.
                        nud = null;
                        trk = null;
                    }
                }
            } catch ( Exception e )
            {
                // Any exception, including a WaitForValue timeout, stops the remaining commands
                // and is shown in a message box. Controls already enabled stay enabled.
                MessageBox.Show ( e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
            } finally
            {
                // Runs after success or error alike. Each input control is enabled only if at
                // least one item was added to its menu by the 0x60 case.
                if ( InputMenu.Items.Count == 0 )
                {
                    InputButton.Enabled = false;
                } else
                {
                    InputButton.Enabled = true;
                }
                if ( inputSubMenu.Items.Count == 0 )
                {
                    InputMenuItem.Enabled = false;
                } else
                {
                    InputMenuItem.Enabled = true;
                }
                // The action menus are refreshed last, after every EnableAction call above has
                // run.
                RefreshActionMenus();
            }
        }

        /// <summary>
        /// Drops any previous slots, converts the form's window handle with DefaultToPrimary, and
        /// asks how many slots it has. The array is allocated and filled only when the query
        /// succeeds with a positive count. The result of the last native call is returned.
        /// </summary>
        private bool TryOpenDevice()
        {
            IntPtr handle = IntPtr.Zero;
            uint result_code = 0;
            bool result = false;

            ReleaseDevices();
            handle = NativeFunctions.ConvertHandleStruct ( this.Handle, NativeStruct.DefaultToPrimary );
            result = NativeMethods.TryQueryHandle ( handle, out result_code );

            if ( result && result_code > 0 )
            {
                DeviceSlots = new Channel[result_code];
                result = NativeMethods.ReadBuffers ( handle, result_code, DeviceSlots );
            }

            return result;
        }

        private bool TryEnumerateDevices()
        {
            int result_code = 0;
            IntPtr handle = IntPtr.Zero;
            IntPtr result_ptr = IntPtr.Zero;
            ComState initial;
            initial = default ( ComState );
            uint record_count = 0;
            uint index = 0;
            try
            {
                ReleaseDevices();
                // A negative result is treated as failure and returns before any wrapper is made.
                // The finally block still runs and releases whatever handle was set.
                result_code = NativeMethods2.QueryIndexed ( 32, out handle );
                if ( result_code < 0 )
                    return false;

                ComObjectWrapper result = new ComObjectWrapper ( handle );
                // One ComState is built once and passed by reference to every attempt in the loop
                // below.
                initial.Kind = EntryKind.None;
                initial.Mode = AccessMode.Single;
                initial.WindowHandle = this.Handle;
                initial.Windowed = true;
                record_count = result.GetCount (); //get record count

                // Indexes are tried in order, and the loop stops at the first one that returns 0.
                // result_ptr holds whatever the last attempt produced.
                for ( index = 0; index < record_count; index++ )
                {
                    result_code = result.InvokeComMethod ( index
                                                           , ComGuid.Hardware
                                                           , System.IntPtr.Zero
                                                           , ComFlags.SoftwareProcessing
                                                           , ref initial
                                                           , System.IntPtr.Zero
                                                           , out result_ptr );
                    if ( result_code == 0 )
                        break;
                }

                // If no attempt produced a pointer, there is nothing to query and the method
                // reports failure.
                if ( result_ptr == System.IntPtr.Zero )
                    return false;

                // Slots are allocated only for a positive count. true is returned only when both
                // the count query and the read return 0.
                result_code = NativeMethods.QueryCount ( result_ptr, out record_count );
                if ( result_code == 0 && record_count > 0 )
                {
                    DeviceSlots = new Channel[record_count];
                    result_code = NativeMethods.ReadBuffersCount ( result_ptr, record_count, DeviceSlots );
                    if ( result_code == 0 )
                        return true;
                }
                return false;
            } finally
            {
                // Both COM pointers are released on every path, including the early returns above.
                if ( handle != IntPtr.Zero )
                {
                    Marshal.Release ( handle );
                }
                if ( result_ptr != IntPtr.Zero )
                {
                    Marshal.Release ( result_ptr );
                }
            }
        }

        /// <summary>
        /// Hands the current slots and their count to WriteBuffers before dropping the array. It is
        /// called first by both device methods and by ResetControls, so earlier slots are passed
        /// back before DeviceSlots is replaced.
        /// </summary>
        private void ReleaseDevices()
        {
            if ( DeviceSlots != null )
                NativeMethods.WriteBuffers ( ( uint ) DeviceSlots.Length, DeviceSlots );
            DeviceSlots = null;
        }

        /// <summary>
        /// Returns the form to its state before any device was read: controls zeroed and disabled,
        /// lists emptied, slots released, and the entry list refreshed. Every control change here
        /// is reversed only by ApplyDeviceState enabling what a device supports.
        /// </summary>
        private void ResetControls()
        {
            Cursor = Cursors.WaitCursor;
            HeaderLabel.Text = ByteText.Decode ( new byte[]{5, 20} );
            // Update repaints the header right away, because this method keeps the UI thread busy
            // until it returns.
            HeaderLabel.Update();

            // Each pair follows the same order: detach handler, zero, disable, reattach. This way
            // the reset itself runs no value-changed handler.
            slider1Value.ValueChanged -= NumericValueChanged;
            slider1Value.Value = 0;
            slider1Value.Enabled = false;
            slider1Value.ValueChanged += NumericValueChanged;
            slider1.ValueChanged -= TrackValueChanged;
            slider1.Value = 0;
            slider1.Enabled = false;
            slider1.ValueChanged += TrackValueChanged;

            slider2Value.ValueChanged -= NumericValueChanged;
            slider2Value.Value = 0;
            slider2Value.Enabled = false;
            slider2Value.ValueChanged += NumericValueChanged;
            slider2.ValueChanged -= TrackValueChanged;
            slider2.Value = 0;
            slider2.Enabled = false;
            slider2.ValueChanged += TrackValueChanged;

            presetComboBox.SelectedIndexChanged -= OnPresetIndexChanged;
            // The items are cleared so that the 0x14 case in ApplyDeviceState can refill the list
            // without duplicates.
            presetComboBox.Items.Clear();
            presetComboBox.Enabled = false;
            presetComboBox.SelectedIndexChanged += OnPresetIndexChanged;
            ResetSliders();

            slider6Value.ValueChanged -= NumericValueChanged;
            slider6Value.Value = 0;
            slider6Value.Enabled = false;
            slider6Value.ValueChanged += NumericValueChanged;
            slider6.ValueChanged -= TrackValueChanged;
            slider6.Value = 0;
            slider6.Enabled = false;
            slider6.ValueChanged += TrackValueChanged;

            slider7Value.ValueChanged -= NumericValueChanged;
            slider7Value.Value = 0;
            slider7Value.Enabled = false;
            slider7Value.ValueChanged += NumericValueChanged;
            slider7.ValueChanged -= TrackValueChanged;
            slider7.Value = 0;
            slider7.Enabled = false;
            slider7.ValueChanged += TrackValueChanged;

            slider8Value.ValueChanged -= NumericValueChanged;
            slider8Value.Value = 0;
            slider8Value.Enabled = false;
            slider8Value.ValueChanged += NumericValueChanged;
            slider8.ValueChanged -= TrackValueChanged;
            slider8.Value = 0;
            slider8.Enabled = false;
            slider8.ValueChanged += TrackValueChanged;

            // Every menu item that ApplyDeviceState may enable is disabled here, so only items a
            // device reports become active.
            RestoreBrightnessMenuItem.Enabled = false;
            RestoreColourMenuItem.Enabled = false;
            RestoreDefaultsMenuItem.Enabled = false;
            PowerOnMenuItem.Enabled = false;
            PowerStandbyMenuItem.Enabled = false;
            PowerSuspendMenuItem.Enabled = false;
            PowerOffMenuItem.Enabled = false;
            PowerOffButtonMenuItem.Enabled = false;
            PowerOnRadioItem.Enabled = false;
            PowerStandbyRadioItem.Enabled = false;
            PowerSuspendRadioItem.Enabled = false;
            PowerOffRadioItem.Enabled = false;
            PowerOffButtonRadioItem.Enabled = false;
            // Both input menus are emptied so that the 0x60 case adds each item once.
            InputMenu.Items.Clear();
            inputSubMenu.Items.Clear();
            ClearSupportedFlags ();
            // While isUpdating, the entries are kept and only their commands are emptied.
            // ParseCapabilities appends to Commands, so leaving them would duplicate them.
            if ( ! isUpdating )
            {
                commandEntries.Clear();
                commandEntries = new List<CommandEntry>();
            } else
            {
                //clear all command
                for ( int i = 0; i < commandEntries.Count; i++ )
                {
                    commandEntries[i].Commands.Clear();
                    commandEntries[i].Commands = new List<CommandAction>();
                }
            }

            // After this DeviceSlots is null, so WaitForValue and WaitForWrite cannot run until
            // TryOpenDevice or TryEnumerateDevices fills it again.
            ReleaseDevices();
            RefreshEntries ();

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Reads a value and its range for one code from DeviceSlots[0], retrying every 250 ms. It
        /// returns only true, after a successful read, or throws once IsAboveLimit accepts the
        /// elapsed time. DeviceSlots must be non-null and non-empty.
        /// </summary>
        private bool WaitForValue( byte type, out int value, out int size )
        {
            bool result = false;
            global::ItemInfo result_type;
            IntPtr result_value = IntPtr.Zero;
            IntPtr result_size = IntPtr.Zero;
            uint en_code = 0;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                value = 0;
                size = 0;
                result_value =
                    Marshal.AllocCoTaskMem ( 4 );
                result_size =
                    Marshal.AllocCoTaskMem ( 4 );
                while ( true )
                {
                    result = NativeMethods.OpenItem ( DeviceSlots[0].Handle, type, out result_type,
                                                      result_value, result_size );
                    if ( result )
                    {
                        value = Marshal.ReadInt32 ( result_value );
                        size = Marshal.ReadInt32 ( result_size );
                        break;
                    }
                    // The number logged and put into the exception is the current thread id,
                    // written with decoded format strings.
                    en_code = KernelInterop.GetCurrentThreadId();
                    AppendLog (
                        ByteText.Decode ( new byte[]{11, 13, 3, 22, 10, 29, 2, 22, 8, 13, 8, 4, 12, 25, 11, 1, 14, 17, 26, 23, 4, 25, 10, 1, 13, 25, 18, 5, 12, 16, 26, 16, 8, 25, 18, 22, 2, 29, 3, 21, 14, 9, 18, 21, 4, 25, 11, 16, 13, 17, 28, 21, 26, 8, 1, 0, 10, 25, 1, 21, 0, 16, 27, 15, 12, 17, 18, 19, 20, 8, 0} )
                        + type.ToString ( ByteText.Decode ( new byte[]{11, 0, 25, 0} ) )
                        + ByteText.Decode ( new byte[]{4, 0, 16, 4, 10, 28, 19, 18, 13, 29, 25, 4, 6, 27, 27, 4, 12, 20, 29, 2, 0, 12, 3, 24, 0} )
                        + en_code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) );
                    // The elapsed milliseconds decide when retrying stops. The exception leaves
                    // through finally, so both buffers are still freed.
                    if ( IsAboveLimit ( stopwatch.ElapsedMilliseconds ) )
                    {
                        throw new Exception ( ByteText.Decode ( new byte[]{8, 21, 25, 7, 4, 27, 27, 18, 8, 13, 23, 22, 8, 25, 9, 26, 4, 0, 24, 7, 16} )
                                              + en_code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) );
                    }
                    // With 250 ms between attempts, a limit reached after 1000 ms allows about
                    // four or five attempts.
                    Thread.Sleep(250);
                }
            } finally
            {
                // The buffers are freed on both the success path and the throw path.
                if ( result_value != IntPtr.Zero )
                {
                    Marshal.FreeCoTaskMem ( result_value );
                    result_value = IntPtr.Zero;
                }
                if ( result_size != IntPtr.Zero )
                {
                    Marshal.FreeCoTaskMem ( result_size );
                    result_size = IntPtr.Zero;
                }
            }
            // This line is reached only after a successful read, so result is always true here.
            stopwatch.Reset();
            return result;

        }

        /// <summary>
        /// Writes value for one code to DeviceSlots[0] using the same retry, log and timeout
        /// pattern as WaitForValue. No native buffers are involved. It returns only true or throws,
        /// and DeviceSlots must be set first.
        /// </summary>
        private bool WaitForWrite( byte type, int value )
        {
            bool result = false;
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            while ( true )
            {
                result = NativeMethods.SetFlag ( DeviceSlots[0].Handle, type, value );
                if ( result )
                {
                    break;
                }
                uint en_code = KernelInterop.GetCurrentThreadId();
                AppendLog (
                    ByteText.Decode ( new byte[]{11, 13, 9, 22, 10, 29, 2, 22, 8, 13, 8, 4, 12, 25, 11, 1, 14, 17, 26, 23, 4, 25, 10, 29, 4, 0, 16, 5, 12, 16, 26, 16, 8, 13, 23, 22, 8, 25, 9, 26, 4, 0} )
                    + type.ToString ( ByteText.Decode ( new byte[]{11, 0, 25, 0} ) )
                    + ByteText.Decode ( new byte[]{4, 0, 16, 4, 10, 28, 19, 18, 13, 29, 25, 4, 6, 27, 27, 4, 12, 20, 29, 2, 0, 12, 3, 24, 0} )
                    + en_code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) );
                if ( IsAboveLimit ( stopwatch.ElapsedMilliseconds ) )
                {
                    throw new Exception ( ByteText.Decode ( new byte[]{8, 21, 25, 7, 4, 27, 27, 18, 8, 13, 23, 22, 8, 25, 9, 26, 4, 0, 24, 7, 16} )
                                          + en_code.ToString ( ByteText.Decode ( new byte[]{11, 0} ) ) );
                }
                System.Threading.Thread.Sleep ( 250 );
            }
            stopwatch.Reset();
            return result;
        }
    }
}
