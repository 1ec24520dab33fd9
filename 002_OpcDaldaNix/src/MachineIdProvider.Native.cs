/*
 * Opens a device path through the C library and sends control requests to it. Open returns a
 * NativeLoader that owns the descriptor from open, or throws a Win32Exception with the saved error
 * when open fails. IoControl passes a request code and a buffer to ioctl, and Dispose closes the
 * descriptor, so calls go Open, then any IoControl calls, then Dispose.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

internal static partial class MachineIdProvider
{
    /// <summary>
    /// The flags a device is opened with, beside read-only access.
    /// </summary>
    private enum LoadFlags
    {
        None = 0
    }

    /// <summary>
    /// An open device that takes control requests (open, ioctl and close of the C library).
    /// </summary>
    private sealed class NativeLoader : IDisposable
    {
        private Int32 descriptor;

        private NativeLoader(Int32 descriptor)
        {
            this.descriptor = descriptor;
        }

        public static NativeLoader Open(String path, LoadFlags flags)
        {
            Int32 descriptor = open(path, (Int32)flags);
            if (descriptor < 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return new NativeLoader(descriptor);
        }

        public Int32 IoControl(Int32 request, IntPtr buffer)
        {
            // The request is reinterpreted as unsigned before widening, so -1 becomes 4294967295.
            // The result of ioctl is returned raw, with no error check.
            return ioctl(this.descriptor, new UIntPtr((UInt32)request), buffer);
        }

        public void Dispose()
        {
            if (this.descriptor >= 0)
                close(this.descriptor);

            // Setting -1 makes a second Dispose skip close.
            this.descriptor = -1;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern Int32 open(String path, Int32 flags);

        [DllImport("libc", SetLastError = true)]
        private static extern Int32 ioctl(Int32 descriptor, UIntPtr request, IntPtr argument);

        [DllImport("libc")]
        private static extern Int32 close(Int32 descriptor);
    }
}
