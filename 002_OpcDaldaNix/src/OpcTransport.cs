using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents various transport sources.
	/// </summary>
	public class OpcTransport
	{
		#region Constants

		/// <summary>
		/// The default channel lifetime (in milliseconds).
		/// </summary>
		public const Int32 DefaultChannelLifetime = 600000;

		/// <summary>
		/// The default maximum array length.
		/// </summary>
		public const Int32 DefaultMaxArrayLength = 65535;

		/// <summary>
		/// The default maximum buffer size.
		/// </summary>
		public const Int32 DefaultMaxBufferSize = 65535;

		/// <summary>
		/// The default maximum byte string length.
		/// </summary>
		public const Int32 DefaultMaxByteStringLength = 5242880;

		/// <summary>
		/// The default maximum message size.
		/// </summary>
		public const Int32 DefaultMaxMessageSize = 10485760;

		/// <summary>
		/// The default maximum string length.
		/// </summary>
		public const Int32 DefaultMaxStringLength = 65535;

		/// <summary>
		/// The default operation timeout (in milliseconds).
		/// </summary>
		public const Int32 DefaultOperationTimeout = 120000;

		/// <summary>
		/// The default security token lifetime (in milliseconds).
		/// </summary>
		public const Int32 DefaultSecurityTokenLifetime = 3600000;

		#endregion
		#region Private Fields

		/// <summary>
		/// The application instance whose configuration quotas take precedence over the local
		/// backing fields once present.
		/// </summary>
		private readonly IOpcApplicationInstance instance;
		/// <summary>
		/// Each backing field is null while its property equals the default, so only non-default
		/// values are held locally.
		/// </summary>
		private Int32? channelLifetimeBackingField;
		private Int32? maxArrayLengthBackingField;
		private Int32? maxBufferSizeBackingField;
		private Int32? maxByteStringLengthBackingField;
		private Int32? maxMessageSizeBackingField;
		private Int32? maxStringLengthBackingField;
		private Int32? operationTimeoutBackingField;
		private Int32? securityTokenLifetimeBackingField;
		/// <summary>
		/// Not touched by Reset or CopyTo; it is only read and written through the transient value
		/// accessors.
		/// </summary>
		private Int32? minSupportedMessageChunkSizeBackingField;

		#endregion
		#region Constructors

		internal OpcTransport(IOpcApplicationInstance instance)
		{
			// Fails here rather than later, because every property getter and setter dereferences
			// the instance.
			ArgumentGuard.CheckNotNull(instance, "instance", false);
			this.instance = instance;
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// Gets or sets the channel lifetime in milliseconds.
		/// </summary>
		/// <value>
		/// The channel lifetime in milliseconds.
		/// </value>
		public Int32? ChannelLifetime
		{
			get => Get(channelLifetimeBackingField, q => q.ChannelLifetime);
			// Assigning null writes the default to the quotas and clears the local value.
			set => Set( ref channelLifetimeBackingField, value, DefaultChannelLifetime, (q,v) => q.ChannelLifetime = v );
		}

		/// <summary>
		/// Gets or sets the maximum length of the array.
		/// </summary>
		/// <value>
		/// The maximum length of the array.
		/// </value>
		public Int32? MaxArrayLength
		{
			get => Get(maxArrayLengthBackingField, q => q.MaxArrayLength);
			set => Set( ref maxArrayLengthBackingField, value, DefaultMaxArrayLength, (q,v) => q.MaxArrayLength = v );
		}

		/// <summary>
		/// Gets or sets the maximum size of a buffer in a message.
		/// </summary>
		/// <value>
		/// The maximum size of a buffer in a message.
		/// </value>
		public Int32? MaxBufferSize
		{
			get => Get(maxBufferSizeBackingField, q => q.MaxBufferSize);
			set => Set( ref maxBufferSizeBackingField, value, DefaultMaxBufferSize, (q,v) => q.MaxBufferSize = v );
		}

		/// <summary>
		/// Gets or sets the maximum length of the byte string.
		/// </summary>
		/// <value>
		/// The maximum length of the byte string.
		/// </value>
		public Int32? MaxByteStringLength
		{
			get => Get(maxByteStringLengthBackingField, q => q.MaxByteStringLength);
			set => Set( ref maxByteStringLengthBackingField, value, DefaultMaxByteStringLength, (q,v) => q.MaxByteStringLength = v );
		}

		/// <summary>
		/// Gets or sets the maximum size of a message.
		/// </summary>
		/// <value>
		/// The maximum size of a message.
		/// </value>
		public Int32? MaxMessageSize
		{
			get => Get(maxMessageSizeBackingField, q => q.MaxMessageSize);
			set => Set( ref maxMessageSizeBackingField, value, DefaultMaxMessageSize, (q,v) => q.MaxMessageSize = v );
		}

		/// <summary>
		/// Gets or sets the maximum length of the string.
		/// </summary>
		/// <value>
		/// The maximum length of the string.
		/// </value>
		public Int32? MaxStringLength
		{
			get => Get(maxStringLengthBackingField, q => q.MaxStringLength);
			set => Set( ref maxStringLengthBackingField, value, DefaultMaxStringLength, (q,v) => q.MaxStringLength = v );
		}

		/// <summary>
		/// Gets or sets the operation timeout in milliseconds.
		/// </summary>
		/// <value>
		/// The operation timeout in milliseconds.
		/// </value>
		public Int32? OperationTimeout
		{
			get => Get(operationTimeoutBackingField, q => q.OperationTimeout);
			set => Set( ref operationTimeoutBackingField, value, DefaultOperationTimeout, (q,v) => q.OperationTimeout = v );
		}

		/// <summary>
		/// Gets or sets the security token lifetime in milliseconds.
		/// </summary>
		/// <value>
		/// The security token lifetime in milliseconds.
		/// </value>
		public Int32? SecurityTokenLifetime
		{
			get => Get( securityTokenLifetimeBackingField, q => q.SecurityTokenLifetime );
			set => Set( ref securityTokenLifetimeBackingField, value, DefaultSecurityTokenLifetime, (q, v) => q.SecurityTokenLifetime = v );
		}

		#endregion
		#region Internal Methods

		/// <summary>
		/// Exposes the min supported message chunk size, which has no public property and no
		/// default.
		/// </summary>
		internal Int32? GetTransientValue()
		{
			return minSupportedMessageChunkSizeBackingField;
		}

		internal void SetTransientValue( Int32? value )
		{
			minSupportedMessageChunkSizeBackingField = value;
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Resets to defaults.
		/// </summary>
		public void Reset()
		{
			// Each assignment stores the default in the quotas, if present, and clears the
			// matching backing field.
			ChannelLifetime = DefaultChannelLifetime;
			MaxArrayLength = DefaultMaxArrayLength;
			MaxBufferSize = DefaultMaxBufferSize;
			MaxByteStringLength = DefaultMaxByteStringLength;
			MaxMessageSize = DefaultMaxMessageSize;
			MaxStringLength = DefaultMaxStringLength;
			OperationTimeout = DefaultOperationTimeout;
			SecurityTokenLifetime = DefaultSecurityTokenLifetime;
		}

		/// <summary>
		/// A null target is ignored. Values come from the getters, so the configured quotas are
		/// copied when present, not the backing fields.
		/// </summary>
		internal void CopyTo( OpcTransport target )
		{
			if (target != null)
			{
				target.ChannelLifetime = ChannelLifetime;
				target.MaxArrayLength = MaxArrayLength;
				target.MaxBufferSize = MaxBufferSize;
				target.MaxByteStringLength = MaxByteStringLength;
				target.MaxMessageSize = MaxMessageSize;
				target.MaxStringLength = MaxStringLength;
				target.OperationTimeout = OperationTimeout;
				target.SecurityTokenLifetime = SecurityTokenLifetime;
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Once the configuration has quotas they are the single source, and the backing field is
		/// ignored even if it holds a value.
		/// </summary>
		private Int32? Get( Int32? backingField, Func<TransportQuotas, Int32> getter )
		{
			var quotas = instance.Configuration?.TransportQuotas;
			// Without a configuration the locally held value, possibly null, stands for the
			// setting.
			if (quotas == null) return backingField;

			return getter( quotas );
		}

		private void Set( ref Int32? backingField, Int32? value, Int32 defaultValue, Action<TransportQuotas, Int32> setter )
		{
			var quotas = instance.Configuration?.TransportQuotas;

			if (quotas != null)
			{
				// Quotas take a plain integer, so null is written as the default, e.g. a null
				// MaxBufferSize becomes 65535.
				setter( quotas, value ?? defaultValue );
			}

			// A value equal to the default is stored as null, so a later getter without quotas
			// yields null rather than the number.
			if ((value != null) && value.Value.Equals( defaultValue ))
			{
				backingField = null;
			}
			else
			{
				backingField = value;
			}
		}

		#endregion
	}
}
