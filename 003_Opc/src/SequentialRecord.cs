/*
 * Size, handle and flags record with sequential layout for interop.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class SequentialRecord
{
    public int Size;
    public IntPtr Handle;
    public int Flags;
}
