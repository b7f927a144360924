using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    public class PowerAndInputTests
    {
        [Fact]
        public void PowerModeIsWrittenForTheModesTheMonitorLists()
        {
            // The power mode starts at 1, On.
            NativeMethods.Codes[0xD6].Current = 1;
            using (MainForm form = FormAccess.Start())
            {
                Assert.True(FormAccess.Get<DropDownButton>(form, "PowerButton").Enabled);
                // The button stays enabled, but items for modes the monitor does not list are
                // disabled, and Suspend is one of them.
                Assert.False(FormAccess.Get<ToolStripMenuItem>(form, "PowerSuspendMenuItem").Enabled);

                // The button menu and the window menu write the same codes: Off is 4 and Off
                // (power button) is 5.
                FormAccess.Get<ToolStripMenuItem>(form, "PowerOffMenuItem").PerformClick();
                Assert.Equal(4, NativeMethods.Codes[0xD6].Current);
                FormAccess.Get<ToolStripMenuItem>(form, "PowerOffButtonRadioItem").PerformClick();
                Assert.Equal(5, NativeMethods.Codes[0xD6].Current);
            }
        }

        [Fact]
        public void TimerSyncWritesModeFiveBackUnlessTheProgramChoseStandby()
        {
            int[] modes = NativeMethods.Codes[0xD6].Values;
            // Only modes 1, 2 and 5 are listed for this test.
            NativeMethods.Codes[0xD6].Values = new[] { 1, 2, 5 };
            try
            {
                using (MainForm form = FormAccess.Start())
                {
                    // The monitor enters standby without the program asking, so WatchStandby
                    // writes mode 5 back.
                    NativeMethods.Codes[0xD6].Current = 2;
                    FormAccess.Call(form, "WatchStandby", null, null);
                    Assert.Equal(5, NativeMethods.Codes[0xD6].Current);

                    FormAccess.Get<ToolStripMenuItem>(form, "TimerEnabledMenuItem").Checked = true;
                    Assert.True(FormAccess.Get<Timer>(form, "StandbyTimer").Enabled);
                    // Standby chosen from the program's own menu is left at 2.
                    FormAccess.Get<ToolStripMenuItem>(form, "PowerStandbyRadioItem").PerformClick();
                    FormAccess.Call(form, "WatchStandby", null, null);
                    Assert.Equal(2, NativeMethods.Codes[0xD6].Current);
                    FormAccess.Get<ToolStripMenuItem>(form, "TimerEnabledMenuItem").Checked = false;

                    // With the power-button item disabled, no mode 5 is written back even though
                    // standby was not requested.
                    FormAccess.Get<ToolStripMenuItem>(form, "PowerOffButtonRadioItem").Enabled = false;
                    FormAccess.Set(form, "standbyRequested", false);
                    FormAccess.Call(form, "WatchStandby", null, null);
                    Assert.Equal(2, NativeMethods.Codes[0xD6].Current);
                }
            }
            finally
            {
                NativeMethods.Codes[0xD6].Values = modes;
            }
        }

        [Fact]
        public void InputIsWrittenByAClickOnItsItemAndAnUnknownInputGetsNone()
        {
            int[] inputs = NativeMethods.Codes[0x60].Values;
            // Input 99 is unknown and gets no item, so five values give four items in each menu.
            NativeMethods.Codes[0x60].Values = new[] { 1, 3, 15, 17, 99 };
            NativeMethods.Codes[0x60].Current = 1;
            try
            {
                using (MainForm form = FormAccess.Start())
                {
                    Assert.Equal(4, FormAccess.Get<ContextMenuStrip>(form, "InputMenu").Items.Count);
                    Assert.Equal(4, FormAccess.Get<ContextMenuStrip>(form, "inputSubMenu").Items.Count);

                    // The fourth item is input 17.
                    FormAccess.Get<ContextMenuStrip>(form, "inputSubMenu").Items[3].PerformClick();
                    Assert.Equal(17, NativeMethods.Codes[0x60].Current);
                }
            }
            finally
            {
                NativeMethods.Codes[0x60].Values = inputs;
            }
        }

        [Fact]
        public void OpeningChecksTheCurrentInput()
        {
            using (MainForm form = FormAccess.Start())
            {
                List<ToolStripMenuItem> inputMenuItems = FormAccess.Get<List<ToolStripMenuItem>>(form, "inputMenuItems");
                List<ToolStripMenuItem> inputSubMenuItems = FormAccess.Get<List<ToolStripMenuItem>>(form, "inputSubMenuItems");
                // Opening clears the stale check on item 1 and checks the current input's item in
                // both lists.
                inputMenuItems[1].Checked = true;
                NativeMethods.Codes[0x60].Current = 3;

                FormAccess.Call(form, "RefreshInputChecks", null, new CancelEventArgs());
                Assert.True(inputMenuItems[3].Checked);
                Assert.True(inputSubMenuItems[3].Checked);
                Assert.False(inputMenuItems[1].Checked);
            }
        }
    }
}
