using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Interop
{
    /// <summary>
    /// A button that shows its ContextMenuStrip at Offset from its own top left corner when it is
    /// clicked.
    /// </summary>
    public class DropDownButton : Button
    {
        public Point Offset { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (ContextMenuStrip != null)
            {
                ContextMenuStrip.Show(this, Offset);
            }
        }
    }
}
