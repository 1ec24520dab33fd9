/*
 * Loads a native library by file name, using LoadLibraryW when MachineIdProvider reports Windows
 * and LibraryErrorFunction otherwise, and turns a zero handle into an exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

internal static class NativeLibraryLoader
{

    static NativeLibraryLoader()
    {
        if (!MachineIdProvider.IsWindows())
        {
            try
            {
                // Any exception from this one call is swallowed, so the type initializer still
                // completes.
                LibraryErrorFunction.GetLastSystemError();
            }
            catch
            {
            }
        }
    }

    public static void LoadNativeLibrary(string fileName)
    {
        if (MachineIdProvider.IsWindows())
        {
            if (ConsoleHelper.NativeConsoleMethods.LoadLibraryW(fileName) == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
        }
        else if (LibraryErrorFunction.GetLastSystemError(fileName, 258) == IntPtr.Zero)
        {
            nint errorPointer = LibraryErrorFunction.GetLastSystemError();
            // The parameterless call yields a pointer to an ANSI message; if that pointer is zero
            // or the string is null, the fixed text is used instead.
            string text = ((errorPointer != IntPtr.Zero) ? Marshal.PtrToStringAnsi(errorPointer) : null) ?? "File permission could not be set.";
            throw new ArgumentException(text);
        }
    }
}
