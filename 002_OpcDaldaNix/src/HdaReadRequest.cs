/// <summary>
/// Same leading layout as the item descriptor plus a third pointer. Its size is 12 + 3×4 = 24 bytes
/// in a 32-bit process and 12 + 4 padding + 3×8 = 40 bytes in a 64-bit one.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
internal struct HdaReadRequest {
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Id;
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Count;
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Type;
    public System.IntPtr Pointer;
    public System.IntPtr Buffer;
    public System.IntPtr Handle;
}
