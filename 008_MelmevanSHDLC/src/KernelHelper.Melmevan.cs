using System;
using System.Runtime.InteropServices;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// This class is for kernel functions used by ShdlcConnection
    /// </summary>
    public class KernelHelper
    {
        [DllImport("Kernel32.dll")]
        public static extern IntPtr LoadLibrary(string path);

        [DllImport("Kernel32.dll")]
        public static extern uint GetLastError();
    }
}
