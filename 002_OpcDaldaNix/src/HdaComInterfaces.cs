/*
 * Declares five COM interfaces that the runtime binds to native objects by vtable slot order, not
 * by method name. Each method returns void, so a failing HRESULT is raised as an exception instead
 * of being returned. Several overloads share one name yet fill separate consecutive slots, so
 * their declaration order decides which native method each call reaches.
 */
using System;
using System.Runtime.InteropServices;

[ComImport]
[Guid("39c13a51-011e-11d0-9675-0020afd8adb3")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IHdaCounter {
    /// <summary>
    /// The value-returning GetCount comes first and the parameterless one second; swapping them
    /// would call the wrong slot.
    /// </summary>
    void GetCount([MarshalAs(UnmanagedType.I4)] out int count);
    void GetCount();
}

[ComImport]
[Guid("39c13a4d-011e-11d0-9675-0020afd8adb3")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IHdaReader {
    /// <summary>
    /// filters and values cross as raw pointers that the caller allocates and frees, while result
    /// wraps whatever object the callee returns for interfaceId.
    /// </summary>
    void ReadItems([MarshalAs(UnmanagedType.LPWStr)] string itemName, [MarshalAs(UnmanagedType.I4)] int clientHandle, [MarshalAs(UnmanagedType.I4)] int startTime, [MarshalAs(UnmanagedType.I4)] int endTime, IntPtr filters, IntPtr values, [MarshalAs(UnmanagedType.I4)] int count, [MarshalAs(UnmanagedType.I4)] out int serverHandle, [MarshalAs(UnmanagedType.I4)] out int errorCode, ref System.Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] out object result);

    /// <summary>
    /// The marshaler copies the out string into managed memory and releases its native buffer.
    /// </summary>
    void ReadItems([MarshalAs(UnmanagedType.I4)] int first, [MarshalAs(UnmanagedType.I4)] int second, [MarshalAs(UnmanagedType.LPWStr)] out string text);

    void ReadItems([MarshalAs(UnmanagedType.LPWStr)] string name, ref System.Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] out object result);

    void ReadItems(out IntPtr buffer);

    void ReadItems([MarshalAs(UnmanagedType.I4)] int first, [MarshalAs(UnmanagedType.I4)] int second);

    void ReadItems(HdaItemHandle handle, ref System.Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] out object result);
}

[ComImport]
[Guid("39c13a4e-011e-11d0-9675-0020afd8adb3")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IHdaSyncReader {
    void Attach([MarshalAs(UnmanagedType.LPWStr)] string name, ref System.Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] out object result);

    void Attach([MarshalAs(UnmanagedType.I4)] int first, [MarshalAs(UnmanagedType.I4)] int second);
}

[ComImport]
[Guid("7AA83A01-6C77-11d3-84F9-00008630A38B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IHdaStateQuery {
    /// <summary>
    /// GetStatus fills the first and third slots with GetFlags between them, and this order must
    /// match the native table.
    /// </summary>
    void GetStatus([MarshalAs(UnmanagedType.I4)] out int status);
    void GetFlags([MarshalAs(UnmanagedType.I4)] out int flags);
    void GetStatus();
}

[ComImport]
[Guid("7AA83A02-6C77-11d3-84F9-00008630A38B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IHdaAttributeQuery {
    void QueryAttribute([MarshalAs(UnmanagedType.I4)] out int value);
    void QueryAttribute([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string value);
    void QueryAttribute();
}
