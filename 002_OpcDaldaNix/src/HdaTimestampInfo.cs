/// <summary>
/// Interop record of pointers and a 32-bit size, sequential by default.
/// </summary>
internal struct HdaTimestampInfo {
    public System.IntPtr Handle;
    public System.IntPtr Pointer;
    public System.IntPtr Buffer;
    public uint Size;
    public System.IntPtr Reserved;
}
