/*
 * Wraps Win32 console calls so the process can attach to its parent's console when it has none,
 * release that console again, and read the OEM code page, which on Windows CE comes from
 * coreloc.dll and elsewhere from kernel32.
 */
using System;
using System.Security;
using System.ComponentModel;
using System.Runtime.InteropServices;

/// <summary>
/// Provides helpers to attach to the console of the parent process, to release the
/// console again and to determine the console's code page.
/// </summary>
[SuppressUnmanagedCodeSecurity]
internal static class ConsoleHost
{
    public static void AttachConsoleIfNone()
    {
        if (HasNoConsole())
        {
            // -1 selects the console of the parent process.
            NativeMethods.AttachConsole(-1);
        }
    }

    public static Boolean HasNoConsole()
    {
        // GetConsoleWindow returns a null handle when the process has no console attached.
        return NativeMethods.GetConsoleWindow() == IntPtr.Zero;
    }

    public static void ReleaseConsole()
    {
        if (!NativeMethods.FreeConsole())
        {
            // SetLastError on the import keeps the Win32 error code readable here for the
            // exception.
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }

    public static CodePage GetConsoleCodePage()
    {
        if (Environment.OSVersion.Platform == PlatformID.WinCE)
        {
            // The unsigned code page number is reinterpreted as Int32 without overflow checking,
            // then converted to CodePage.
            return (CodePage)unchecked((Int32)NativeMethods.GetOEMCPCoreLoc());
        }

        return (CodePage)unchecked((Int32)NativeMethods.GetOEMCP());
    }

    /// <summary>
    /// Raw P/Invoke declarations; each sets SetLastError so Marshal.GetLastWin32Error can report
    /// its failures.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "AttachConsole", SetLastError = true)]
        public static extern Boolean AttachConsole(Int32 processId);

        [DllImport("kernel32.dll", EntryPoint = "FreeConsole", SetLastError = true)]
        public static extern Boolean FreeConsole();

        [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow", SetLastError = true)]
        public static extern IntPtr GetConsoleWindow();

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId", SetLastError = true)]
        public static extern UInt32 GetCurrentThreadId();

        [DllImport("kernel32.dll", EntryPoint = "GetOEMCP", SetLastError = true)]
        public static extern UInt32 GetOEMCP();

        [DllImport("coreloc.dll", EntryPoint = "GetOEMCP", SetLastError = true)]
        public static extern UInt32 GetOEMCPCoreLoc();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(String fileName);
    }
}
