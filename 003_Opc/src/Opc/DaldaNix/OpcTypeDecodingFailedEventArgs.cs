/*
 * Carries the details of a decode failure to event handlers. The constructor captures the field
 * name, field type and value, type ids, target type, instance, message and exception, and the
 * read-only properties hand them back unchanged. The raw bytes and the encoding stack trace are
 * not taken at construction; they are pulled from the retained decoder on first request through
 * GetData, GetStream and GetStackTrace. GetStream keeps its stream copy in a field, and Dispose
 * releases that copy, so a caller that reads the stream should dispose these arguments afterwards.
 */
using Opc.Ua;
using System;
using System.Diagnostics;
using System.IO;

namespace Opc.DaldaNix
{
    public partial class OpcTypeDecodingFailedEventArgs
        : EventArgs,
          IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDecoder decoder;
        /// <summary>
        /// Stays null until GetStream copies the decoder's stream into it; Dispose releases
        /// whatever it holds.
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

        internal OpcTypeDecodingFailedEventArgs(IDecoder decoder,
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
            this.decoder = decoder;
            this.encoding = encoding;
            this.fieldName = fieldName;
            this.fieldType = fieldType;
            this.data = fieldValue;

            this.typeId = typeId;
            this.typeIdAbsolute = typeIdAbsolute;
            // A null type stays null instead of being passed to the unwrapping helper.
            if (type != null)
            {
                this.type = OpcData.ToUnwrappedType(type);
            }

            this.instance = instance.AsEmpty();
            this.message = message;

            // A ServiceResultException is wrapped in an OpcException with an empty context, so
            // handlers see the library's own exception type; any other exception is kept as given.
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
        /// If the held stream is a MemoryStream, its current bytes are returned. Otherwise a new
        /// copy is taken from the decoder and its bytes are returned, or an empty array when the
        /// decoder yields no copy.
        /// </summary>
        public byte[] GetData()
        {
            if (this.memoryStream is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }

            memoryStream = this.decoder.CopyStream();

            return memoryStream?.ToArray() ?? Array.Empty<byte>();
        }

        /// <summary>
        /// The trace is captured on the first call only and reused afterwards; without a decoder it
        /// is the empty trace.
        /// </summary>
        public OpcEncodingStackTrace GetStackTrace()
        {
            if (stackTrace is null)
            {
                if (decoder is null)
                {
                    stackTrace = OpcEncodingStackTrace.Empty;
                }
                else
                {
                    stackTrace = OpcEncodingStackTrace.Capture(decoder);
                }
            }
            return stackTrace;
        }

        /// <summary>
        /// Copies the decoder's stream once and falls back to Stream.Null, so the result is never
        /// null and repeated calls return the same instance.
        /// </summary>
        public Stream GetStream()
        {
            if (this.memoryStream is null)
            {
                this.memoryStream = this.decoder.CopyStream();

                this.memoryStream ??= Stream.Null;
            }

            return this.memoryStream;
        }

        /// <summary>
        /// Message wins over the exception's message; when both are null or empty, the base text is
        /// returned instead.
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
        /// Only the held stream copy is released, and only on the disposing path; with false
        /// nothing happens here.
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
