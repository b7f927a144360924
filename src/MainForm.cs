/*
 * Holds the state of a Windows Forms window: eight TrackBar sliders with eight NumericUpDown
 * fields named after them, labels, several context menus with their drop-down buttons, a tray
 * icon, a timer, a save dialog, an array of Channel slots and a few flag and index fields. The
 * class is declared partial. Here it adds only the disposal override, which releases the
 * components container before the base Form cleanup runs.
 */
using System.Windows.Forms;

namespace App.Interop
{
	public partial class MainForm : Form
	{
		private const int defaultValue = 736;
		
        private const int hotkeyMessage = 32768;
		
        private const int displayChangeMessage = 126;
		/// <summary>
		/// Container released by Dispose. It may be null, since nothing here assigns it, so Dispose
		/// tests it before use.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label HeaderLabel;
		private Label BrightnessLabel;
		private TrackBar slider1;
		private Label ContrastLabel;
		private TrackBar slider2;
		private Label RedGainLabel;
		private TrackBar slider3;
		private Label GreenGainLabel;
		private TrackBar slider4;
		private Label BlueGainLabel;
		private TrackBar slider5;
		private Label RedBlackLevelLabel;
		private TrackBar slider6;
		private Label GreenBlackLevelLabel;
		private TrackBar slider7;
		private Label BlueBlackLevelLabel;
		private TrackBar slider8;
		private ContextMenuStrip ProfileMenu;
		private ToolStripMenuItem SaveProfileMenuItem;
		private ToolStripSeparator profileSeparator;
		private ContextMenuStrip MainMenu;
		private ToolStripMenuItem ChangeFolderMenuItem;
		private ToolStripMenuItem ShowLogMenuItem;
		private ToolStripMenuItem AboutMenuItem;
		private ContextMenuStrip LanguageMenu;
		private ToolStripMenuItem forumMenuItem;
		private ToolStripMenuItem feedbackMenuItem;
		private ToolStripMenuItem homeMenuItem;
		private SaveFileDialog saveDialog;
		private Button OkButton;
		private NotifyIcon trayIcon;
		private ContextMenuStrip recentMenu;
		private ToolStripMenuItem OpenLogMenuItem;
		private ToolStripMenuItem CloseMenuItem;
		private ToolStripSeparator traySeparator1;
		private ToolStripMenuItem StartWithWindowsMenuItem;
		private ToolStripSeparator traySeparator2;
		private Label FooterLabel;
		private ComboBox presetComboBox;
		private NumericUpDown slider1Value;
		private NumericUpDown slider2Value;
		private NumericUpDown slider3Value;
		private NumericUpDown slider4Value;
		private NumericUpDown slider5Value;
		private NumericUpDown slider6Value;
		private NumericUpDown slider7Value;
		private NumericUpDown slider8Value;
		private Label dividerLabel;
		private ContextMenuStrip PowerMenu;
		private ToolStripMenuItem PowerOffButtonMenuItem;
		private ToolStripMenuItem PowerOnMenuItem;
		private ToolStripMenuItem PowerStandbyMenuItem;
		private ToolStripMenuItem PowerSuspendMenuItem;
		private ToolStripMenuItem PowerOffMenuItem;
		private ToolStripMenuItem ExitMenuItem;
		private ContextMenuStrip profileSubMenu;
		private ToolStripMenuItem SettingsMenuItem;
		private ToolStripSeparator extraSeparator;
		private ContextMenuStrip listMenu;
		private ToolStripMenuItem PowerOnRadioItem;
		private ToolStripMenuItem PowerStandbyRadioItem;
		private ToolStripMenuItem PowerSuspendRadioItem;
		private ToolStripMenuItem PowerOffRadioItem;
		private ToolStripMenuItem PowerOffButtonRadioItem;
		private ToolStripMenuItem AutoRefreshMenuItem;
		private ToolStripSeparator listSeparator;
		private ContextMenuStrip ToolsMenu;
		private ToolStripMenuItem RestoreBrightnessMenuItem;
		private ToolStripMenuItem RestoreColourMenuItem;
		private ToolStripMenuItem RestoreDefaultsMenuItem;
		private ToolStripMenuItem ClearHistoryMenuItem;
		private Button DetailsButton;
		private ToolStripMenuItem StartupEnabledMenuItem;
		private ToolStripMenuItem StartupDisabledMenuItem;
		private ToolStripSeparator optionsSeparator;
		private Timer StandbyTimer;
		private ToolStripMenuItem TimerEnabledMenuItem;
		private ToolStripMenuItem OpenFolderMenuItem;
		private DropDownButton ProfileButton;
		private DropDownButton PowerButton;
		private DropDownButton MainMenuButton;
		private ToolStripMenuItem ViewHistoryMenuItem;
		private ToolStripSeparator helpSeparator;
		private ToolStripMenuItem ResetMenuItem;
		private ToolStripSeparator aboutSeparator;
		private DropDownButton InputButton;
		private ContextMenuStrip InputMenu;
		private ToolStripMenuItem InputMenuItem;
		private ToolStripSeparator resetSeparator;
		private ContextMenuStrip inputSubMenu;
		private ToolStripMenuItem UninstallMenuItem;
		private Channel[] DeviceSlots;
		private bool isUpdating;
		private int selectedIndex;
		private bool standbyRequested;
		private bool dataRemoved;
		
        /// <summary>
        /// Standard Windows Forms disposal pattern. The disposing argument is true for an explicit
        /// Dispose call and false for finalization. Only the explicit path touches the managed
        /// components container, and the base Form cleanup always follows.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// During finalization other managed objects may already have been finalized, so they
			// are not touched then. The null check covers a form whose container was never
			// created.
			if (disposing && components != null)
			{
				// Disposing the container disposes each component added to it, so those components
				// need no separate cleanup here.
				components.Dispose();
			}
			
            // Runs on both paths, so the Form base class still releases its own resources,
            // including its window handle, even when the container is null or the call comes from
            // finalization.
            base.Dispose(disposing);
		}
	}
}
