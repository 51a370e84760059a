using System;
using System.Runtime.InteropServices;

namespace Exo_ApiWrapper_NET
{
    /// <summary>
    /// Windows' kernel32.dll functions that load Exo_Api.dll and bind its exports.
    /// </summary>
    static class KernelMethods
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
