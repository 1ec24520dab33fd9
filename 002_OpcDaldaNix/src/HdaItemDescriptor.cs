/// <summary>
/// Sequential interop record of three 4-byte integers and two pointers. In a 64-bit process the
/// first pointer is aligned to 8, adding 4 padding bytes for 12 + 4 + 16 = 32 bytes; in a 32-bit
/// process the size is 20.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
internal struct HdaItemDescriptor {
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Id;
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Count;
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Type;
    public System.IntPtr Pointer;
    public System.IntPtr Buffer;
}
