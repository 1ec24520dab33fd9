using System;
using System.IO;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides a <see cref="Stream"/> for a file, supporting both synchronous and
    /// asynchronous read and write operations.
    /// </summary>
    public class OpcFileStream : Stream
    {
        /// <summary>
        /// Upper bound for a single read request; it shrinks after an encoding limit failure and is
        /// kept after a success so later reads start from it.
        /// </summary>
        private int _maxLength;

        /// <summary>
        /// Set only after a read chunk has succeeded; it ends the retry loop in Read and is cleared
        /// again when a chunk is rejected.
        /// </summary>
        private bool _eof;

        private OpcFileInfo _info;

        private SafeOpcFileHandle _handle;

        private OpcFileMode _mode;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileStream"/> class.
        /// </summary>
        /// <param name="file">
        /// The information about the file.
        /// </param>
        /// <param name="mode">
        /// One of the <see cref="OpcFileMode"/> values that determines how to open the file.
        /// </param>
        public OpcFileStream(OpcFileInfo file, OpcFileMode mode)
        {
            Guard.ThrowIfNullDeep(file, nameof(file), false);

            _info = file;
            _mode = mode;

            var client = _info.Context.Client;
            var transport = client.Transport;
            var quotas = client.Configuration.TransportQuotas;

            // The read chunk limit prefers a length learned by an earlier read on this transport,
            // then the channel's byte string limit, then the configured quota.
            _maxLength =
                transport.GetExtraLifetime() ??
                transport.MaxByteStringLength ??
                quotas.MaxByteStringLength;

            // The file is opened on the server as soon as the stream is built, so a failed open
            // surfaces from the constructor and no stream is returned.
            _handle = OpcFileMethods.SecureOpen(_info.Context, _mode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileStream"/> class.
        /// </summary>
        /// <param name="context">
        /// The information about the file.
        /// </param>
        /// <param name="mode">
        /// One of the <see cref="OpcFileMode"/> values that determines how to open the file.
        /// </param>
        public OpcFileStream(OpcFileNodeContext context, OpcFileMode mode) : this(new OpcFileInfo(context), mode)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileStream"/> class.
        /// </summary>
        /// <param name="client">
        /// An <see cref="OpcClient"/> to be used for communicating with the OPC UA server.
        /// </param>
        /// <param name="fileNodeId">
        /// The file NodeID.
        /// </param>
        /// <param name="mode">
        /// One of the <see cref="OpcFileMode"/> values that determines how to open the file.
        /// </param>
        public OpcFileStream(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode) : this(new OpcFileNodeContext(client, fileNodeId), mode)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the current stream supports reading.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the stream supports reading; <see langword="false"/>, if
        /// the stream has been closed.
        /// </returns>
        public override bool CanRead
        {
            get
            {
                if (_handle.IsInvalid)
                {
                    return false;
                }

                return ((_mode & OpcFileMode.Read) == OpcFileMode.Read);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports seeking.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the stream supports seeking; <see langword="false"/>, if
        /// the stream has been closed.
        /// </returns>
        public override bool CanSeek
        {
            get
            {
                if (_handle.IsInvalid)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports writing.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the stream supports writing; <see langword="false"/>, if
        /// the stream has been closed.
        /// </returns>
        public override bool CanWrite
        {
            get
            {
                // Write support depends on the mode and on the file's current server side flags,
                // so the file info is refreshed on every check, which costs a round trip.
                var write = ((_mode & OpcFileMode.Write) == OpcFileMode.Write);
                if (write)
                {
                    _info.Refresh();
                    write = (write && _info.CanWrite && _info.CanUserWrite);
                }
                return write;
            }
        }

        /// <summary>
        /// Gets the file associated with the current stream.
        /// </summary>
        /// <value>
        /// A <see cref="OpcFileInfo"/> source object with which the current instance
        /// was created.
        /// </value>
        public OpcFileInfo File
        {
            get { return _info; }
        }

        /// <summary>
        /// Gets the <see cref="SafeOpcFileHandle"/> of the operating system file encapsulated
        /// by the current instance.
        /// </summary>
        /// <value>
        /// A <see cref="SafeOpcFileHandle"/> that wraps the operating system file handle
        /// for a file that is referenced by the current <see cref="OpcFileStream"/>.
        /// </value>
        public SafeOpcFileHandle Handle
        {
            // A closed handle is reported as null rather than exposing a handle that is no longer
            // usable.
            get { return _handle.IsInvalid ? null : _handle; }
        }

        /// <summary>
        /// Gets the length in bytes of the stream.
        /// </summary>
        /// <value>
        /// A long value representing the length of the stream in bytes.
        /// </value>
        /// <exception cref="ObjectDisposedException">
        /// Methods were called after the stream was closed.
        /// </exception>
        public override long Length
        {
            get
            {
                if (_handle.IsInvalid)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                // Length is refreshed from the server each time because other clients may change
                // the file.
                _info.Refresh();
                return _info.Length;
            }
        }

        /// <summary>
        /// Gets or sets the position within the stream.
        /// </summary>
        /// <value>
        /// The current position within the stream.
        /// </value>
        /// <exception cref="IOException">
        /// An I/O error occurs.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// The stream does not support seeking.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Methods were called after the stream was closed.
        /// </exception>
        public override long Position
        {
            get
            {
                if (_handle.IsInvalid)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                return OpcFileMethods.SecureGetPosition(_handle);
            }
            set
            {
                if (_handle.IsInvalid)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                OpcFileMethods.SecureSetPosition(_handle, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Closes the current stream and releases any resources (such as a handle) associated
        /// with the current stream.
        /// </summary>
        public sealed override void Close()
        {
            // The base class is closed before the server handle, so a failure while closing the
            // handle comes after the stream itself has already been marked closed.
            base.Close();
            _handle.Close();
        }

        /// <summary>
        /// Clears all buffers for the current stream and causes any buffered data to be written
        /// to the underlying device.
        /// </summary>
        /// <exception cref="IOException">
        /// An I/O error occurs.
        /// </exception>
        public override void Flush()
        {
        }

        /// <summary>
        /// Reads a block of bytes from the stream and writes the data in a given buffer.
        /// </summary>
        /// <param name="buffer">
        /// When this method returns, contains the specified array of type <see cref="T:System.Byte"/>
        /// with the values between <paramref name="offset"/> and (<paramref name="offset"/> +
        /// <paramref name="count"/> - 1) replaced by the bytes read from the current source.
        /// </param>
        /// <param name="offset">
        /// The zero-based offset in buffer at which to begin storing the data read from the current
        /// stream.
        /// </param>
        /// <param name="count">
        /// The maximum number of bytes to be read from the current stream.
        /// </param>
        /// <returns>
        /// The total number of bytes read into the buffer. This can be less than the number
        /// of bytes requested if that number of bytes are not currently available, or zero if
        /// the end of the stream is reached.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The buffer is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Offset or count is negative.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The sum of offset and count is larger than the buffer length.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// The stream does not support reading.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Methods were called after the stream was closed.
        /// </exception>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            Guard.ThrowIfNullDeep(buffer, nameof(buffer), false);
            // Offset and count are checked before their sum, so a negative value is reported as
            // out of range rather than as a buffer overrun.
            Guard.ThrowIfOutOfRange(offset, nameof(offset), 0, Int32.MaxValue);
            Guard.ThrowIfOutOfRange(count, nameof(count), 0, Int32.MaxValue);

            if (offset + count > buffer.Length)
            {
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
            }

            if (!CanRead)
            {
                throw new NotSupportedException("The stream does not support reading.");
            }

            var bytes = Array.Empty<byte>();

            if (count == 0)
            {
                return 0;
            }

            // One request never asks for more than the current limit, so a call may return fewer
            // bytes than requested even when more data exists.
            count = Math.Min(count, _maxLength);

            do
            {
                try
                {
                    // Try to read the maximum amount of data.
                    bytes = OpcFileMethods.SecureRead(_handle, count);

                    // The server may return fewer bytes than requested; only what arrived is
                    // copied, and that count is what the method returns.
                    Array.Copy(bytes, 0, buffer, offset, bytes.Length);

                    // Store the current limit if successful, to speed-up the next read operation.
                    _maxLength = count;
                    _eof = true;

                    // Update the calculated maximum message length to the transport channel.
                    _info.Context.Client.Transport.SetExtraLifetime(count);
                }
                catch (OpcException x)
                {
                    // Only an encoding limit failure leads to a retry; every other server error
                    // reaches the caller.
                    if (x.Code != OpcStatusCode.BadEncodingLimitsExceeded)
                    {
                        throw;
                    }

                    // The position is rewound by the requested count before retrying with a
                    // smaller chunk. For example, count 65536 becomes 8192, then 1024, then 128,
                    // which throws.
                    Seek(-count, SeekOrigin.Current);

                    // The learned limit is cleared: this stream and the next fall back to the
                    // channel or quota limit.
                    _maxLength =
                        _info.Context.Client.Transport.MaxByteStringLength ??
                        _info.Context.Client.Configuration.TransportQuotas.MaxByteStringLength;
                    _eof = false;

                    // Reset the calculated maximum message length of the transport channel.
                    _info.Context.Client.Transport.SetExtraLifetime(null);
                }

                if (!_eof)
                {
                    // Reduce the maximum length by a ratio by 8x.
                    count /= 8;

                    // Stop reading if the maximum length is less or equal than 128 bytes.
                    if (count <= 128)
                    {
                        throw new OpcException(
                            _info.Context.Client.SystemContext,
                            OpcStatusCode.BadEncodingLimitsExceeded);
                    }
                }
            } while (!_eof);

            return bytes.Length;
        }

        /// <summary>
        /// Sets the position within the current stream to the specified value.
        /// </summary>
        /// <param name="offset">
        /// The new position within the stream. This is relative to the
        /// <paramref name="origin"/> parameter, and can be positive or negative.
        /// </param>
        /// <param name="origin">
        /// A value of type <see cref="SeekOrigin"/> indicating the reference
        /// point used to obtain the new position.
        /// </param>
        /// <returns>
        /// The current position within the stream.
        /// </returns>
        /// <exception cref="IOException">
        /// An I/O error occurs.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// The stream does not support seeking.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Methods were called after the stream was closed.
        /// </exception>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (_handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!CanSeek)
            {
                throw new NotSupportedException("The stream does not support seeking.");
            }

            if (origin == SeekOrigin.Begin)
            {
                // A negative offset from the beginning is ignored; the position stays where it was
                // and is simply returned.
                if (offset >= 0)
                {
                    Position = offset;
                }
            }
            else if (origin == SeekOrigin.Current)
            {
                Position = Position + offset;
            }
            else if (origin == SeekOrigin.End)
            {
                // The length is read from the server, so seeking from the end costs a refresh
                // call.
                Position = Length + offset;
            }

            return Position;
        }

        /// <summary>
        /// Sets the length of the current stream.
        /// </summary>
        /// <param name="value">
        /// The desired length of the current stream in bytes.
        /// </param>
        /// <exception cref="IOException">
        /// An I/O error occurs.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// The stream does not support both seeking and writing.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Methods were called after the stream was closed.
        /// </exception>
        public override void SetLength(long value)
        {
            if (_handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!CanSeek || !CanWrite)
            {
                throw new NotSupportedException("The stream does not support both seeking and writing.");
            }

            var length = Length;

            if (value < length)
            {
                // Truncation is done by moving to the new length and writing zero bytes; this
                // relies on the server write to cut the file at the position.
                Position = value;
                var empty = new byte[0];
                Write(empty, 0, empty.Length);
            }
            else if (value > length)
            {
                Position = length;
                // Growing the file writes zeros from the old end. Growing from 10 to 15 bytes
                // appends 5 zero bytes in a single write, so the whole gap is held in memory at
                // once.
                var empty = new byte[value - length];
                Write(empty, 0, empty.Length);
            }
            else
            {
                Position = value;
            }
        }

        /// <summary>
        /// Writes a block of bytes to the stream using data from a buffer.
        /// </summary>
        /// <param name="buffer">
        /// A buffer that contains the bytes to be written to the stream.
        /// </param>
        /// <param name="offset">
        /// The zero-based offset in buffer at which to begin copying bytes to the stream.
        /// </param>
        /// <param name="count">
        /// The number of bytes to be written to the stream.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The buffer is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Offset or count negative.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The sum of offset and count is larger than the buffer length.
        /// </exception>
        /// <exception cref="IOException">
        /// An I/O error occurs.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// The stream does not support writing.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Methods were called after the stream was closed.
        /// </exception>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            Guard.ThrowIfNullDeep(buffer, nameof(buffer), false);
            Guard.ThrowIfOutOfRange(offset, nameof(offset), 0, Int32.MaxValue);
            Guard.ThrowIfOutOfRange(count, nameof(count), 0, Int32.MaxValue);

            if (offset + count > buffer.Length)
            {
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
            }

            if (!CanWrite)
            {
                throw new NotSupportedException("The stream does not support writing.");
            }

            // The requested slice is copied to its own array because the write call takes a whole
            // array and has no offset or count.
            var bytes = new byte[count];

            Array.Copy(buffer, offset, bytes, 0, bytes.Length);

            OpcFileMethods.SecureWrite(_handle, bytes);
        }

        #endregion
    }
}
