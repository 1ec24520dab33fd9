using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides timeouts and limitations for buffers, arrays and strings.
    /// </summary>
    public class OpcTransport
    {
        /// <summary>
        /// Defaults in milliseconds or bytes: 600000 ms is 10 minutes, 120000 ms is 2 minutes,
        /// 3600000 ms is 1 hour, 10485760 bytes is 10 MiB and 5242880 bytes is 5 MiB.
        /// </summary>
        public const int DefaultChannelLifetime = 600000;
        public const int DefaultMaxArrayLength = 65535;
        public const int DefaultMaxBufferSize = 65535;
        public const int DefaultMaxByteStringLength = 5242880;
        public const int DefaultMaxMessageSize = 10485760;
        public const int DefaultMaxStringLength = 65535;
        public const int DefaultOperationTimeout = 120000;
        public const int DefaultSecurityTokenLifetime = 3600000;

        private readonly IOpcApplicationInstance owner;
        private int? channelLifetime;
        private int? maxArrayLength;
        private int? maxBufferSize;
        private int? maxByteStringLength;
        private int? maxMessageSize;
        private int? maxStringLength;
        private int? operationTimeout;
        private int? securityTokenLifetime;
        /// <summary>
        /// Kept apart from the quotas and never touched by Reset or CopyTo.
        /// </summary>
        private int? extraLifetime;

        internal OpcTransport(IOpcApplicationInstance owner)
        {
            Guard.ThrowIfNullDeep(owner, nameof(owner), false);
            this.owner = owner;
        }

        /// <summary>
        /// Gets or sets the transport channel lifetime in milliseconds.
        /// </summary>
        public int? ChannelLifetime
        {
            get { return Get(this.channelLifetime, q => q.ChannelLifetime); }
            set { Set(ref this.channelLifetime, value, DefaultChannelLifetime, (q, v) => q.ChannelLifetime = v); }
        }

        /// <summary>
        /// Gets or sets the maximum number of element for the array values.
        /// </summary>
        public int? MaxArrayLength
        {
            get { return Get(this.maxArrayLength, q => q.MaxArrayLength); }
            set { Set(ref this.maxArrayLength, value, DefaultMaxArrayLength, (q, v) => q.MaxArrayLength = v); }
        }

        /// <summary>
        /// Gets or sets the maximum size for buffers in bytes.
        /// </summary>
        public int? MaxBufferSize
        {
            get { return Get(this.maxBufferSize, q => q.MaxBufferSize); }
            set { Set(ref this.maxBufferSize, value, DefaultMaxBufferSize, (q, v) => q.MaxBufferSize = v); }
        }

        /// <summary>
        /// Gets or sets the maximum length for the byte string values.
        /// </summary>
        public int? MaxByteStringLength
        {
            get { return Get(this.maxByteStringLength, q => q.MaxByteStringLength); }
            set { Set(ref this.maxByteStringLength, value, DefaultMaxByteStringLength, (q, v) => q.MaxByteStringLength = v); }
        }

        /// <summary>
        /// Gets or sets the maximum size for messages in bytes.
        /// </summary>
        public int? MaxMessageSize
        {
            get { return Get(this.maxMessageSize, q => q.MaxMessageSize); }
            set { Set(ref this.maxMessageSize, value, DefaultMaxMessageSize, (q, v) => q.MaxMessageSize = v); }
        }

        /// <summary>
        /// Gets or set the maximum number of characters for the string values.
        /// </summary>
        public int? MaxStringLength
        {
            get { return Get(this.maxStringLength, q => q.MaxStringLength); }
            set { Set(ref this.maxStringLength, value, DefaultMaxStringLength, (q, v) => q.MaxStringLength = v); }
        }

        /// <summary>
        /// Gets or sets the timeout period in milliseconds for a single operation.
        /// </summary>
        public int? OperationTimeout
        {
            get { return Get(this.operationTimeout, q => q.OperationTimeout); }
            set { Set(ref this.operationTimeout, value, DefaultOperationTimeout, (q, v) => q.OperationTimeout = v); }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds a token may be used before it must be renewed.
        /// </summary>
        public int? SecurityTokenLifetime
        {
            get { return Get(this.securityTokenLifetime, q => q.SecurityTokenLifetime); }
            set { Set(ref this.securityTokenLifetime, value, DefaultSecurityTokenLifetime, (q, v) => q.SecurityTokenLifetime = v); }
        }

        internal int? GetExtraLifetime()
        {
            return this.extraLifetime;
        }

        internal void SetExtraLifetime(int? value)
        {
            this.extraLifetime = value;
        }

        /// <summary>
        /// Resets all values to recommended defaults.
        /// </summary>
        public void Reset()
        {
            // Each assignment goes through Set, so fields end up null and the live quotas, if
            // present, receive the defaults.
            ChannelLifetime = DefaultChannelLifetime;
            MaxArrayLength = DefaultMaxArrayLength;
            MaxBufferSize = DefaultMaxBufferSize;
            MaxByteStringLength = DefaultMaxByteStringLength;
            MaxMessageSize = DefaultMaxMessageSize;
            MaxStringLength = DefaultMaxStringLength;
            OperationTimeout = DefaultOperationTimeout;
            SecurityTokenLifetime = DefaultSecurityTokenLifetime;
        }

        internal void CopyTo(OpcTransport transport)
        {
            // A null target is ignored instead of throwing.
            if (transport is not null)
            {
                // Getters return live quota values when a configuration exists, so the copy
                // carries effective values rather than the stored overrides.
                transport.ChannelLifetime = ChannelLifetime;
                transport.MaxArrayLength = MaxArrayLength;
                transport.MaxBufferSize = MaxBufferSize;
                transport.MaxByteStringLength = MaxByteStringLength;
                transport.MaxMessageSize = MaxMessageSize;
                transport.MaxStringLength = MaxStringLength;
                transport.OperationTimeout = OperationTimeout;
                transport.SecurityTokenLifetime = SecurityTokenLifetime;
            }
        }

        /// <summary>
        /// Once the owner has transport quotas, they win over the locally stored value; the field
        /// is only a fallback before configuration exists.
        /// </summary>
        private int? Get(int? value, Func<TransportQuotas, int> getter)
        {
            var quotas = owner.Configuration?.TransportQuotas;
            if (quotas is null) return value;

            return getter(quotas);
        }

        /// <summary>
        /// Writes to the live quotas first, using the default when the value is null, then stores
        /// the local override.
        /// </summary>
        private void Set(ref int? field, int? value, int @default, Action<TransportQuotas, int> setter)
        {
            var quotas = owner.Configuration?.TransportQuotas;

            if (quotas is not null)
            {
                setter(quotas, value ?? @default);
            }

            // A value equal to the default is stored as null, so only real overrides are
            // remembered and a later default change still applies.
            if (value != null && object.Equals(value.Value, @default))
            {
                field = null;
                return;
            }

            field = value;
        }
    }
}
