// Windows memory status call used by the diagnostics report (not called under Mono).
using System.Runtime.InteropServices;

namespace Maperitive.Services
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Fills the passed MEMORYSTATUSEX in place, since it is marked In and Out, and returns
        /// false on failure; SetLastError lets the caller then read the error code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;

            /// <summary>
            /// Windows requires dwLength to hold the structure's size before the call. Setting it
            /// here means every new instance can be passed as it is, and the fields must keep the
            /// native order and types because the layout is sequential.
            /// </summary>
            public MEMORYSTATUSEX()
            {
                this.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            }
        }
    }
}
