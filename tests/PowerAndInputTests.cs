using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    public class PowerAndInputTests
    {
        [Fact]
        public void PowerModeIsWritten()
        {
            using (MainForm form = FormAccess.Start())
            {
                FormAccess.Apply(form, FormAccess.Command(0xD6, 1, 2, 3, 4, 5));
                Assert.True(FormAccess.Get<DropDownButton>(form, "CenterSlide").Enabled);

                FormAccess.Get<ToolStripMenuItem>(form, "GermanMenuItem").PerformClick();
                Assert.Equal(3, NativeMethods.Codes[0xD6].Current);
                FormAccess.Get<ToolStripMenuItem>(form, "LanguageRootMenuItem").PerformClick();
                Assert.Equal(5, NativeMethods.Codes[0xD6].Current);
            }
        }

        [Fact]
        public void TimerSyncWritesModeFiveBackUnlessTheProgramChoseStandby()
        {
            using (MainForm form = FormAccess.Start())
            {
                FormAccess.Apply(form, FormAccess.Command(0xD6, 1, 2, 5));
                NativeMethods.Codes[0xD6].Current = 2;
                FormAccess.Call(form, "SyncToggleState", null, null);
                Assert.Equal(5, NativeMethods.Codes[0xD6].Current);

                FormAccess.Get<ToolStripMenuItem>(form, "TimerEnabledMenuItem").Checked = true;
                Assert.True(FormAccess.Get<Timer>(form, "RefreshTimer").Enabled);
                FormAccess.Get<ToolStripMenuItem>(form, "FrenchRadioItem").PerformClick();
                FormAccess.Call(form, "SyncToggleState", null, null);
                Assert.Equal(2, NativeMethods.Codes[0xD6].Current);
                FormAccess.Get<ToolStripMenuItem>(form, "TimerEnabledMenuItem").Checked = false;

                FormAccess.Get<ToolStripMenuItem>(form, "LanguageRootMenuItem").Enabled = false;
                FormAccess.Set(form, "autoRefreshPending", false);
                FormAccess.Call(form, "SyncToggleState", null, null);
                Assert.Equal(2, NativeMethods.Codes[0xD6].Current);
            }
        }

        [Fact]
        public void InputIsWrittenByAClickOnItsItem()
        {
            using (MainForm form = FormAccess.Start())
            {
                FormAccess.Apply(form, FormAccess.Command(0x60, 1, 3, 15, 17, 99));
                Assert.Equal(4, FormAccess.Get<ContextMenuStrip>(form, "HistoryMenu").Items.Count);
                Assert.Equal(4, FormAccess.Get<ContextMenuStrip>(form, "extraMenu2").Items.Count);
                Assert.True(FormAccess.Get<DropDownButton>(form, "RightSlide").Enabled);

                FormAccess.Get<ContextMenuStrip>(form, "extraMenu2").Items[3].PerformClick();
                Assert.Equal(17, NativeMethods.Codes[0x60].Current);
            }
        }

        [Fact]
        public void OpeningChecksTheCurrentInput()
        {
            using (MainForm form = FormAccess.Start())
            {
                FormAccess.Apply(form, FormAccess.Command(0x60, 1, 3, 15));
                List<ToolStripMenuItem> menuItems = FormAccess.Get<List<ToolStripMenuItem>>(form, "menuItems");
                List<ToolStripMenuItem> subMenuItems = FormAccess.Get<List<ToolStripMenuItem>>(form, "subMenuItems");
                menuItems[1].Checked = true;
                NativeMethods.Codes[0x60].Current = 3;

                FormAccess.Call(form, "RefreshOptionChecks", null, new CancelEventArgs());
                Assert.True(menuItems[3].Checked);
                Assert.True(subMenuItems[3].Checked);
                Assert.False(menuItems[1].Checked);
            }
        }
    }
}
