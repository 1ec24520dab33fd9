using System;
using System.IO;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC node data stream.
    /// </summary>
    /// <remarks>
    /// Use the <see cref="OpcClient.OpenNodeStream(OpcNodeId)"/> methods of the client to
    /// create a node stream for a particular node.
    /// </remarks>
    public class OpcNodeStream : Stream
    {
        /// <summary>
        /// The same ReadValueId instance sits in _readValues, so setting its IndexRange before each
        /// read changes what the one-element request asks for.
        /// </summary>
        private readonly ReadValueId _readValueId;
        private readonly ReadValueIdCollection _readValues;
        /// <summary>
        /// Built alongside the read request but never sent, since CanWrite is always false and
        /// Write only validates its arguments.
        /// </summary>
        private readonly WriteValue _writeValue;
        private readonly WriteValueCollection _writeValues;

        private OpcAccessLevel? _accessLevel;
        private int _chunkSize;
        /// <summary>
        /// True once a chunk read returned Good; it ends the loop in Read(int) and makes the stored
        /// _chunkSize the size that worked.
        /// </summary>
        private bool _chunkSizeReconfigured;
        private bool _closed;
        /// <summary>
        /// Byte offset into the node value used for index-ranged reads while no whole-value buffer
        /// exists; it grows by each chunk's length.
        /// </summary>
        private int _offset;
        /// <summary>
        /// Holds the whole value once a full read returned bytes; after that, Read, Position and
        /// Seek work only on this buffer.
        /// </summary>
        private MemoryStream _stream;
        private readonly OpcVariableNodeInfo _node;

        /// <summary>
        /// Initializes an instance of the <see cref="OpcNodeStream"/> class.
        /// </summary>
        /// <param name="node">The node descriptor.</param>
        public OpcNodeStream(OpcVariableNodeInfo node)
        {
            ArgumentGuard.ThrowIfNullDeep(node, nameof(node), false);

            _node = node;

            var session = node.Context.Client;
            var transport = session.Transport;
            var transportQuotas = session.Configuration.TransportQuotas;

            // The first chunk size comes from the transport's stored value, then the transport's
            // byte string limit, then the configured quota. The stored value is the last chunk
            // size that worked, so new streams on the same transport skip the shrinking retries.
            _chunkSize = transport.GetExtraLifetime() ?? transport.MaxByteStringLength ?? transportQuotas.MaxByteStringLength;

            _readValueId = new ReadValueId
            {
                NodeId = ObjectExtensions.Identity<IOpcContainer<NodeId>>(node.NodeId)?.Content,
                AttributeId = Attributes.Value
            };
            _readValues = new ReadValueIdCollection(1) { _readValueId };

            _writeValue = new WriteValue
            {
                NodeId = ObjectExtensions.Identity<IOpcContainer<NodeId>>(node.NodeId)?.Content,
                AttributeId = Attributes.Value
            };
            _writeValues = new WriteValueCollection(1) { _writeValue };
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcNodeStream"/> class.
        /// </summary>
        /// <param name="context">The node access context.</param>
        public OpcNodeStream(OpcNodeAccessContext context)
            : this(CreateNodeClass(context))
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcNodeStream"/> class.
        /// </summary>
        /// <param name="client">The OPC client.</param>
        /// <param name="nodeId">The node id descriptor.</param>
        public OpcNodeStream(OpcClient client, OpcNodeId nodeId)
            : this(new OpcNodeAccessContext(client, nodeId))
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the current stream supports reading.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the stream supports reading; otherwise, <see langword="false" />.
        /// </returns>
        public override bool CanRead
        {
            get
            {
                if (_closed)
                {
                    return false;
                }

                // The access level is read once and cached, so a later change on the server is not
                // seen. If it cannot be read, the default value has no CurrentRead bit and the
                // stream reports it cannot read.
                return (GetAccessLevel() & OpcAccessLevel.CurrentRead) == OpcAccessLevel.CurrentRead;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports seeking.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the stream supports seeking; otherwise, <see langword="false" />.
        /// </returns>
        public override bool CanSeek => CanRead;

        /// <summary>
        /// Gets a value indicating whether the current stream supports writing.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the stream supports writing; otherwise, <see langword="false" />.
        /// </returns>
        public override bool CanWrite => false;

        /// <summary>
        /// Gets the length in bytes of the stream.
        /// </summary>
        /// <returns>
        /// A long value representing the length of the stream in bytes.
        /// </returns>
        /// <exception cref="ObjectDisposedException">
        /// Methods were called after the stream was closed.
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// A class derived from Stream does not support seeking.
        /// </exception>
        public override long Length
        {
            get
            {
                if (_closed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                // The total size is unknown until the whole value has been read, so Length always
                // throws. This also makes SetLength unusable.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the node information of the underlying node.
        /// </summary>
        /// <returns>
        /// The node information.
        /// </returns>
        public OpcVariableNodeInfo Node
            => _node;

        /// <summary>
        /// Gets or sets the position with the current stream.
        /// </summary>
        /// <returns>
        /// The current position within the stream.
        /// </returns>
        /// <exception cref="ObjectDisposedException">The stream was closed.</exception>
        public override long Position
        {
            get
            {
                if (_closed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                // Before the whole value is buffered, the position is the chunk offset, not a
                // buffer position.
                if (_stream == null)
                {
                    return _offset;
                }

                return _stream.Position;
            }
            set
            {
                if (_closed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                if (_stream != null)
                {
                    _stream.Position = value;
                    return;
                }

                // The cast truncates values above int.MaxValue, and it does not check for negative
                // values.
                _offset = (int)value;
            }
        }

        /// <summary>
        /// Browses the node so a stream can be opened from a context. A missing node throws
        /// BadNodeIdInvalid, and a node that is not a variable throws BadNodeClassInvalid.
        /// </summary>
        private static OpcVariableNodeInfo CreateNodeClass(OpcNodeAccessContext context)
        {
            ArgumentGuard.ThrowIfNullDeep(context, nameof(context), false);

            OpcClient client = context.Client;
            OpcContext clientContext = client.SystemContext;

            OpcNodeInfo node = client.BrowseNode(context.NodeId);
            if (node == null)
            {
                throw new OpcException(clientContext, OpcStatusCode.BadNodeIdInvalid);
            }

            if (node is OpcVariableNodeInfo typedNode)
            {
                return typedNode;
            }

            throw new OpcException(clientContext, OpcStatusCode.BadNodeClassInvalid);
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Closes the stream.
        /// </summary>
        public sealed override void Close()
        {
            // The buffer is dropped before base.Close so that nothing keeps the value's bytes
            // after the stream is closed.
            _stream?.Dispose();
            _stream = null;

            base.Close();

            // Set last, so CanRead still works while base.Close runs, and every later call throws
            // ObjectDisposedException.
            _closed = true;
        }

        /// <summary>
        /// Flushes the current stream and causes any buffered data to be written to the underlying device.
        /// </summary>
        public override void Flush()
        {
            // NOTE: Nothing to flush, writing is not supported.
        }

        /// <summary>
        /// Reads a sequence of bytes from the current stream and advances the position
        /// within the stream by the number of bytes read.
        /// </summary>
        /// <param name="buffer">
        /// An array of bytes. When this method returns, the buffer contains the specified
        /// byte array with the values between offset and (offset + count - 1) replaced
        /// by the bytes read from the current source.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in the buffer at which to begin storing the data
        /// read from the current stream.
        /// </param>
        /// <param name="count">
        /// The maximum number of bytes to be read from the current stream.
        /// </param>
        /// <returns>
        /// The total number of bytes written into the buffer.
        /// </returns>
        /// <exception cref="ObjectDisposedException">Methods were called after the stream was closed.</exception>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_closed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            ArgumentGuard.ThrowIfNullDeep(buffer, nameof(buffer), false);
            ArgumentGuard.ThrowIfOutOfRange(offset, nameof(offset), 0, int.MaxValue);
            ArgumentGuard.ThrowIfOutOfRange(count, nameof(count), 0, int.MaxValue);

            if (offset + count > buffer.Length)
            {
                throw new ArgumentException(
                    "The sum of offset and count is larger than the buffer length.");
            }

            if (CanRead == false)
            {
                throw new NotSupportedException("The stream does not support reading.");
            }

            // The first read, and every chunked read after it, goes to the server. Only a
            // successful whole-value read switches the stream to the in-memory buffer.
            if (_stream == null)
            {
                var bytes = Array.Empty<byte>();

                // A request is never larger than the current chunk size, even if the caller's
                // buffer is bigger.
                count = Math.Min(count, _chunkSize);

                // NOTE: Do an initial read to initialize the stream.
                if (_offset == 0)
                {
                    // The whole value is tried only at offset 0. After a seek away from 0, reads
                    // go straight to index-ranged chunks.
                    bytes = this.Read();
                }

                // NOTE: If no byte were returned, try to read directly to initialize
                // the stream.
                if (bytes.Length == 0)
                {
                    // Chunked read. The offset moves forward by the number of bytes received, so 0
                    // bytes means the end of the value.
                    bytes = this.Read(count);
                    _offset += bytes.Length;
                }
                else
                {
                    _stream = new MemoryStream(bytes);
                    // The part handed to the caller is skipped, so the next Read continues
                    // after it.
                    _stream.Seek(Math.Min(count, bytes.Length), SeekOrigin.Begin);
                    _offset += bytes.Length;
                }

                // No more than count bytes are copied, so the write stays within the caller's
                // range.
                var copied = Math.Min(count, bytes.Length);
                Array.Copy(bytes, 0, buffer, offset, copied);

                return copied;
            }

            return _stream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Sets the position within the current stream.
        /// </summary>
        /// <param name="offset">
        /// A byte offset relative to the <paramref name="origin"/> parameter.
        /// </param>
        /// <param name="origin">
        /// A value of type <see cref="SeekOrigin"/> indicating the reference
        /// point used to obtain the new position.
        /// </param>
        /// <returns>
        /// The new position within the current stream.
        /// </returns>
        /// <exception cref="ObjectDisposedException">Methods were called after the stream was closed.</exception>
        /// <exception cref="NotSupportedException">The stream does not support seeking.</exception>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (_closed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (CanSeek == false)
            {
                throw new NotSupportedException("The stream does not support seeking.");
            }

            switch (origin)
            {
                case SeekOrigin.Begin:
                    // A negative offset from Begin leaves the position where it is.
                    if (offset >= 0)
                    {
                        Position = offset;
                    }

                    break;

                case SeekOrigin.Current:
                    Position += offset;
                    break;

                case SeekOrigin.End:
                    throw new NotSupportedException(
                        "Seeking using SeekOrigin.End is not supported.");
            }

            return Position;
        }

        /// <summary>
        /// Sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        /// <exception cref="ObjectDisposedException">Methods were called after the stream was closed.</exception>
        /// <exception cref="NotSupportedException">The stream does not support seeking.</exception>
        public override void SetLength(long value)
        {
            if (_closed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (CanSeek == false || CanWrite == false)
            {
                throw new NotSupportedException("The stream does not support both seeking and writing.");
            }

            var currentLength = Length;
            if (value < currentLength)
            {
                Position = value;
                var buffer = new byte[0];

                Write(buffer, 0, buffer.Length);
            }
            else if (value > currentLength)
            {
                Position = currentLength;
                var buffer = new byte[value - currentLength];

                Write(buffer, 0, buffer.Length);
            }
            else
            {
                Position = value;
            }
        }

        /// <summary>
        /// Writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <exception cref="ObjectDisposedException">Methods were called after the stream was closed.</exception>
        /// <exception cref="NotSupportedException">The stream does not support writing.</exception>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_closed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            ArgumentGuard.ThrowIfNullDeep(buffer, nameof(buffer), false);
            ArgumentGuard.ThrowIfOutOfRange(offset, nameof(offset), 0, int.MaxValue);
            ArgumentGuard.ThrowIfOutOfRange(count, nameof(count), 0, int.MaxValue);

            if (offset + count > buffer.Length)
            {
                throw new ArgumentException(
                    "The sum of offset and count is larger than the buffer length.");
            }

            if (CanWrite == false)
            {
                throw new NotSupportedException(
                    "The stream does not support writing in its current implementation.");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Lazily reads and caches the AccessLevel attribute. Any failed read is cached as the
        /// default value.
        /// </summary>
        private OpcAccessLevel GetAccessLevel()
        {
            if (_accessLevel.HasValue == false)
            {
                _accessLevel = ReadNodeAttribute<OpcAccessLevel>(OpcAttribute.AccessLevel);
            }

            return _accessLevel.GetValueOrDefault();
        }

        private byte[] Read()
        {
            // NOTE: Reads the chunk without any special offset.
            return Read(0, 0).bytes;
        }

        /// <summary>
        /// Uses an attribute already loaded on the node when it has one, and otherwise reads it
        /// from the server. A null or bad value gives default(T).
        /// </summary>
        private T ReadNodeAttribute<T>(OpcAttribute identifier)
        {
            OpcValue value = null;

            var node = Node;
            var returnValue = default(T);

            var attributes = node.EnsureAttributes();
            if (attributes != null)
            {
                var attribute = attributes
                    .Where(a => a.Identifier == identifier)
                    .FirstOrDefault();
                if (attribute != null)
                {
                    value = attribute.Value;
                }
            }

            if (value == null)
            {
                value = node.Context.Client.ReadNode(node.NodeId, identifier);
            }

            if (value == null || value.Status.IsBad)
            {
                return returnValue;
            }

            return value.As(returnValue);
        }

        /// <summary>
        /// Reads the chunk [_offset, _offset + chunkSize - 1] and shrinks chunkSize eightfold on each
        /// BadEncodingLimitsExceeded. For example, 65536 becomes 8192, then 1024, then 128, and at
        /// 128 or below it throws.
        /// </summary>
        private byte[] Read(int chunkSize)
        {
            // Initialize a variable to catch a potential service error.
            uint statusCode = 0;

            byte[] bytes = null;

            // Read OPC value chunk-wise until finished.
            do
            {
                (statusCode, bytes) = Read(_offset, _offset + chunkSize - 1);
                // NOTE: An empty or invalid index range ends the reading.
                if (statusCode == Opc.Ua.StatusCodes.BadIndexRangeNoData || statusCode == Opc.Ua.StatusCodes.BadIndexRangeInvalid)
                {
                    // The range lies past the end of the value, so the loop stops and the empty
                    // byte array ends the stream.
                    break;
                }

                // Check whether the chunk size fits or needs to be reduced.
                if (statusCode == Opc.Ua.StatusCodes.Good)
                {
                    _chunkSize = chunkSize;
                    _chunkSizeReconfigured = true;

                    var client = Node.Context.Client;
                    var transport = client.Transport;

                    // Stores the size that worked on the transport so the constructor of later
                    // streams starts from it.
                    transport.SetExtraLifetime(chunkSize);
                }
                else if (statusCode == Opc.Ua.StatusCodes.BadEncodingLimitsExceeded)
                {
                    _chunkSizeReconfigured = false;

                    var client = Node.Context.Client;
                    var transport = client.Transport;

                    // This stream falls back to the transport or quota limit for its later reads.
                    _chunkSize = transport.MaxByteStringLength ?? client.Configuration.TransportQuotas.MaxByteStringLength;

                    // Clears the stored size so that later streams do not start from a value known
                    // to fail.
                    transport.SetExtraLifetime(null);

                    // Retry with a smaller chunk size.
                    statusCode = Opc.Ua.StatusCodes.Good;
                }

                // After Good the flag is true and shrinking is skipped. Only the encoding-limit
                // retry reaches the division.
                if (_chunkSizeReconfigured == false)
                {
                    // Calculate the next chunk size after the service error.
                    chunkSize /= 8;

                    if (chunkSize <= 128)
                    {
                        throw new OpcException(Node.Context.Client.SystemContext,
                            OpcStatusCode.BadEncodingLimitsExceeded);
                    }
                }

                // Any other bad status, such as access denied, is raised at once instead of being
                // retried.
                if (StatusCode.IsBad(statusCode))
                {
                    throw new OpcException(Node.Context.Client.SystemContext, (OpcResult)statusCode);
                }
            }
            while (_chunkSizeReconfigured == false);

            return bytes ?? System.Array.Empty<byte>();
        }

        /// <summary>
        /// Builds an index range for the value array. For example, (0, 99) requests the range
        /// "0:99". When both indexes are 0, the whole value is requested.
        /// </summary>
        private (uint statusCode, byte[] bytes) Read(int beginIndex, int endIndex)
        {
            // Initialize a variable to catch a potential service error.
            uint statusCode = 0;

            DataValue data = null;
            DataValueCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // Check whether the whole node array will be read.
            if (beginIndex == 0 && endIndex == 0)
            {
                // Read the whole array.
                _readValueId.IndexRange = null;
            }
            else
            {
                // Read an array chunk.
                _readValueId.IndexRange = new NumericRange(beginIndex, endIndex).ToString();
            }

            try
            {
                // maxAge 0 asks the server for the current value, and no timestamps are requested
                // because only the bytes are used.
                Node.Context.Client.GetSession().Read(
                    requestHeader: null,
                    maxAge: 0,
                    timestampsToReturn: Opc.Ua.TimestampsToReturn.Neither,
                    nodesToRead: _readValues,
                    out results,
                    out diagnosticInfos);

                ClientBase.ValidateResponse(results, _readValues);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, _readValues);

                data = results.FirstOrDefault();
            }
            // NOTE: Catching the service exception for statuscode (array) evaluation.
            catch (ServiceResultException exception)
            {
                // Service faults become status codes so that Read(int) can tell the encoding-limit
                // and index-range errors apart from other errors.
                statusCode = exception.Result.Code;
            }

            if (statusCode == Opc.Ua.StatusCodes.Good)
            {
                if (data == null)
                {
                    // A response with no results counts as a generic bad status.
                    statusCode = Opc.Ua.StatusCodes.Bad;
                }
                else
                {
                    statusCode = data.StatusCode.Code;
                }
            }

            // Try to find a byte[].
            var bytes = (data?.Value as byte[]) ?? System.Array.Empty<byte>();

            return (statusCode, bytes);
        }

        #endregion Private Methods
    }
}
