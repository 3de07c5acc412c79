using System;
using System.Runtime.InteropServices;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// This class is for kernel functions used by ShdlcConnection
    /// </summary>
    public class KernelHelper
    {
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string path);

        public static uint GetLastError()
        {
            return (uint)Marshal.GetLastWin32Error();
        }
    }
}
