using System;
using System.Runtime.InteropServices;

/// <summary>
/// The POSIX dynamic loader functions that <see cref="NativeLibraryLoader"/> calls off Windows:
/// dlopen (file name and flags) and dlerror (no arguments).
/// </summary>
internal static class LibraryErrorFunction
{
    [DllImport("libdl.so.2", EntryPoint = "dlerror")]
    public static extern IntPtr GetLastSystemError();

    [DllImport("libdl.so.2", EntryPoint = "dlopen")]
    public static extern IntPtr GetLastSystemError(string fileName, int flags);
}
