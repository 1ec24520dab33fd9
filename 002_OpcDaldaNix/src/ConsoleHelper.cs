/*
 * Wraps a few kernel32 console calls. They attach to the parent process's console when this
 * process has none, release the console with a Win32 error on failure, and read the OEM code page,
 * which on Windows CE comes from coreloc.dll instead.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

[SuppressUnmanagedCodeSecurity]
internal static class ConsoleHelper
{
    public static void AttachToParentConsole()
    {
        if (HasNoConsoleWindow())
        {
            // Process id -1 asks Windows for the parent process's console. The result is ignored,
            // so a parent without a console leaves this process without one.
            NativeConsoleMethods.AttachConsole(-1);
        }
    }

    public static bool HasNoConsoleWindow()
    {
        return NativeConsoleMethods.GetConsoleWindow() == IntPtr.Zero;
    }

    public static void FreeConsoleOrThrow()
    {
        if (!NativeConsoleMethods.FreeConsole())
        {
            // GetLastWin32Error returns FreeConsole's error code because the import declares
            // SetLastError = true.
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }

    public static ConsoleCodePage GetConsoleCodePage()
    {
        if (Environment.OSVersion.Platform == PlatformID.WinCE)
        {
            return (ConsoleCodePage)NativeConsoleMethods.GetOEMCPFromCoreloc();
        }

        return (ConsoleCodePage)NativeConsoleMethods.GetOEMCP();
    }

    internal static class NativeConsoleMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "AttachConsole", SetLastError = true)]
        public static extern bool AttachConsole(int processId);

        [DllImport("kernel32.dll", EntryPoint = "FreeConsole", SetLastError = true)]
        public static extern bool FreeConsole();

        [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow", SetLastError = true)]
        public static extern IntPtr GetConsoleWindow();

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId", SetLastError = true)]
        public static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll", EntryPoint = "GetOEMCP", SetLastError = true)]
        public static extern uint GetOEMCP();

        [DllImport("coreloc.dll", EntryPoint = "GetOEMCP", SetLastError = true)]
        public static extern uint GetOEMCPFromCoreloc();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibraryW(string fileName);
    }
}
