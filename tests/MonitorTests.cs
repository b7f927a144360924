using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    /// <summary>
    /// Every test drives a MainForm against the static NativeMethods.Codes table. Changes to it
    /// carry over between tests, so a test that swaps a Values list restores it in finally.
    /// </summary>
    public class MonitorTests
    {
        [Fact]
        public void ValueIsWrittenAndMirroredIntoItsPair()
        {
            using (MainForm form = FormAccess.Start())
            {
                // Edits are mirrored both ways. A number box write reaches the code and moves its
                // TrackBar, and a TrackBar move does the same for its number box.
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
                // slider4 stays at 0 because code 24 pairs the number box slider4Value with the
                // TrackBar slider5.
                Assert.Equal(0, FormAccess.Get<TrackBar>(form, "slider4").Value);
            }
        }

        [Fact]
        public void ChosenPresetIsWritten()
        {
            // This is set before Start so the form reads it. Choosing index 2 must then write that
            // entry of Values.
            NativeMethods.Codes[0x14].Current = 5;
            using (MainForm form = FormAccess.Start())
            {
                FormAccess.Get<ComboBox>(form, "presetComboBox").SelectedIndex = 2;
                Assert.Equal(NativeMethods.Codes[0x14].Values[2], NativeMethods.Codes[0x14].Current);
            }
        }

        [Fact]
        public void FactoryResetIsWrittenAndReadBack()
        {
            // Starting at 0 shows that the reset itself wrote the 1.
            NativeMethods.Codes[0x04].Current = 0;
            using (MainForm form = FormAccess.Start())
            {
                // This change happens behind the form's back after start. Seeing 90 in both
                // controls proves the form reads values back after the reset.
                NativeMethods.Codes[0x10].Current = 90;

                FormAccess.Get<ToolStripMenuItem>(form, "RestoreDefaultsMenuItem").PerformClick();
                Assert.Equal(1, NativeMethods.Codes[0x04].Current);
                Assert.Equal(90, FormAccess.Get<NumericUpDown>(form, "slider1Value").Value);
                Assert.Equal(90, FormAccess.Get<TrackBar>(form, "slider1").Value);
            }
        }

        [Fact]
        public void ReportListsOnlyTheCodesTheMonitorDoesNotList()
        {
            using (MainForm form = FormAccess.Start())
            {
                // Only one code goes unlisted here, so the report has a single line. The report
                // ends in a fixed label plus code 0xE0's Maximum, and both arguments give the same
                // text.
                string report = (string)FormAccess.Call(form, "CollectRegionReport", true);
                string[] lines = report.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Single(lines);
                Assert.EndsWith(ByteText.Decode(new byte[] { 5, 28 }) + NativeMethods.Codes[0xE0].Maximum, lines[0]);
                Assert.Equal(report, (string)FormAccess.Call(form, "CollectRegionReport", false));
            }
        }

        [Fact]
        public void LimitDependsOnSelectionAndUpdating()
        {
            using (MainForm form = FormAccess.Start())
            {
                // The limit is 1000 normally, 3000 while isUpdating, and 10000 once selectedIndex
                // is 1. A value equal to the limit is not above it.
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
                // Code 0x99 is refused, so WaitForValue keeps trying for over a second before it
                // throws. Assert.Throws needs exactly Exception, not a subclass.
                object[] args = { (byte)0x99, 0, 0 };
                Stopwatch stopwatch = Stopwatch.StartNew();
                Assert.Throws<Exception>(() => FormAccess.Call(form, "WaitForValue", args));
                Assert.True(stopwatch.ElapsedMilliseconds > 1000);
            }
        }

        [Fact]
        public void ParseCapabilitiesReadsTheModelAndAOneValueListAndSkipsAnEmptyString()
        {
            int[] inputs = NativeMethods.Codes[0x60].Values;
            NativeMethods.Codes[0x60].Values = new[] { 17 };
            try
            {
                using (MainForm form = FormAccess.Start())
                {
                    CommandEntry entry = FormAccess.Get<List<CommandEntry>>(form, "commandEntries")[0];
                    Assert.Equal(NativeMethods.Model, entry.Model);
                    Assert.Equal(new List<int> { 17 }, entry.Commands.Find(c => c.Code == 0x60).Values);

                    int count = entry.Commands.Count;
                    // An empty Capabilities string is skipped, leaving Model and Commands as they
                    // were.
                    entry.Capabilities = "";
                    entry.Model = "kept";
                    FormAccess.Call(form, "ParseCapabilities", 0);
                    Assert.Equal("kept", entry.Model);
                    Assert.Equal(count, entry.Commands.Count);
                }
            }
            finally
            {
                NativeMethods.Codes[0x60].Values = inputs;
            }
        }
    }
}
