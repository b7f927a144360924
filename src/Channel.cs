using System;
using System.Runtime.InteropServices;

namespace App.Interop
{
    /// <summary>
    /// One monitor slot as the monitor API fills it: the monitor's handle and its description.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct Channel
    {
        public IntPtr Handle;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Description;
    }
}
