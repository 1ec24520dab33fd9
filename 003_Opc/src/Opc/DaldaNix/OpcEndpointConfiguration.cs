using System;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Determines how the client or server uses a UA Endpoint.
	/// </summary>
	/// <remarks>
	///     <para>
	///         An endpoint defines the essential properties of a URL that tells an application
	///         how to connect to another UA application.
	///     </para>
	/// </remarks>
	/// <seealso cref="OpcEndpointDescription"/>
	public class OpcEndpointConfiguration : IOpcContainer<Opc.Ua.EndpointConfiguration>
	{
		/// <summary>
		/// Every property below reads and writes this wrapped stack object directly, so changes
		/// show up in the object exposed through Content.
		/// </summary>
		private Opc.Ua.EndpointConfiguration content;

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEndpointConfiguration"/> class.
		/// </summary>
		public OpcEndpointConfiguration()
			: this(Opc.Ua.EndpointConfiguration.Create())
		{ }

		internal OpcEndpointConfiguration(Opc.Ua.EndpointConfiguration content)
		{
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.content = content;
		}

		#region Public Properties

		/// <summary>
		///     Gets or sets the minimum time between open secure channel requests.
		/// </summary>
		/// <value>
		///     The minimum time between open secure channel requests in milliseconds.
		/// </value>
		public Int32 ChannelLifetime
		{
			// Values pass straight through to the stack object without any range checks here.
			get => this.content.ChannelLifetime;
			set => this.content.ChannelLifetime = value;
		}

		/// <summary>
		/// Returns the live wrapped object itself, so callers that change it also change this
		/// configuration.
		/// </summary>
		Opc.Ua.EndpointConfiguration IOpcContainer<Opc.Ua.EndpointConfiguration>.Content => this.content;

		Object IOpcContainer.Content => this.content;

		/// <summary>
		///     Gets or sets the maximum length of arrays that can be encoded or decoded by the stream.
		/// </summary>
		/// <value>
		///     An <code><see cref="Int32"/></code> containing the maximum length of arrays.
		/// </value>
		public Int32 MaxArrayLength
		{
			get => this.content.MaxArrayLength;
			set => this.content.MaxArrayLength = value;
		}

		/// <summary>
		///     Gets or sets the maximum size of the buffer, in bytes.
		/// </summary>
		/// <value>
		///     The maximum size in bytes of a buffer.
		/// </value>
		public Int32 MaxBufferSize
		{
			get => this.content.MaxBufferSize;
			set => this.content.MaxBufferSize = value;
		}

		/// <summary>
		///     Gets or sets the maximum length of ByteString values that can be encoded or decoded by the stream.
		/// </summary>
		/// <value>
		///     The maximum length of ByteString values that can be encoded or decoded by the stream.
		/// </value>
		public Int32 MaxByteStringLength
		{
			get => this.content.MaxByteStringLength;
			set => this.content.MaxByteStringLength = value;
		}

		/// <summary>
		///     Gets or sets maximum size, in bytes, of a UA message.
		/// </summary>
		public Int32 MaxMessageSize
		{
			get => this.content.MaxMessageSize;
			set => this.content.MaxMessageSize = value;
		}

		/// <summary>
		///     Gets or sets the maximum length of String values that can be encoded or decoded by the stream.
		/// </summary>
		/// <value>
		///     The maximum length of String values that can be encoded or decoded by the stream.
		/// </value>
		public Int32 MaxStringLength
		{
			get => this.content.MaxStringLength;
			set => this.content.MaxStringLength = value;
		}

		/// <summary>
		///     Gets or sets the timeout for operations.
		/// </summary>
		/// <value>
		///     The timeout for operations in milliseconds.
		/// </value>
		public Int32 OperationTimeout
		{
			get => this.content.OperationTimeout;
			set => this.content.OperationTimeout = value;
		}

		/// <summary>
		///     Gets or sets the Lifetime, in milliseconds, of a security token.
		/// </summary>
		/// <value>
		///     An <code><see cref="Int32"/></code> representing the lifetime, in milliseconds, of a security
		///     token.
		/// </value>
		public Int32 SecurityTokenLifetime
		{
			get => this.content.SecurityTokenLifetime; 
			set => this.content.SecurityTokenLifetime = value;
		}

		/// <summary>
		///     Gets or sets a value whether a UA Binary encoding should be used.
		/// </summary>
		public Boolean UseBinaryEncoding
		{
			get => this.content.UseBinaryEncoding; 
			set => this.content.UseBinaryEncoding = value;
		}
		#endregion

		/// <summary>
		///     Creates a new <code><see cref="OpcEndpointConfiguration"/></code> instance that is taken
		///     from the supplied <code>configuration</code>.
		/// </summary>
		/// <param name="configuration">
		///     The configuration the <code><see cref="OpcEndpointConfiguration"/></code> is taken from.
		/// </param>
		/// <returns>
		///     A new instance of <code><see cref="OpcEndpointConfiguration"/></code>.
		/// </returns>
		[CLSCompliant(false)]
		public static OpcEndpointConfiguration From(OpcApplicationConfiguration configuration)
		{
			Guard.ThrowIfNullDeep(configuration, nameof(configuration), false);

			// The explicit cast to the stack type comes before the stack's Create call, so the
			// stack settings derive the endpoint defaults.
			return new OpcEndpointConfiguration(Opc.Ua.EndpointConfiguration.Create((Opc.Ua.ApplicationConfiguration)configuration));
		}
	}
}
