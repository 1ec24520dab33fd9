/*
 * Declares two COM interfaces bound by slot order. The second repeats the first's four
 * GetServerInfo signatures in the same order before adding two GetStatus slots, so both share the
 * same leading layout. Editing one list without the other would shift the later slots.
 */
using System;
using System.Runtime.InteropServices;

[ComImport]
[Guid("39c13a50-011e-11d0-9675-0020afd8adb3")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IHdaBrowser {
    /// <summary>
    /// Eight out values come back in one call; the marshaler copies the vendor string and frees its
    /// native memory.
    /// </summary>
    void GetServerInfo([MarshalAs(UnmanagedType.I4)] out int status, [MarshalAs(UnmanagedType.I4)] out int state, [MarshalAs(UnmanagedType.LPWStr)] out string vendorInfo, [MarshalAs(UnmanagedType.I4)] out int buildNumber, [MarshalAs(UnmanagedType.R4)] out float version, [MarshalAs(UnmanagedType.I4)] out int maxValues, [MarshalAs(UnmanagedType.I4)] out int startTime, [MarshalAs(UnmanagedType.I4)] out int currentTime);

    /// <summary>
    /// These pointer arguments pass unmarshaled, so the caller allocates, reads and frees their
    /// buffers.
    /// </summary>
    void GetServerInfo(IntPtr buffer, [MarshalAs(UnmanagedType.I4)] out int count, IntPtr ids, IntPtr names, IntPtr types, IntPtr descriptions, IntPtr errors);

    void GetServerInfo([MarshalAs(UnmanagedType.LPWStr)] string locale);

    void GetServerInfo([MarshalAs(UnmanagedType.LPWStr)] string name, ref Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] out object result);
}

[ComImport]
[Guid("8E368666-D72E-4f78-87ED-647611C61C9F")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IHdaServerStatus {
    void GetServerInfo([MarshalAs(UnmanagedType.I4)] out int status, [MarshalAs(UnmanagedType.I4)] out int state, [MarshalAs(UnmanagedType.LPWStr)] out string vendorInfo, [MarshalAs(UnmanagedType.I4)] out int buildNumber, [MarshalAs(UnmanagedType.R4)] out float version, [MarshalAs(UnmanagedType.I4)] out int maxValues, [MarshalAs(UnmanagedType.I4)] out int startTime, [MarshalAs(UnmanagedType.I4)] out int currentTime);

    void GetServerInfo(IntPtr buffer, [MarshalAs(UnmanagedType.I4)] out int count, IntPtr ids, IntPtr names, IntPtr types, IntPtr descriptions, IntPtr errors);

    void GetServerInfo([MarshalAs(UnmanagedType.LPWStr)] string locale);

    void GetServerInfo([MarshalAs(UnmanagedType.LPWStr)] string name, ref Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] out object result);

    /// <summary>
    /// Two GetStatus overloads follow the repeated block, one taking a handle and one taking none.
    /// </summary>
    void GetStatus([MarshalAs(UnmanagedType.I4)] int handle, [MarshalAs(UnmanagedType.I4)] out int result);

    void GetStatus([MarshalAs(UnmanagedType.I4)] out int result);
}
