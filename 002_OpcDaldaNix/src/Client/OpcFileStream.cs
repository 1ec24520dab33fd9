using System;
using System.IO;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC file node object.
    /// </summary>
    public class OpcFileStream : Stream
    {
        private int maxChunkSize;
        private bool useMaxChunkSize;
        private OpcFileInfo fileInfo;
        private SafeOpcFileHandle handle;
        private OpcFileMode fileMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileStream"/> class.
        /// </summary>
        public OpcFileStream(OpcFileInfo file, OpcFileMode mode)
        {
            ArgumentGuard.NotNull(file, nameof(file), false);

            this.fileInfo = file;
            this.fileMode = mode;

            var client = this.fileInfo.Context.Client;
            var transport = client.Transport;
            var transportQuotas = client.Configuration.TransportQuotas;

            // The chunk size prefers the transient value last proven by a successful read on this
            // transport, then the transport's own byte string limit, then the configured quota.
            this.maxChunkSize = (
                transport.GetTransientValue() ??
                transport.MaxByteStringLength ??
                transportQuotas.MaxByteStringLength);

            // The file is opened on the server here, so a constructed stream already holds a
            // server handle that Close must release.
            this.handle = OpcFileMethods.SecureOpen(this.fileInfo.Context, this.fileMode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileStream"/> class.
        /// </summary>
        public OpcFileStream(OpcFileNodeContext context, OpcFileMode mode)
            : this(new OpcFileInfo(context), mode)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileStream"/> class.
        /// </summary>
        public OpcFileStream(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode)
            : this(new OpcFileNodeContext(client, fileNodeId), mode)
        {
        }

        /// <summary>
        /// Gets whether the OPC file node object is readable.
        /// </summary>
        public override Boolean CanRead
        {
            get
            {
                // A closed or failed handle reports false instead of throwing, as the Stream
                // contract expects from Can* properties.
                if (this.handle.IsInvalid)
                {
                    return false;
                }

                return ((this.fileMode & OpcFileMode.Read) == OpcFileMode.Read);
            }
        }

        /// <summary>
        /// Gets whether the OPC file node object is seekable.
        /// </summary>
        public override Boolean CanSeek
        {
            get
            {
                if (this.handle.IsInvalid)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets whether the OPC file node object is writeable.
        /// </summary>
        public override Boolean CanWrite
        {
            get
            {
                var canWrite = ((this.fileMode & OpcFileMode.Write) == OpcFileMode.Write);

                if (canWrite)
                {
                    // Refreshes the file info on every call, so each CanWrite check costs a server
                    // round trip and reflects the current writable and user-writable flags.
                    this.fileInfo.Refresh();
                    
                    canWrite = (
                        canWrite &&
                        this.fileInfo.CanWrite &&
                        this.fileInfo.CanUserWrite);
                }

                return canWrite;
            }
        }

        /// <summary>
        /// Gets the described file node object.
        /// </summary>
        public OpcFileInfo File
        {
            get { return this.fileInfo; }
        }

        /// <summary>
        /// Gets the OPC file handle object.
        /// </summary>
        public SafeOpcFileHandle Handle
        {
            get
            {
                if (this.handle.IsInvalid)
                {
                    // Callers get null rather than an invalid handle once the stream is closed.
                    return null;
                }

                return this.handle;
            }
        }

        /// <summary>
        /// Gets the length in bytes of the OPC file node object.
        /// </summary>
        public override Int64 Length
        {
            get
            {
                if (this.handle.IsInvalid)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                // Length is re-read from the server each time, so writes made through this or
                // another handle are seen.
                this.fileInfo.Refresh();

                return this.fileInfo.Length;
            }
        }

        /// <summary>
        /// Gets the current position within the OPC file node object.
        /// </summary>
        public override Int64 Position
        {
            get
            {
                if (this.handle.IsInvalid)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                // Position lives on the server; every get and set is a method call on the file
                // handle.
                return OpcFileMethods.SecureGetPosition(this.handle);
            }

            set
            {
                if (this.handle.IsInvalid)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                OpcFileMethods.SecureSetPosition(this.handle, value);
            }
        }

        /// <summary>
        /// Closes the OPC file node object.
        /// </summary>
        public sealed override void Close()
        {
            // Base Close runs first and the handle is released afterwards; the handle's own Close
            // decides what a second call does.
            base.Close();

            this.handle.Close();
        }

        /// <summary>
        /// Flushes any pending data to the OPC file node object.
        /// </summary>
        public override void Flush()
        {
            // There is no data to flush.
        }

        /// <summary>
        /// Reads the bytes from the OPC file node object.
        /// </summary>
        public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
        {
            if (this.handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            ArgumentGuard.NotNull(buffer, nameof(buffer), false);
            ArgumentGuard.Ranged(offset, nameof(offset), 0, Int32.MaxValue);
            ArgumentGuard.Ranged(count, nameof(count), 0, Int32.MaxValue);

            // Guards offset plus count against the buffer; both are already non-negative, so only
            // the upper bound needs checking here.
            if ((offset + count) > buffer.Length)
            {
                throw new ArgumentException("The number of bytes to read exceeds the maximum position in the file node object.");
            }

            if (!CanRead)
            {
                throw new NotSupportedException("Reading the OPC file node object is not supported.");
            }

            var value = Array.Empty<Byte>();

            if (count == 0)
            {
                return 0;
            }

            // A single call never requests more than the current chunk size, so Read may return
            // fewer bytes than asked, as Stream allows.
            count = Math.Min(count, this.maxChunkSize);

            do
            {
                try
                {
                    value = OpcFileMethods.SecureRead(this.handle, count);

                    Array.Copy(value, 0, buffer, offset, value.Length);

                    // A successful size is remembered on this stream and on the transport so later
                    // reads and new streams start with a size known to fit.
                    this.maxChunkSize = count;
                    this.useMaxChunkSize = true;

                    this.fileInfo.Context.Client.Transport.SetTransientValue(count);
                }
                catch (OpcException e)
                {
                    // Only an encoding-limit failure is retried; every other server error reaches
                    // the caller.
                    if (e.Code != OpcStatusCode.BadEncodingLimitsExceeded)
                    {
                        throw;
                    }

                    // Steps the server position back by the requested count before retrying with a
                    // smaller chunk.
                    Seek(-count, SeekOrigin.Current);

                    // Clearing the transient value makes this stream and new ones fall back to the
                    // transport or quota limit.
                    this.maxChunkSize =
                        this.fileInfo.Context.Client.Transport.MaxByteStringLength ??
                        this.fileInfo.Context.Client.Configuration.TransportQuotas.MaxByteStringLength;
                    this.useMaxChunkSize = false;

                    this.fileInfo.Context.Client.Transport.SetTransientValue(null);
                }

                if (!this.useMaxChunkSize)
                {
                    // The bytes read from the OPC file node object exceeds 
                    // the maximum byte string length for message packets, 
                    // so decrease the chunk size and try again until the 
                    // minimum chunk size is reached.

                    count /= 8;

                    if (count <= 128)
                    {
                        throw new OpcException(this.fileInfo.Context.Client.SystemContext, OpcStatusCode.BadEncodingLimitsExceeded);
                    }
                }
            }
            while (!this.useMaxChunkSize);

            // Returns the bytes actually received, which is 0 at end of file.
            return value.Length;
        }

        /// <summary>
        /// Seeks a position within the OPC file node object.
        /// </summary>
        public override Int64 Seek(Int64 offset, SeekOrigin origin)
        {
            if (this.handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!CanSeek)
            {
                throw new NotSupportedException("Seeking within the OPC file node object is not supported.");
            }

            switch (origin)
            {
                case SeekOrigin.Begin:
                {
                    // A negative offset from Begin leaves the position unchanged rather than
                    // throwing.
                    if (offset >= 0)
                    {
                        Position = offset;
                    }

                    break;
                }

                case SeekOrigin.Current:
                {
                    Position = Position + offset;

                    break;
                }

                case SeekOrigin.End:
                {
                    // Length refreshes file info first, so End is measured against the server's
                    // current size.
                    Position = Length + offset;

                    break;
                }
            }

            return Position;
        }

        /// <summary>
        /// Sets the length in bytes of the OPC file node object.
        /// </summary>
        public override void SetLength(Int64 value)
        {
            if (this.handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (!CanSeek || !CanWrite)
            {
                throw new NotSupportedException("Setting the length of the OPC file node object is not supported.");
            }

            var length = Length;

            // Shrinking positions at the new length and writes an empty array; growing pads from
            // the old end with zero bytes; equal length only moves the position.
            if (value < length)
            {
                Position = value;

                var zero = new Byte[0];

                Write(zero, 0, zero.Length);
            }
            else if (value > length)
            {
                Position = length;

                // The padding array has value minus length bytes and is sent in one write, so a
                // large growth produces one large message.
                var zero = new Byte[value - length];

                Write(zero, 0, zero.Length);
            }
            else
            {
                Position = value;
            }
        }

        /// <summary>
        /// Writes the bytes to the OPC file node object.
        /// </summary>
        public override void Write(Byte[] buffer, Int32 offset, Int32 count)
        {
            if (this.handle.IsInvalid)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            ArgumentGuard.NotNull(buffer, nameof(buffer), false);
            ArgumentGuard.Ranged(offset, nameof(offset), 0, Int32.MaxValue);
            ArgumentGuard.Ranged(count, nameof(count), 0, Int32.MaxValue);

            if ((offset + count) > buffer.Length)
            {
                throw new ArgumentException("The number of bytes to write exceeds the maximum position in the file node object.");
            }

            if (!CanWrite)
            {
                throw new NotSupportedException("Writing the OPC file node object is not supported.");
            }

            // Copies the requested slice so only count bytes are sent, regardless of the buffer's
            // size.
            var value = new Byte[count];

            Array.Copy(buffer, offset, value, 0, value.Length);

            OpcFileMethods.SecureWrite(this.handle, value);
        }
    }
}
