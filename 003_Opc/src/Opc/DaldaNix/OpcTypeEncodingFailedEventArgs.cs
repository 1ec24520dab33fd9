/*
 * Carries the details of an encode failure to event handlers. The constructor records the failing
 * field's name, type and value, the type ids, the target type, the instance, a message and the
 * exception, and the properties return these as stored. Byte data and the encoding stack trace are
 * read lazily from the retained encoder when GetData, GetStream or GetStackTrace is first called.
 * The stream copy made by GetStream is owned by this object and released in Dispose, so dispose it
 * once the stream is no longer needed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcTypeEncodingFailedEventArgs
        : EventArgs,
          IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IEncoder encoder;
        /// <summary>
        /// Null until GetStream copies the encoder's stream into it; Dispose releases the held
        /// copy.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stream? memoryStream;
        private readonly object? data;
        private readonly OpcEncodingType encoding;
        private readonly Exception exception;
        private readonly string? fieldName;
        private readonly Type? fieldType;
        private readonly object instance;
        private readonly string? message;
        private readonly Type? type;
        private readonly OpcNodeId? typeId;
        private readonly OpcNodeId? typeIdAbsolute;

        internal OpcTypeEncodingFailedEventArgs(IEncoder encoder,
            OpcEncodingType encoding,
            string? fieldName,
            Type? fieldType,
            object? fieldValue,
            OpcNodeId? typeId,
            OpcNodeId? typeIdAbsolute,
            Type? type,
            object? instance,
            string? message,
            Exception exception)
        {
            this.encoder = encoder;
            this.encoding = encoding;
            this.fieldName = fieldName;
            this.fieldType = fieldType;
            this.data = fieldValue;

            this.typeId = typeId;
            this.typeIdAbsolute = typeIdAbsolute;
            // The unwrapping helper runs only for a non-null type; otherwise Type stays null.
            if (type != null)
            {
                this.type = OpcData.ToUnwrappedType(type);
            }

            this.instance = instance.AsEmpty();
            this.message = message;

            // A ServiceResultException is rewrapped as an OpcException with an empty context so
            // the Exception property exposes the library's exception type; other exceptions pass
            // through unchanged.
            if (exception is ServiceResultException sre)
            {
                this.exception = new OpcException(OpcContext.Empty, sre);
            }
            else
            {
                this.exception = exception;
            }
        }

        public object? Data
        {
            get { return this.data; }
        }

        public OpcEncodingType Encoding
        {
            get { return this.encoding; }
        }

        public Exception Exception
        {
            get { return this.exception; }
        }

        public string? FieldName
        {
            get { return this.fieldName; }
        }

        public Type? FieldType
        {
            get { return this.fieldType; }
        }

        public object Instance
        {
            get { return this.instance; }
        }

        public string? Message
        {
            get { return this.message; }
        }

        public Type? Type
        {
            get { return this.type; }
        }

        public OpcNodeId? TypeId
        {
            get { return this.typeId; }
        }

        public OpcNodeId? TypeIdAbsolute
        {
            get { return this.typeIdAbsolute; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A held MemoryStream gives its bytes directly. Otherwise the encoder is asked for a fresh
        /// copy, whose bytes are returned, or an empty array when no copy is produced.
        /// </summary>
        public byte[] GetData()
        {
            if (this.memoryStream is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }

            memoryStream = this.encoder.CopyStream();

            return memoryStream?.ToArray() ?? Array.Empty<byte>();
        }

        /// <summary>
        /// Lazily built: the first call captures the trace from the encoder, or uses the empty
        /// trace when there is none, and later calls return that same trace.
        /// </summary>
        public OpcEncodingStackTrace GetStackTrace()
        {
            if (this.stackTrace is null)
            {
                if (this.encoder is null)
                {
                    this.stackTrace = OpcEncodingStackTrace.Empty;
                }
                else
                {
                    this.stackTrace = OpcEncodingStackTrace.Capture(this.encoder);
                }
            }
            return stackTrace;
        }

        /// <summary>
        /// The copy is made on the first call only; Stream.Null stands in when the encoder returns
        /// none, so callers never receive null.
        /// </summary>
        public Stream GetStream()
        {
            if (this.memoryStream is null)
            {
                this.memoryStream = this.encoder.CopyStream();

                this.memoryStream ??= Stream.Null;
            }

            return this.memoryStream;
        }

        /// <summary>
        /// The explicit message comes first, then the exception's message; if neither has text, the
        /// base string is used.
        /// </summary>
        public override string? ToString()
        {
            string? message = Message ?? Exception?.Message;

            if (string.IsNullOrEmpty(message))
            {
                return base.ToString();
            }

            return message;
        }

        /// <summary>
        /// Releases the stream copy only when called with disposing true; the false path leaves it
        /// alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.memoryStream?.Dispose();
            }
        }
    }
}
