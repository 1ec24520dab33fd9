using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Allows read accesses to a specified node by using stream operations.
    ///     To write a value into a node use <see cref="OpcClient.WriteNode(OpcNodeId,OpcValue)" /> instead.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         Note that write accesses are not allowed by the OPC UA specification.
    ///         Therefore, no <see cref="OpcNodeStream.Write" /> operations are supported.
    ///     </para>
    /// </remarks>
    public class OpcNodeStream : Stream
    {
        #region Fields

        /// <summary>
        /// Request objects for the Value attribute are built once and reused; each read only
        /// rewrites the IndexRange on this shared instance, so concurrent reads on one stream would
        /// overwrite each other's range.
        /// </summary>
        private readonly ReadValueId _readValueId;
        private readonly ReadValueIdCollection _readValueIds;
        /// <summary>
        /// The write request objects are built alongside the read ones, but Write never sends them
        /// because CanWrite is always false.
        /// </summary>
        private readonly WriteValue _writeValue;
        private readonly WriteValueCollection _writeValues;

        /// <summary>
        /// Cached once GetAccessLevel first runs and then never refreshed, so a change on the
        /// server is not seen while this stream lives.
        /// </summary>
        private OpcAccessLevel? _accessLevel;
        /// <summary>
        /// Upper bound for the byte count of one ranged read; it is lowered to the last request
        /// size that succeeded, or set to zero once the server reports an encoding limit.
        /// </summary>
        private int _maxByteStringLength;
        /// <summary>
        /// Set only after a ranged read comes back Good; until then ReadUnlimitedNodeStream keeps
        /// shrinking the chunk size and retrying.
        /// </summary>
        private bool _unlimitedCapabilityKnown;

        private bool _disposed;

        /// <summary>
        /// Position used while nothing is buffered, which means either before the first read or
        /// while reading in ranged chunks.
        /// </summary>
        private int _outgoingPosition;
        /// <summary>
        /// Holds the whole value when one read without a range returned data; after that, Position
        /// and Read are answered from this buffer and no more server calls are made.
        /// </summary>
        private MemoryStream _outgoingStream;

        #endregion

        #region Construction

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcNodeStream" /> class.
        /// </summary>
        /// <param name="node">
        ///     The target node that should be accessed using stream operations.
        /// </param>
        public OpcNodeStream(OpcVariableNodeInfo node)
        {
            // The other constructors funnel into this one, so this is the one null check for every
            // entry path.
            ArgumentGuard.ArgumentNotNull(node, nameof(node));

            Node = node;

            OpcClient opcClient = node.Context.Client;

            OpcTransport transport = opcClient.Transport;
            TransportQuotas quotas = opcClient.Configuration.TransportQuotas;

            // The chunk size learned by an earlier stream on the same transport wins, then the
            // transport's limit, then the configured quota, so each new stream does not have to
            // probe again.
            _maxByteStringLength = transport.GetTransientValue()
                                   ?? transport.MaxByteStringLength
                                   ?? quotas.MaxByteStringLength;

            _readValueId = new ReadValueId
            {
                NodeId = node.NodeId?.Content,
                AttributeId = Attributes.Value
            };

            _readValueIds = new ReadValueIdCollection(1)
            {
                _readValueId
            };

            _writeValue = new WriteValue
            {
                NodeId = node.NodeId?.Content,
                AttributeId = Attributes.Value
            };

            _writeValues = new WriteValueCollection(1)
            {
                _writeValue
            };
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcNodeStream" /> class.
        /// </summary>
        /// <param name="context">
        ///     The access context of the target node that should be accessed using
        ///     stream operations.
        /// </param>
        public OpcNodeStream(OpcNodeAccessContext context)
            : this(OpcNodeStream.ResolveNode(context))
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcNodeStream" /> class.
        /// </summary>
        /// <param name="client">
        ///     The client that connects the server to which the target node belongs.
        /// </param>
        /// <param name="nodeId">
        ///     The identifier of the node that should be accessed using
        ///     stream operations.
        /// </param>
        public OpcNodeStream(OpcClient client, OpcNodeId nodeId)
            : this(new OpcNodeAccessContext(client, nodeId))
        {
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating whether the current stream supports
        ///     reading.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the stream supports reading; otherwise,
        ///     <c>false</c>.
        /// </value>
        public override bool CanRead
        {
            get
            {
                if (_disposed)
                    return false;

                // Reading the access level can make a server call on first use, so even a simple
                // CanRead check may hit the network.
                OpcAccessLevel accessLevel = GetAccessLevel();

                // Only the CurrentRead bit counts; history or write bits alone do not make the
                // stream readable.
                return (accessLevel & OpcAccessLevel.CurrentRead) == OpcAccessLevel.CurrentRead;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the current stream supports
        ///     seeking.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the stream supports seeking; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        ///     <para>
        ///         <see cref="CanSeek" /> returns the same value as <see cref="CanRead" />.
        ///     </para>
        /// </remarks>
        public override bool CanSeek => CanRead;

        /// <summary>
        ///     Gets a value indicating whether the current stream supports
        ///     writing.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the stream supports writing; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        ///     <para>
        ///         Write accesses are not allowed by the OPC UA specification.
        ///         Therefore, <see cref="OpcNodeStream.CanWrite" /> always returns <c>false</c>.
        ///     </para>
        /// </remarks>
        public override bool CanWrite => false;

        /// <summary>
        ///     Gets the length in bytes of the stream.
        /// </summary>
        /// <value>
        ///     A long value representing the length of the stream in bytes.
        /// </value>
        /// <remarks>
        ///     <para>
        ///         Getting the length of node streams is not supported.
        ///         Therefore, this operation will fail each time.
        ///     </para>
        /// </remarks>
        public override long Length
        {
            get
            {
                if (_disposed)
                    throw new ObjectDisposedException(GetType().Name);

                throw new NotSupportedException();
            }
        }

        /// <inheritdoc cref="OpcNodeStream" />
        public OpcVariableNodeInfo Node { get; }

        /// <summary>
        ///     Gets or sets the position within the current stream.
        /// </summary>
        /// <value>
        ///     A long value representing the position within the current stream.
        /// </value>
        /// <exception cref="ObjectDisposedException">
        ///     Cannot access the stream after it has been closed.
        /// </exception>
        public override long Position
        {
            get
            {
                if (_disposed)
                    throw new ObjectDisposedException(GetType().Name);

                // Until the full value is buffered, the position is only this counter of bytes
                // already returned.
                if (_outgoingStream == null)
                    return _outgoingPosition;

                return _outgoingStream.Position;
            }
            set
            {
                if (_disposed)
                    throw new ObjectDisposedException(GetType().Name);

                if (_outgoingStream != null)
                {
                    _outgoingStream.Position = value;
                }
                else
                {
                    // The cast truncates values above int.MaxValue; the counter is an int because
                    // it goes into a NumericRange built from ints.
                    _outgoingPosition = (int)value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Browses the node so the stream gets variable node info; an unknown id raises
        /// BadNodeIdInvalid and any node that is not a variable raises BadNodeClassInvalid.
        /// </summary>
        private static OpcVariableNodeInfo ResolveNode(OpcNodeAccessContext context)
        {
            ArgumentGuard.ArgumentNotNull(context, nameof(context));

            OpcClient client = context.Client;
            OpcContext systemContext = client.SystemContext;

            OpcNodeInfo opcNodeInfo = client.BrowseNode(context.NodeId);
            if (opcNodeInfo == null)
                throw new OpcException(systemContext, OpcStatusCode.BadNodeIdInvalid);

            if (opcNodeInfo is OpcVariableNodeInfo opcVariableNodeInfo)
                return opcVariableNodeInfo;

            throw new OpcException(systemContext, OpcStatusCode.BadNodeClassInvalid);
        }

        /// <summary>
        ///     Closes the current stream and releases any resources (such as sockets and file
        ///     handles) associated with the current stream.
        /// </summary>
        public sealed override void Close()
        {
            // The buffer is released before the base close, and the disposed flag is set last, so
            // CanRead still works while Close is running.
            _outgoingStream?.Dispose();
            _outgoingStream = null;

            base.Close();

            _disposed = true;
        }

        /// <summary>
        ///     Clears all buffers for this stream and causes any buffered data to be written to the
        ///     underlying device.
        /// </summary>
        public override void Flush()
        {
            // NOP
        }

        /// <summary>
        ///     Reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="buffer">
        ///     An array of bytes. When this method returns, the buffer contains the specified byte array with the values between offset
        ///     and (offset + count - 1) replaced by the bytes read from the current source.
        /// </param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the current stream. Must not be greater than
        /// <see cref="OpcTransport.MaxByteStringLength" />.</param>
        /// <returns>
        ///     The total number of bytes read into the buffer. This can be less than the number of bytes requested if that number of bytes
        ///     are not currently available, or zero if the end of the stream has been reached.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">
        ///     The sum of offset and count is larger than the buffer length.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     buffer is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     offset or count is negative.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        ///     Cannot access the stream after it has been closed.
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     The current stream instance does not support reading.
        /// </exception>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().Name);

            ArgumentGuard.ArgumentNotNull(buffer, nameof(buffer));
            ArgumentGuard.ArgumentInRange(offset, nameof(offset), 0, int.MaxValue);
            ArgumentGuard.ArgumentInRange(count, nameof(count), 0, int.MaxValue);

            // With very large offset and count the addition can overflow into a negative number
            // and pass this check.
            if ((offset + count) > buffer.Length)
                throw new ArgumentException(Resources.ReadBufferOutOfRangeException);

            if (!CanRead)
                throw new NotSupportedException(Resources.ReadNodeActionNotSupportedException);

            if (_outgoingStream == null)
            {
                byte[] data = Array.Empty<byte>();

                // A read of the whole value without a range is tried only at position 0; once the
                // stream has moved forward, only ranged reads are used.
                if (_outgoingPosition == 0)
                {
                    data = GetNodeByteStringOptimized();
                }

                // Getting no bytes from the full read means the value is empty or too large to
                // send in one message, so the code falls back to chunked reads.
                if (data.Length == 0)
                {
                    // The request size is capped by the learned limit; when that limit is 0, count
                    // becomes 0.
                    count = Math.Min(count, _maxByteStringLength);
                    data = ReadUnlimitedNodeStream(count);
                }
                else
                {
                    // The full value is put in a buffer; this call returns at most count bytes of
                    // it and later reads continue from the buffer.
                    _outgoingStream = new MemoryStream(data);
                    return _outgoingStream.Read(buffer, offset, count);
                }

                _outgoingPosition += data.Length;

                // The ranged read returns at most count bytes, all of which are copied.
                Array.Copy(data, 0, buffer, offset, data.Length);

                return data.Length;
            }

            return _outgoingStream.Read(buffer, offset, count);
        }

        /// <summary>
        ///     Sets the position within the current stream.
        /// </summary>
        /// <param name="offset">A byte offset relative to the origin parameter.</param>
        /// <param name="origin">A value of type SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <returns>The new position within the current stream.</returns>
        /// <exception cref="ObjectDisposedException">
        ///     Cannot access the stream after it has been closed.
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     The current stream instance does not support seeking or do not support the specified <paramref name="origin" />.
        /// </exception>
        /// <remarks>
        ///     <para>
        ///         If the origin is set to  <see cref="SeekOrigin.End" />, the logic will fail.
        ///     </para>
        /// </remarks>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().Name);

            if (!CanSeek)
                throw new NotSupportedException(Resources.SeekNodeActionNotSupportedException);

            switch (origin)
            {
                case SeekOrigin.Begin:
                {
                    // Negative offsets lie before the start of the stream and are rejected.
                    if (offset >= 0)
                    {
                        Position = offset;
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(nameof(offset));
                    }

                    break;
                }
                case SeekOrigin.Current:
                {
                    // Reads the position, adds the offset, and writes it back through the setter,
                    // so the same disposed checks and int truncation apply.
                    Position += offset;
                    break;
                }
                case SeekOrigin.End:
                {
                    throw new NotSupportedException(Resources.SeekOriginNotSupportedException);
                }
            }

            return Position;
        }

        /// <summary>
        ///     Sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        /// <exception cref="ObjectDisposedException">
        ///     Cannot access the stream after it has been closed.
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     The current stream instance does not support setting the length.
        /// </exception>
        /// <remarks>
        ///     <para>
        ///         Setting the length of node streams is not supported.
        ///         Therefore, this operation will fail each time.
        ///     </para>
        /// </remarks>
        public override void SetLength(long value)
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().Name);

            // CanWrite is always false, so this always throws; the lines after it never run.
            if (!CanSeek || !CanWrite)
                throw new NotSupportedException(Resources.SetNodeLengthActionNotSupportedException);

            long length = Length;

            if (value < length)
            {
                Position = value;
                byte[] data = Array.Empty<byte>();
                Write(data, 0, data.Length);
            }
            else if (value > length)
            {
                Position = length;
                byte[] data = new byte[value - length];
                Write(data, 0, data.Length);
            }
            else
            {
                Position = value;
            }
        }

        /// <summary>
        ///     Writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        /// <param name="buffer">
        ///     An array of bytes.
        ///     This method copies count bytes from buffer to the current stream.
        /// </param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <availability>
        ///     Client/Subscriber
        /// </availability>
        /// <exception cref="ObjectDisposedException">
        ///     Cannot access the stream after it has been closed.
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     Writing data is not supported by the stream.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     buffer is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The sum of offset and count is larger than the buffer length.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The offset or count is negative.
        /// </exception>
        /// <remarks>
        ///     <para>
        ///         Write accesses are not allowed using client-subscriber OPC UA servers.
        ///     </para>
        /// </remarks>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().Name);

            ArgumentGuard.ArgumentNotNull(buffer, nameof(buffer));
            ArgumentGuard.ArgumentInRange(offset, nameof(offset), 0, int.MaxValue);
            ArgumentGuard.ArgumentInRange(count, nameof(count), 0, int.MaxValue);

            if ((offset + count) > buffer.Length)
                throw new ArgumentException(Resources.ReadBufferOutOfRangeException);

            if (!CanWrite)
                throw new NotSupportedException(Resources.WriteNodeActionNotSupportedException);
        }

        /// <summary>
        /// Asks for the access level lazily so that building the stream does not need a round trip
        /// to the server.
        /// </summary>
        private OpcAccessLevel GetAccessLevel()
        {
            if (!_accessLevel.HasValue)
            {
                _accessLevel = GetAttribute<OpcAccessLevel>(OpcAttribute.AccessLevel);
            }

            return _accessLevel.GetValueOrDefault();
        }

        /// <summary>
        /// Passing (-1, -1) tells ReadNodeRange to send no IndexRange, so the whole value is
        /// requested in one read; any failure shows up only as an empty array.
        /// </summary>
        private byte[] GetNodeByteStringOptimized()
        {
            var result = ReadNodeRange(-1, -1);

            return result.Item2;
        }

        /// <summary>
        /// Uses the attribute value the node info already holds and reads from the server only when
        /// it is missing; a null or bad result gives default(T), which for an access level means no
        /// rights.
        /// </summary>
        private T GetAttribute<T>(OpcAttribute attribute)
        {
            OpcValue opcValue = null;

            OpcNodeInfo opcNodeInfo = Node;
            IList<OpcAttributeInfo> attributes = opcNodeInfo.Attributes().ToList();
            if (attributes != null)
            {
                OpcAttributeInfo attributeInfo = attributes.Where(info => info.Identifier == attribute)
                    .FirstOrDefault();

                if (attributeInfo != null)
                {
                    opcValue = attributeInfo.Value;
                }
            }

            if (opcValue == null)
            {
                opcValue = opcNodeInfo.Context.Client
                    .ReadNode(opcNodeInfo.NodeId, attribute);
            }

            if (opcValue == null)
                return default;

            if (opcValue.Status.IsBad)
                return default;

            return opcValue.As<T>();
        }

        /// <summary>
        /// Reads one chunk starting at the current position and probes for a workable size: for
        /// example 65536 bytes failing with BadEncodingLimitsExceeded retries at 8192, then 1024,
        /// then 128, where it throws instead.
        /// </summary>
        private byte[] ReadUnlimitedNodeStream(int count)
        {
            uint statusCode = 0;
            byte[] data = null;

            do
            {
                // NumericRange bounds are inclusive, so the end is count - 1 past the start to
                // cover count bytes.
                var result = ReadNodeRange(_outgoingPosition, _outgoingPosition + count - 1);

                statusCode = result.Item1;
                data = result.Item2;

                // break when the current reading position is out of sequence range.
                if (statusCode == StatusCodes.BadIndexRangeNoData ||
                    statusCode == StatusCodes.BadIndexRangeInvalid)
                    break;

                if (statusCode == StatusCodes.Good)
                {
                    // The working size is shared through the transport so later streams on the
                    // same connection begin with it.
                    _maxByteStringLength = count;
                    _unlimitedCapabilityKnown = true;
                    Node.Context.Client.Transport.SetTransientValue(count);
                }
                else if (statusCode == StatusCodes.BadEncodingLimitsExceeded)
                {
                    _maxByteStringLength = 0;
                    _unlimitedCapabilityKnown = false;
                    Node.Context.Client.Transport.SetTransientValue(null);
                    // The status is cleared so the size check below decides between retrying and
                    // throwing, instead of the bad-status check throwing right away.
                    statusCode = StatusCodes.Good;
                }

                if (!_unlimitedCapabilityKnown)
                {
                    // A Good read never gets here with the flag false; only after an
                    // encoding-limit failure is the size divided by 8.
                    count /= 8;
                    if (count <= 128)
                        throw new OpcException(Node.Context.Client.SystemContext, OpcStatusCode.BadEncodingLimitsExceeded);
                }

                if (StatusCode.IsBad(statusCode))
                {
                    var opcStatus = (OpcResult)statusCode;
                    throw new OpcException(Node.Context.Client.SystemContext, opcStatus);
                }
            } while (!_unlimitedCapabilityKnown);

            return data ?? Array.Empty<byte>();
        }

        private (uint,byte[]) ReadNodeRange(int startIndex, int endIndex)
        {
            uint statusCode = StatusCodes.Good;
            DataValue outgoingValue = null;
            DataValueCollection outgoingValues = null;
            DiagnosticInfoCollection outgoingDiagnosticInfo = null;

            // A negative start is a marker for no range at all; (0, 0) is a request for byte 0 alone.
            if (startIndex < 0)
            {
                _readValueId.IndexRange = null;
            }
            else if (endIndex == startIndex)
            {
                // A range of one byte is written as its index alone, since "5:5" is not a valid range.
                _readValueId.IndexRange = new NumericRange(startIndex).ToString();
            }
            else
            {
                _readValueId.IndexRange = new NumericRange(startIndex, endIndex).ToString();
            }

            try
            {
                Node.Context.Client.GetSession()
                    .Read(null, 0, TimestampsToReturn.Neither, _readValueIds, out outgoingValues, out outgoingDiagnosticInfo);

                // These validations throw ServiceResultException when the response does not match
                // the request, and that is caught below like a failed service call.
                ClientBase.ValidateResponse(outgoingValues, _readValueIds);
                ClientBase.ValidateDiagnosticInfos(outgoingDiagnosticInfo, _readValueIds);

                outgoingValue = outgoingValues.FirstOrDefault();
            }
            catch (ServiceResultException exception)
            {
                // Service-level failures come back as a status code instead of an exception, so
                // the calling loop can react to encoding limits.
                statusCode = exception.Result.Code;
            }

            if (statusCode == StatusCodes.Good)
            {
                if (outgoingValue == null)
                {
                    // A Good call that returns no value is treated as Bad so callers never take an
                    // empty result for success.
                    statusCode = StatusCodes.Bad;
                }
                else
                {
                    statusCode = outgoingValue.StatusCode.Code;
                }
            }

            // A value that is not a byte array comes back as an empty array, which the stream
            // reads as no data.
            return (statusCode, outgoingValue?.Value as byte[] ?? Array.Empty<byte>());
        }

        #endregion
    }
}
