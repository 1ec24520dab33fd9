/*
 * Packages the details of a failed encode for handlers of OpcTypes.EncodingFailed: the field, the
 * types, both type ids, the source instance, the message and the exception, plus the encoder
 * itself. The constructor normalizes these inputs. The encoder is kept so the output bytes and the
 * encoding stack trace are read only when a handler asks for them. GetStream caches its copy in
 * the stream field, GetData reuses that copy when it is a MemoryStream, and Dispose closes it.
 * OpcTypes.RaiseEncodingFailed disposes each instance once the handlers return.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Opc.DaldaNix
{
    public partial class OpcTypeEncodingFailedEventArgs : EventArgs, IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Opc.Ua.IEncoder encoder;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stream stream;
        private readonly object data;
        private readonly OpcEncodingType encoding;
        private readonly Exception exception;
        private readonly string fieldName;
        private readonly Type fieldType;
        private readonly object instance;
        private readonly string message;
        private readonly Type type;
        private readonly OpcNodeId typeId;
        private readonly OpcNodeId typeIdAbsolute;

        internal OpcTypeEncodingFailedEventArgs(Opc.Ua.IEncoder encoder, OpcEncodingType encoding, string fieldName, Type fieldType, object data, OpcNodeId typeId, OpcNodeId typeIdAbsolute, Type type, object instance, string message, Exception exception)
        {
            this.encoder = encoder;
            this.encoding = encoding;
            this.fieldName = fieldName;
            this.fieldType = fieldType;
            this.data = data;
            this.typeId = typeId;
            this.typeIdAbsolute = typeIdAbsolute;

            if (type != null)
            {
                // Left null when no type is given; otherwise it is mapped through
                // OpcData.ToUnwrappedType.
                this.type = OpcData.ToUnwrappedType(type);
            }

            this.instance = VariantConverter.AsObject(instance);
            this.message = message;

            // SDK service faults are rewrapped as OpcException with an empty context; any other
            // exception, or null, is stored unchanged.
            if (exception is Opc.Ua.ServiceResultException sre)
            {
                this.exception = new OpcException(OpcContext.Empty, sre);
            }
            else
            {
                this.exception = exception;
            }
        }

        public object Data => this.data;

        public OpcEncodingType Encoding => this.encoding;

        public Exception Exception => this.exception;

        public string FieldName => this.fieldName;

        public Type FieldType => this.fieldType;

        public object Instance => this.instance;

        public string Message => this.message;

        public Type Type => this.type;

        public OpcNodeId TypeId => this.typeId;

        public OpcNodeId TypeIdAbsolute => this.typeIdAbsolute;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A MemoryStream cached by GetStream is reused. Otherwise the encoder's stream is copied
        /// again on every call without caching, and a null copy yields an empty array.
        /// </summary>
        public byte[] GetData()
        {
            if (this.stream is MemoryStream ms)
            {
                return ms.ToArray();
            }

            ms = Opc.Ua.EncodingProcessorExtensions.CopyStream(this.encoder);

            if (ms == null)
            {
                return Array.Empty<byte>();
            }
            else
            {
                return ms.ToArray();
            }
        }

        public OpcEncodingStackTrace GetStackTrace()
        {
            // Captured on the first call and then cached; without an encoder the shared Empty
            // trace is used.
            if (this.stackTrace == null)
            {
                if (this.encoder == null)
                {
                    this.stackTrace = OpcEncodingStackTrace.Empty;
                }
                else
                {
                    this.stackTrace = OpcEncodingStackTrace.Capture(this.encoder);
                }
            }

            return this.stackTrace;
        }

        public Stream GetStream()
        {
            // Copied once. Stream.Null stands in for a null copy, so the field never returns to
            // null and later calls do not copy again.
            if (this.stream == null)
            {
                this.stream = Opc.Ua.EncodingProcessorExtensions.CopyStream(this.encoder);

                if (this.stream == null)
                {
                    this.stream = Stream.Null;
                }
            }

            return this.stream;
        }

        public override string ToString()
        {
            // Uses the explicit message first, then the exception's; if both are null or empty,
            // the base ToString result is returned.
            var message = this.Message ?? this.Exception?.Message;

            if (string.IsNullOrEmpty(message))
            {
                return base.ToString();
            }
            else
            {
                return message;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.stream != null)
                {
                    this.stream.Dispose();
                }
            }
        }
    }
}
