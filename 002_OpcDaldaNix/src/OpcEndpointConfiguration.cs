using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Provides a API for overriding default configuration element used to supply information
	/// about a server endpoint or client endpoint.
	/// </summary>
	public class OpcEndpointConfiguration : IOpcContainer<EndpointConfiguration>, IOpcContainer
	{
		private EndpointConfiguration content;

		/// <summary>
		/// Starts from the stack's default endpoint settings.
		/// </summary>
		public OpcEndpointConfiguration() : this( EndpointConfiguration.Create() ) {
		}

		internal OpcEndpointConfiguration( EndpointConfiguration content ) {
			ArgumentGuard.NotDefault( content, nameof( content ), false );

			this.content = content;
		}

		/// <summary>
		/// Gets or sets the channel lifetime in milliseconds.
		/// </summary>
		public Int32 ChannelLifetime {
			get {
				return this.content.ChannelLifetime;
			}
			set {
				// No validation here. Any Int32, including zero or a negative value, is passed
				// through unchanged.
				this.content.ChannelLifetime = value;
			}
		}

		/// <summary>
		/// Exposes the same wrapped instance, not a copy.
		/// </summary>
		EndpointConfiguration IOpcContainer<EndpointConfiguration>.Content {
			get {
				return this.content;
			}
		}

		object IOpcContainer.Content {
			get {
				return this.content;
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of items in a array.
		/// </summary>
		public Int32 MaxArrayLength {
			get {
				return this.content.MaxArrayLength;
			}
			set {
				this.content.MaxArrayLength = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum size of any message buffer.
		/// </summary>
		/// <remarks>
		/// Both the client and the server use this limit when allocating message buffers.
		/// </remarks>
		public Int32 MaxBufferSize {
			get {
				return this.content.MaxBufferSize;
			}
			set {
				this.content.MaxBufferSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum length of a byte string.
		/// </summary>
		public Int32 MaxByteStringLength {
			get {
				return this.content.MaxByteStringLength;
			}
			set {
				this.content.MaxByteStringLength = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum message length.
		/// </summary>
		public Int32 MaxMessageSize {
			get {
				return this.content.MaxMessageSize;
			}
			set {
				this.content.MaxMessageSize = value;
			}
		}


		/// <summary>
		/// Gets or sets the maximum number of characters in a string.
		/// </summary>
		public Int32 MaxStringLength {
			get {
				return this.content.MaxStringLength;
			}
			set {
				this.content.MaxStringLength = value;
			}
		}

		/// <summary>
		/// Gets or sets the operation timeout in milliseconds for any call across the stack.
		/// </summary>
		/// <remarks>
		/// When this timeout expires, a internal error should be returned to the client as a fault.
		/// </remarks>
		public Int32 OperationTimeout {
			get {
				return this.content.OperationTimeout;
			}
			set {
				this.content.OperationTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets the security token lifetime in milliseconds.
		/// </summary>
		/// <remarks>
		/// The security token lifetime is the maximum time a client should use a security token
		/// before requesting a new token. Servers should discard tokens immediately when they expire.
		/// </remarks>
		public Int32 SecurityTokenLifetime {
			get {
				return this.content.SecurityTokenLifetime;
			}
			set {
				this.content.SecurityTokenLifetime = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether binary encoding is used for the transport or not.
		/// </summary>
		/// <value>
		/// <c>true</c> if binary encoding used; otherwise, <c>false</c>.
		/// </value>
		public Boolean UseBinaryEncoding {
			get {
				return this.content.UseBinaryEncoding;
			}
			set {
				this.content.UseBinaryEncoding = value;
			}
		}

		/// <summary>
		/// Returns the endpoint configuration of the specified application configuration.
		/// </summary>
		/// <param name="configuration">
		/// The application configuration to return the endpoint configuration from.
		/// </param>
		/// <returns>
		/// A new endpoint configuration with the specified application configuration.
		/// </returns>
		[System.CLSCompliant( false )]
		public static OpcEndpointConfiguration From( OpcApplicationConfiguration configuration ) {
			ArgumentGuard.NotDefault( configuration, nameof( configuration ), false );

			// Each call builds a new wrapper around settings derived from the converted
			// application configuration.
			return new OpcEndpointConfiguration( EndpointConfiguration.Create(configuration) );
		}
	}
}
