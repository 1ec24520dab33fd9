/*
 * Socket helpers that act only on Windows. SetKeepAlive packs the keep-alive settings into the
 * 12-byte block passed to IOControl with KeepAliveValues. ApplyTcpOption sends a fixed four-byte
 * value to a TCP socket and ignores any SocketException. On other platforms, and for non-TCP
 * sockets in ApplyTcpOption, both calls do nothing.
 */
using System;
using System.Linq.Expressions;
using System.Net.Sockets;

internal static class SocketExtensions
{
    /// <summary>
    /// Holds the four-byte form of 1 in the platform's byte order, shared by every call.
    /// </summary>
    private static readonly byte[] TcpOptionValue = BitConverter.GetBytes(1);

    public static void SetKeepAlive(this Socket socket, bool enabled, int? time, int? interval, int? retryCount)
    {
        Guard.ValidateNotNull(socket, nameof(socket), false);

        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            // NOTE: .NET does not expose the additional configuration options for keeping alive,
            // so we have to build it by hand using comannd: https://msdn.microsoft.com/en-us/library/system.net.sockets.socket.iocontrol(v=vs.110).aspx
            var keepAliveOption = new byte[12];
            // Bytes 0 to 3 hold the on flag, 4 to 7 the time and 8 to 11 the interval, each
            // written low byte first. For example, time 5000 (0x1388) gives 0x88, 0x13, 0, 0. A
            // null time or interval is written as 0.
            keepAliveOption[0] = (byte)(enabled ? 1 : 0);

            keepAliveOption[4] = (byte)time.GetValueOrDefault();
            keepAliveOption[5] = (byte)(time.GetValueOrDefault() >> 8);
            keepAliveOption[6] = (byte)(time.GetValueOrDefault() >> 16);
            keepAliveOption[7] = (byte)(time.GetValueOrDefault() >> 24);

            keepAliveOption[8] = (byte)interval.GetValueOrDefault();
            keepAliveOption[9] = (byte)(interval.GetValueOrDefault() >> 8);
            keepAliveOption[10] = (byte)(interval.GetValueOrDefault() >> 16);
            keepAliveOption[11] = (byte)(interval.GetValueOrDefault() >> 24);

            socket.IOControl(IOControlCode.KeepAliveValues, keepAliveOption, null);
        }
    }

    public static void ApplyTcpOption(this Socket socket)
    {
        Guard.ValidateNotNull(socket, nameof(socket), false);

        if (socket.ProtocolType == ProtocolType.Tcp)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                try
                {
                    // Any SocketException is swallowed, so the caller cannot tell whether the
                    // option took effect.
                    socket.IOControl(-1744830441, TcpOptionValue, Array.Empty<byte>());
                }
                catch (SocketException)
                {
                    // ignore any error
                }
            }
        }
    }
}
