/*
 * Wraps one library value with its status and timestamps. The value and timestamp accessors
 * forward to the inner value, while the Status wrapper is built once in the constructor.
 */
using System;

namespace Opc.DaldaNix.Client.LabView
{
    public class OpcValue
    {
        private readonly Opc.DaldaNix.OpcValue _inner;
        private readonly OpcStatus _status;

        /// <summary>
        /// The parameterless form wraps an inner value holding null.
        /// </summary>
        public OpcValue() : this(new Opc.DaldaNix.OpcValue(null))
        {
        }

        internal OpcValue(Opc.DaldaNix.OpcValue inner)
        {
            Guard.ValidateNotNull(inner, nameof(inner), false);
            _inner = inner;
            _status = new OpcStatus(_inner.Status);
        }

        public ushort ServerPicoseconds
        {
            get => _inner.ServerPicoseconds;
            set => _inner.ServerPicoseconds = value;
        }

        public DateTime? ServerTimestamp
        {
            get => _inner.ServerTimestamp;
            set => _inner.ServerTimestamp = value;
        }

        public ushort SourcePicoseconds
        {
            get => _inner.SourcePicoseconds;
            set => _inner.SourcePicoseconds = value;
        }

        public DateTime? SourceTimestamp
        {
            get => _inner.SourceTimestamp;
            set => _inner.SourceTimestamp = value;
        }

        public object? Value
        {
            // A ByteString is handed out as byte[] so callers get a plain array. The setter stores
            // whatever it is given, with no conversion back.
            get => _inner.Value is ByteString bytes ? (byte[])bytes : _inner.Value;
            set => _inner.Value = value;
        }

        public OpcStatus Status => _status;
    }
}
