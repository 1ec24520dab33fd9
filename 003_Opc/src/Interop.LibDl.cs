using System;
using System.Runtime.InteropServices;
using System.Security;

[SuppressUnmanagedCodeSecurity]
internal static class UnixInterop
{
    /// <summary>
    /// dlerror returns a pointer to a message, or zero when no error has occurred since the last
    /// call. dlopen returns zero when it fails.
    /// </summary>
    internal static class LibDlInterop
    {
        /// <summary>
        /// Returns the current error code.
        /// </summary>
        [DllImport("libdl", EntryPoint = "dlerror", CallingConvention = CallingConvention.Cdecl)]
        public static extern System.IntPtr GetLastError();

        /// <summary>
        /// Opens a dynamic library file for use by the current process.
        /// </summary>
        [DllImport("libdl", EntryPoint = "dlopen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern System.IntPtr OpenLibrary(string filename, int flags);
    }
}
