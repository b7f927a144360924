// Stand-in for the Windows monitor API (MonitorFromWindow in user32, the physical-monitor and
// VCP calls of dxva2) and for one monitor behind it. The monitor keeps a table of codes with
// current and maximum values, answers reads from it, stores writes, refuses codes it lacks and
// reports a capability string built from that table with the program's own hidden tokens.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace App.Interop
{
    public enum NativeStruct
    {
        DefaultToPrimary = 1
    }

    public static class NativeFunctions
    {
        /// <summary>
        /// Every window lies on the one display.
        /// </summary>
        public static IntPtr ConvertHandleStruct(IntPtr window, NativeStruct flags)
        {
            return NativeMethods.Display;
        }
    }

    /// <summary>
    /// One code of the monitor: its current value, its maximum and the values it lists in its
    /// capability string (null for a plain range).
    /// </summary>
    public class MonitorCode
    {
        public int Current;
        public int Maximum;
        public int[] Values;

        public MonitorCode(int current, int maximum, params int[] values)
        {
            Current = current;
            Maximum = maximum;
            Values = values.Length == 0 ? null : values;
        }
    }

    public static class NativeMethods
    {
        public static readonly IntPtr Display = new IntPtr(0x10001);
        public static string Description = "Stand-in monitor";
        public static string Model = "STANDIN";
        public static readonly SortedDictionary<byte, MonitorCode> Codes = new SortedDictionary<byte, MonitorCode>
        {
            { 0x04, new MonitorCode(0, 1) },
            { 0x05, new MonitorCode(0, 1) },
            { 0x08, new MonitorCode(0, 1) },
            { 0x10, new MonitorCode(75, 100) },
            { 0x12, new MonitorCode(60, 100) },
            { 0x14, new MonitorCode(0x05, 0x0D, 0x01, 0x05, 0x08, 0x0B) },
            { 0x16, new MonitorCode(50, 100) },
            { 0x18, new MonitorCode(50, 100) },
            { 0x1A, new MonitorCode(50, 100) },
            { 0x60, new MonitorCode(0x0F, 0x12, 0x01, 0x03, 0x0F, 0x11) },
            { 0x6C, new MonitorCode(50, 100) },
            { 0x6E, new MonitorCode(50, 100) },
            { 0x70, new MonitorCode(50, 100) },
            { 0xD6, new MonitorCode(0x01, 0x05, 0x01, 0x04, 0x05) },
            { 0xE0, new MonitorCode(3, 10) }
        };
        private static readonly List<IntPtr> openHandles = new List<IntPtr>();
        private static int lastHandle = 0x20000;

        /// <summary>
        /// The number of monitors on a display: one on the display that ConvertHandleStruct gives.
        /// </summary>
        public static bool TryQueryHandle(IntPtr display, out uint count)
        {
            count = display == Display ? 1u : 0u;
            return display == Display;
        }

        /// <summary>
        /// Opens the monitors of a display into slots, each with a new handle.
        /// </summary>
        public static bool ReadBuffers(IntPtr display, uint count, Channel[] slots)
        {
            if (display != Display || count != 1)
            {
                return false;
            }
            slots[0].Handle = new IntPtr(++lastHandle);
            slots[0].Description = Description;
            openHandles.Add(slots[0].Handle);
            return true;
        }

        /// <summary>
        /// Closes the handles of the slots.
        /// </summary>
        public static bool WriteBuffers(uint count, Channel[] slots)
        {
            for (int i = 0; i < count; i++)
            {
                openHandles.Remove(slots[i].Handle);
            }
            return true;
        }

        /// <summary>
        /// The number of monitors of a Direct3D device: there is no Direct3D device here.
        /// </summary>
        public static int QueryCount(IntPtr device, out uint count)
        {
            count = 0;
            return NativeMethods2.NotAvailable;
        }

        public static int ReadBuffersCount(IntPtr device, uint count, Channel[] slots)
        {
            return NativeMethods2.NotAvailable;
        }

        /// <summary>
        /// Reads a code's current and maximum value; false for a closed handle or a code the
        /// monitor lacks.
        /// </summary>
        public static bool OpenItem(IntPtr monitor, byte code, out global::ItemInfo type, IntPtr current, IntPtr maximum)
        {
            MonitorCode entry;
            type = global::ItemInfo.SetParameter;
            if (!openHandles.Contains(monitor) || !Codes.TryGetValue(code, out entry))
            {
                return false;
            }
            Marshal.WriteInt32(current, entry.Current);
            Marshal.WriteInt32(maximum, entry.Maximum);
            return true;
        }

        /// <summary>
        /// Writes a code's value; false for a closed handle or a code the monitor lacks.
        /// </summary>
        public static bool SetFlag(IntPtr monitor, byte code, int value)
        {
            MonitorCode entry;
            if (!openHandles.Contains(monitor) || !Codes.TryGetValue(code, out entry))
            {
                return false;
            }
            entry.Current = value;
            return true;
        }

        /// <summary>
        /// The monitor's capability string, written with the program's own hidden tokens: the
        /// model marker, the open token, the model and the close token, then the command-list
        /// marker and the open token, the codes joined by the separator, each with its values
        /// between open and close, and a final close. Maker-range codes (0xE0 and up) are
        /// answered but not listed.
        /// </summary>
        public static bool ReadCapabilities(IntPtr monitor, out string capabilities)
        {
            string open = ByteText.Decode(new byte[]{5, 0});
            string close = ByteText.Decode(new byte[]{5, 4});
            string separator = ByteText.Decode(new byte[]{4, 0});
            List<string> codes = new List<string>();
            capabilities = "";
            if (!openHandles.Contains(monitor))
            {
                return false;
            }
            foreach (KeyValuePair<byte, MonitorCode> code in Codes)
            {
                if (code.Key >= 0xE0)
                {
                    continue;
                }
                string text = code.Key.ToString("X2");
                if (code.Value.Values != null)
                {
                    text += open + string.Join(separator, Array.ConvertAll(code.Value.Values, v => v.ToString("X2"))) + close;
                }
                codes.Add(text);
            }
            capabilities = ByteText.Decode(new byte[]{13, 21, 23, 22, 8, 25, 11, 12, 5, 0}) + open + Model + close
                + ByteText.Decode(new byte[]{14, 25, 17, 23, 0, 10, 0}) + open + string.Join(separator, codes) + close;
            return true;
        }
    }
}
