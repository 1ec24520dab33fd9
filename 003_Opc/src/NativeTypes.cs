/*
 * Declares a native module record and two native callback delegates: one returns nothing, the
 * other returns a handle.
 */
using System;

internal struct ModuleInfo
{
    public IntPtr Handle;
    public IntPtr BaseAddress;
    public IntPtr SymbolName;
    public uint Flags;
    public IntPtr Size;
}

internal delegate void NativeVoidCallback(int type, IntPtr data, IntPtr context);

internal delegate IntPtr NativeHandleCallback(int type, IntPtr data, IntPtr context);
