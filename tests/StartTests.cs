using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartFillsTheWindowFromTheMonitor()
        {
            // These are set before Start because the form reads the monitor only while starting.
            NativeMethods.Codes[0x10].Current = 75;
            NativeMethods.Codes[0x14].Current = 5;
            using (MainForm form = FormAccess.Start())
            {
                Assert.Equal(NativeMethods.Description, FormAccess.Get<Label>(form, "HeaderLabel").Text);
                Assert.True(FormAccess.Get<TrackBar>(form, "slider1").Enabled);
                Assert.Equal(75, FormAccess.Get<TrackBar>(form, "slider1").Value);
                Assert.Equal(75, FormAccess.Get<NumericUpDown>(form, "slider1Value").Value);
                ComboBox presets = FormAccess.Get<ComboBox>(form, "presetComboBox");
                Assert.Equal(NativeMethods.Codes[0x14].Values.Length, presets.Items.Count);
                // Current 5 selects index 1 of the preset list.
                Assert.Equal(1, presets.SelectedIndex);
                // There is one input item per listed value, and the Input button is enabled.
                Assert.Equal(NativeMethods.Codes[0x60].Values.Length, FormAccess.Get<ContextMenuStrip>(form, "InputMenu").Items.Count);
                Assert.True(FormAccess.Get<DropDownButton>(form, "InputButton").Enabled);
            }
        }
    }
}
