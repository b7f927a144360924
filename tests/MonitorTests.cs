using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    public class MonitorTests
    {
        [Fact]
        public void ValueIsWrittenAndMirroredIntoItsPair()
        {
            using (MainForm form = FormAccess.Start())
            {
                NativeMethods.Codes[0x10].Current = 75;
                FormAccess.Apply(form, FormAccess.Command(0x10), FormAccess.Command(0x12));
                Assert.Equal(75, FormAccess.Get<TrackBar>(form, "slider1").Value);

                FormAccess.Get<NumericUpDown>(form, "slider1Value").Value = 40;
                Assert.Equal(40, NativeMethods.Codes[0x10].Current);
                Assert.Equal(40, FormAccess.Get<TrackBar>(form, "slider1").Value);

                FormAccess.Get<TrackBar>(form, "slider2").Value = 30;
                Assert.Equal(30, NativeMethods.Codes[0x12].Current);
                Assert.Equal(30, FormAccess.Get<NumericUpDown>(form, "slider2Value").Value);

                // code 24 is the number box slider4Value with the TrackBar slider5
                FormAccess.Get<TrackBar>(form, "slider5").Maximum = 100;
                FormAccess.Get<NumericUpDown>(form, "slider4Value").Value = 20;
                Assert.Equal(20, NativeMethods.Codes[0x18].Current);
                Assert.Equal(20, FormAccess.Get<TrackBar>(form, "slider5").Value);
                Assert.Equal(0, FormAccess.Get<TrackBar>(form, "slider4").Value);
            }
        }

        [Fact]
        public void ChosenPresetIsWritten()
        {
            using (MainForm form = FormAccess.Start())
            {
                NativeMethods.Codes[0x14].Current = 5;
                FormAccess.Apply(form, FormAccess.Command(0x14, 1, 5, 8, 11));
                ComboBox presets = FormAccess.Get<ComboBox>(form, "presetComboBox");
                Assert.True(presets.Enabled);
                Assert.Equal(4, presets.Items.Count);
                Assert.Equal(1, presets.SelectedIndex);

                presets.SelectedIndex = 2;
                Assert.Equal(8, NativeMethods.Codes[0x14].Current);
            }
        }

        [Fact]
        public void FactoryResetIsWrittenAndReadBack()
        {
            using (MainForm form = FormAccess.Start())
            {
                NativeMethods.Codes[0x04].Current = 0;
                FormAccess.Apply(form, FormAccess.Command(0x04), FormAccess.Command(0x10));
                NativeMethods.Codes[0x10].Current = 90;

                FormAccess.Get<ToolStripMenuItem>(form, "HelpMenuItem").PerformClick();
                Assert.Equal(1, NativeMethods.Codes[0x04].Current);
                Assert.Equal(90, FormAccess.Get<NumericUpDown>(form, "slider1Value").Value);
                Assert.Equal(90, FormAccess.Get<TrackBar>(form, "slider1").Value);
            }
        }

        [Fact]
        public void ReportListsTheCodesTheEntryDoesNotHold()
        {
            using (MainForm form = FormAccess.Start())
            {
                FormAccess.Apply(form, FormAccess.Command(0x10));
                string report = (string)FormAccess.Call(form, "CollectRegionReport", true);
                string[] lines = report.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(NativeMethods.Codes.Count - 1, lines.Length);
                Assert.Equal("", (string)FormAccess.Call(form, "CollectRegionReport", false));
            }
        }

        [Fact]
        public void LimitDependsOnSelectionAndUpdating()
        {
            using (MainForm form = FormAccess.Start())
            {
                Assert.False((bool)FormAccess.Call(form, "IsAboveLimit", 1000L));
                Assert.True((bool)FormAccess.Call(form, "IsAboveLimit", 1001L));
                FormAccess.Set(form, "isUpdating", true);
                Assert.False((bool)FormAccess.Call(form, "IsAboveLimit", 3000L));
                Assert.True((bool)FormAccess.Call(form, "IsAboveLimit", 3001L));
                FormAccess.Set(form, "selectedIndex", 1);
                Assert.False((bool)FormAccess.Call(form, "IsAboveLimit", 10000L));
                Assert.True((bool)FormAccess.Call(form, "IsAboveLimit", 10001L));
            }
        }

        [Fact]
        public void RefusedCodeEndsInTheTimeoutError()
        {
            using (MainForm form = FormAccess.Start())
            {
                object[] args = { (byte)0x99, 0, 0 };
                Stopwatch stopwatch = Stopwatch.StartNew();
                Assert.Throws<Exception>(() => FormAccess.Call(form, "WaitForValue", args));
                Assert.True(stopwatch.ElapsedMilliseconds > 1000);
            }
        }

        [Fact]
        public void ParseSlotCutsTheModelAndSkipsAnEmptyString()
        {
            using (MainForm form = FormAccess.Start())
            {
                CommandEntry entry = FormAccess.Get<List<CommandEntry>>(form, "commandEntries")[0];
                string marker = ByteText.Decode(new byte[] { 13, 21, 23, 22, 8, 25, 11, 12, 5, 0 });
                entry.Capabilities = marker + "LCD24" + ByteText.Decode(new byte[] { 5, 4 }) + "rest";
                FormAccess.Call(form, "ParseSlot", 0);
                Assert.Equal(marker.Substring(6) + "LCD24", entry.Model);

                entry.Capabilities = "";
                entry.Model = "kept";
                FormAccess.Call(form, "ParseSlot", 0);
                Assert.Equal("kept", entry.Model);
                Assert.Empty(entry.Commands);
            }
        }
    }
}
