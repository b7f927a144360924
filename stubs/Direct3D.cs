// Stand-in for Direct3D 9 (Direct3DCreate9 and the IDirect3D9 calls that TryEnumerateDevices
// makes). There is no Direct3D here, so it reports that no device is available.
using System;

namespace App.Interop
{
    public static class NativeMethods2
    {
        public const int NotAvailable = unchecked((int)0x8876086A);

        public static int QueryIndexed(uint sdkVersion, out IntPtr direct3D)
        {
            direct3D = IntPtr.Zero;
            return NotAvailable;
        }
    }

    public class ComObjectWrapper
    {
        public ComObjectWrapper(IntPtr direct3D)
        {
        }

        /// <summary>
        /// The number of adapters: none.
        /// </summary>
        public uint GetCount()
        {
            return 0;
        }

        /// <summary>
        /// Creates a device on an adapter; there is none to create it on.
        /// </summary>
        public int InvokeComMethod(uint adapter, ComGuid type, IntPtr focusWindow, ComFlags flags, ref ComState parameters, IntPtr fullscreenMode, out IntPtr device)
        {
            device = IntPtr.Zero;
            return NativeMethods2.NotAvailable;
        }
    }

    public struct ComState
    {
        public EntryKind Kind;
        public AccessMode Mode;
        public IntPtr WindowHandle;
        public bool Windowed;
    }

    public enum EntryKind
    {
        None = 0
    }

    public enum AccessMode
    {
        Single = 1
    }

    public enum ComGuid
    {
        Hardware = 1
    }

    public enum ComFlags
    {
        SoftwareProcessing = 0x20
    }
}
