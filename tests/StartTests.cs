using System.Windows.Forms;
using Xunit;

namespace App.Interop.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartFindsTheMonitor()
        {
            using (MainForm form = FormAccess.Start())
            {
                Assert.Equal(NativeMethods.Description, FormAccess.Get<Label>(form, "HeaderLabel").Text);
            }
        }
    }
}
