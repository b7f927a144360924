// Stand-in for kernel32's GetCurrentThreadId: the calling thread's id.
using System.Threading;

namespace App.Interop
{
    public static class KernelInterop
    {
        public static uint GetCurrentThreadId()
        {
            return (uint)Thread.CurrentThread.ManagedThreadId;
        }
    }
}
