using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void FirstRunWritesTheFileAndASecondStartFindsIt()
        {
            // Deleting the file makes this start count as a first run.
            File.Delete(SettingsFile.FilePath);
            AutoStart.InstallDate = 0;
            using (FormAccess.Start())
            {
                Assert.True(File.Exists(SettingsFile.FilePath));
                // InstallDate is a sum of year, month and day, not a date.
                Assert.Equal(DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day, AutoStart.InstallDate);
            }
            AutoStart.InstallDate = 0;
            // The second start finds the file and leaves InstallDate at 0.
            using (FormAccess.Start())
            {
                Assert.Equal(0, AutoStart.InstallDate);
            }
        }

        [Fact]
        public void NothingIsSavedOnceDataIsRemoved()
        {
            using (MainForm form = FormAccess.Start())
            {
                File.Delete(SettingsFile.FilePath);
                // Once dataRemoved is set, SaveSettings writes nothing, even with the file gone.
                FormAccess.Set(form, "dataRemoved", true);
                FormAccess.Call(form, "SaveSettings");
                Assert.False(File.Exists(SettingsFile.FilePath));
            }
        }

        [Fact]
        public void RefusedWriteIsLogged()
        {
            using (MainForm form = FormAccess.Start())
            {
                string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FormAccess.ProductName + ".log");
                int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
                // A refused write both throws and appends to the log file.
                Assert.Throws<Exception>(() => FormAccess.Call(form, "WaitForWrite", (byte)0x99, 1));
                Assert.True(File.ReadAllLines(log).Length > before);
            }
        }
    }
}
