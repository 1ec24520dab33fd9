/// <summary>
/// Sequential interop record of two 4-byte integers followed by six pointer-sized handles. Its size
/// depends on process bitness: 8 + 6×4 = 32 bytes in a 32-bit process and 8 + 6×8 = 56 bytes in a
/// 64-bit one.
/// </summary>
[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
internal struct HdaAggregateRequest {
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Id;
    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
    public int Count;
    public System.IntPtr FirstHandle;
    public System.IntPtr SecondHandle;
    public System.IntPtr ThirdHandle;
    public System.IntPtr FourthHandle;
    public System.IntPtr FifthHandle;
    public System.IntPtr SixthHandle;
}
