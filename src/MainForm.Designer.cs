using System.Drawing;
using System.Windows.Forms;

namespace App.Interop
{
    public partial class MainForm
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            // one row per monitor value: its name, its TrackBar and its number box. Rows 4 and 5
            // show the crossed pairs of codes 24 and 26 (slider4Value with slider5).
            this.HeaderLabel = new Label();
            this.HeaderLabel.Location = new Point(12, 9);
            this.HeaderLabel.Size = new Size(500, 24);
            this.HeaderLabel.Font = new Font(this.Font, FontStyle.Bold);
            this.Controls.Add(this.HeaderLabel);
            this.BrightnessLabel = AddLabel(0, "Brightness");
            this.ContrastLabel = AddLabel(1, "Contrast");
            this.RedGainLabel = AddLabel(2, "Red gain");
            this.GreenGainLabel = AddLabel(3, "Green gain");
            this.BlueGainLabel = AddLabel(4, "Blue gain");
            this.RedBlackLevelLabel = AddLabel(5, "Red black level");
            this.GreenBlackLevelLabel = AddLabel(6, "Green black level");
            this.BlueBlackLevelLabel = AddLabel(7, "Blue black level");
            this.slider1 = AddTrackBar(0);
            this.slider2 = AddTrackBar(1);
            this.slider3 = AddTrackBar(2);
            this.slider5 = AddTrackBar(3);
            this.slider4 = AddTrackBar(4);
            this.slider6 = AddTrackBar(5);
            this.slider7 = AddTrackBar(6);
            this.slider8 = AddTrackBar(7);
            this.slider1Value = AddNumeric(0);
            this.slider2Value = AddNumeric(1);
            this.slider3Value = AddNumeric(2);
            this.slider4Value = AddNumeric(3);
            this.slider5Value = AddNumeric(4);
            this.slider6Value = AddNumeric(5);
            this.slider7Value = AddNumeric(6);
            this.slider8Value = AddNumeric(7);

            AddLabel(8, "Colour preset");
            this.presetComboBox = new ComboBox();
            this.presetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.presetComboBox.Location = new Point(150, 40 + 8 * 34);
            this.presetComboBox.Size = new Size(280, 24);
            this.presetComboBox.SelectedIndexChanged += new System.EventHandler(this.OnPresetIndexChanged);
            this.Controls.Add(this.presetComboBox);

            // profiles: two fixed items, then one item per profile file
            this.ProfileMenu = new ContextMenuStrip(this.components);
            this.SaveProfileMenuItem = new ToolStripMenuItem("Save profile...", null, this.OnProfileMenuClick);
            this.profileSeparator = new ToolStripSeparator();
            this.ProfileMenu.Items.AddRange(new ToolStripItem[] { this.SaveProfileMenuItem, this.profileSeparator });
            this.saveDialog = new SaveFileDialog();

            // factory resets, the codes the monitor does not list, and the web links
            this.MainMenu = new ContextMenuStrip(this.components);
            this.RestoreBrightnessMenuItem = new ToolStripMenuItem("Restore brightness and contrast", null, this.ApplyReset);
            this.RestoreColourMenuItem = new ToolStripMenuItem("Restore colours", null, this.ApplyReset);
            this.RestoreDefaultsMenuItem = new ToolStripMenuItem("Restore factory defaults", null, this.ApplyReset);
            this.helpSeparator = new ToolStripSeparator();
            this.aboutSeparator = new ToolStripSeparator();
            this.homeMenuItem = new ToolStripMenuItem("Home page", null, this.HandleMenuItemClick);
            this.forumMenuItem = new ToolStripMenuItem("Forum", null, this.HandleMenuItemClick);
            this.feedbackMenuItem = new ToolStripMenuItem("Feedback", null, this.HandleMenuItemClick);
            this.MainMenu.Items.AddRange(new ToolStripItem[] { this.RestoreBrightnessMenuItem, this.RestoreColourMenuItem, this.RestoreDefaultsMenuItem, this.helpSeparator,
                new ToolStripMenuItem("Unlisted codes", null, this.OnReportMenuClick), this.aboutSeparator, this.homeMenuItem, this.forumMenuItem, this.feedbackMenuItem });

            // power modes 1 to 5
            this.PowerMenu = new ContextMenuStrip(this.components);
            this.PowerOnMenuItem = new ToolStripMenuItem("On", null, this.OnPowerModeClick);
            this.PowerStandbyMenuItem = new ToolStripMenuItem("Standby", null, this.OnPowerModeClick);
            this.PowerSuspendMenuItem = new ToolStripMenuItem("Suspend", null, this.OnPowerModeClick);
            this.PowerOffMenuItem = new ToolStripMenuItem("Off", null, this.OnPowerModeClick);
            this.PowerOffButtonMenuItem = new ToolStripMenuItem("Off (power button)", null, this.OnPowerModeClick);
            this.PowerMenu.Items.AddRange(new ToolStripItem[] { this.PowerOnMenuItem, this.PowerStandbyMenuItem, this.PowerSuspendMenuItem, this.PowerOffMenuItem, this.PowerOffButtonMenuItem });

            // input sources, filled from the monitor's list
            this.InputMenu = new ContextMenuStrip(this.components);
            this.InputMenu.Opening += new System.ComponentModel.CancelEventHandler(this.RefreshInputChecks);
            this.inputSubMenu = new ContextMenuStrip(this.components);
            this.inputSubMenu.Opening += new System.ComponentModel.CancelEventHandler(this.RefreshInputChecks);
            this.profileSubMenu = new ContextMenuStrip(this.components);

            // the window's own menu: power modes, inputs, profiles and the standby watch
            this.listMenu = new ContextMenuStrip(this.components);
            this.PowerOnRadioItem = new ToolStripMenuItem("On", null, this.OnPowerModeClick);
            this.PowerStandbyRadioItem = new ToolStripMenuItem("Standby", null, this.OnPowerModeClick);
            this.PowerSuspendRadioItem = new ToolStripMenuItem("Suspend", null, this.OnPowerModeClick);
            this.PowerOffRadioItem = new ToolStripMenuItem("Off", null, this.OnPowerModeClick);
            this.PowerOffButtonRadioItem = new ToolStripMenuItem("Off (power button)", null, this.OnPowerModeClick);
            this.listSeparator = new ToolStripSeparator();
            this.InputMenuItem = new ToolStripMenuItem("Input");
            this.InputMenuItem.DropDown = this.inputSubMenu;
            ToolStripMenuItem profilesMenuItem = new ToolStripMenuItem("Profiles");
            profilesMenuItem.DropDown = this.profileSubMenu;
            this.TimerEnabledMenuItem = new ToolStripMenuItem("Standby watch");
            this.TimerEnabledMenuItem.CheckOnClick = true;
            this.TimerEnabledMenuItem.CheckedChanged += (sender, e) => this.StandbyTimer.Enabled = this.TimerEnabledMenuItem.Checked;
            this.listMenu.Items.AddRange(new ToolStripItem[] { this.PowerOnRadioItem, this.PowerStandbyRadioItem, this.PowerSuspendRadioItem, this.PowerOffRadioItem,
                this.PowerOffButtonRadioItem, this.listSeparator, this.InputMenuItem, profilesMenuItem, this.TimerEnabledMenuItem });
            this.ContextMenuStrip = this.listMenu;

            // settings that the settings file keeps
            this.ShowLogMenuItem = new ToolStripMenuItem();
            this.StartupEnabledMenuItem = new ToolStripMenuItem();
            this.StartupDisabledMenuItem = new ToolStripMenuItem();
            this.AutoRefreshMenuItem = new ToolStripMenuItem();
            this.ClearHistoryMenuItem = new ToolStripMenuItem();

            this.StandbyTimer = new Timer(this.components);
            this.StandbyTimer.Interval = 2000;
            this.StandbyTimer.Tick += new System.EventHandler(this.WatchStandby);

            this.ProfileButton = AddDropDownButton(0, "Profiles", this.ProfileMenu);
            this.PowerButton = AddDropDownButton(1, "Power", this.PowerMenu);
            this.MainMenuButton = AddDropDownButton(2, "Resets and links", this.MainMenu);
            this.InputButton = AddDropDownButton(3, "Input", this.InputMenu);

            this.ClientSize = new Size(524, 40 + 9 * 34 + 50);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Text = Application.ProductName;
            this.ResumeLayout(false);
        }

        private Label AddLabel(int row, string text)
        {
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(12, 44 + row * 34);
            label.Size = new Size(135, 20);
            this.Controls.Add(label);
            return label;
        }

        private TrackBar AddTrackBar(int row)
        {
            TrackBar track = new TrackBar();
            track.AutoSize = false;
            track.TickStyle = TickStyle.None;
            track.Location = new Point(150, 40 + row * 34);
            track.Size = new Size(280, 28);
            track.ValueChanged += new System.EventHandler(this.TrackValueChanged);
            this.Controls.Add(track);
            return track;
        }

        private NumericUpDown AddNumeric(int row)
        {
            NumericUpDown numeric = new NumericUpDown();
            numeric.Location = new Point(440, 42 + row * 34);
            numeric.Size = new Size(72, 22);
            numeric.ValueChanged += new System.EventHandler(this.NumericValueChanged);
            this.Controls.Add(numeric);
            return numeric;
        }

        private DropDownButton AddDropDownButton(int column, string text, ContextMenuStrip menu)
        {
            DropDownButton button = new DropDownButton();
            button.Text = text;
            button.Location = new Point(12 + column * 127, 40 + 9 * 34 + 10);
            button.Size = new Size(120, 28);
            button.ContextMenuStrip = menu;
            button.Offset = new Point(0, button.Height);
            this.Controls.Add(button);
            return button;
        }
    }
}
