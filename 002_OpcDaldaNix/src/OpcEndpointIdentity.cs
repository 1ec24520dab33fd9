using System;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents a OPC UA endpoint with its URL and security policy. 
	/// </summary>
	/// <seealso cref="OpcClient"/>
	/// <seealso cref="OpcEndpointIdentityReadOnlyCollection"/>
	/// <seealso cref="OpcSecurityPolicy"/>
	public class OpcEndpointIdentity
	{
		private readonly OpcSecurityPolicy policy;
		private readonly Uri url;

		/// <summary>
		/// Initializes a new instance of <see cref="OpcEndpointIdentity"/> class with the specified URL and security policy.
		/// </summary>
		/// <param name="url"><see cref="Uri"/> to the OPC UA endpoint.</param>
		/// <param name="policy">The security policy, which targets the <see cref="OpcEndpointIdentity"/>.</param>
		/// <exception cref="ArgumentNullException"><c>url</c> or <c>policy</c> is set to <c>null</c>.</exception>
		/// <exception cref="UriFormatException"><paramref name="url"/> is not a valid URI.</exception>
		/// <seealso cref="OpcClient"/>
		public OpcEndpointIdentity( String url, OpcSecurityPolicy policy ) : this( new Uri( url ), policy ) {

		}

		/// <summary>
		/// Initializes a new instance of <see cref="OpcEndpointIdentity"/> class with the specified URL and security policy.
		/// </summary>
		/// <param name="url"><see cref="Uri"/> to the OPC UA endpoint.</param>
		/// <param name="policy">The security policy, which targets the <see cref="OpcEndpointIdentity"/>.</param>
		/// <exception cref="ArgumentNullException"><c>url</c> or <c>policy</c> is set to <c>null</c>.</exception>
		/// <seealso cref="OpcClient"/>
		public OpcEndpointIdentity( Uri url, OpcSecurityPolicy policy ) {

			// Both values are required. Policy is used unchecked by ToString.
			ArgumentGuard.NotDefault( url, nameof( url ), false );
			ArgumentGuard.NotDefault( policy, nameof( policy ), false );

			this.url = url;
			this.policy = policy;
		}

		/// <summary>
		/// Gets security policy, which targets the endpoint.
		/// </summary>
		public OpcSecurityPolicy Policy {
			get { return this.policy; }
		}

		/// <summary>
		/// Gets the url of OPC UA endpoint.
		/// </summary>
		public Uri Url {
			get { return this.url; }
		}

		/// <summary>
		/// Retrieves the endpoint identity of the current secure channel.
		/// </summary>
		/// <returns>
		/// A <see cref="OpcEndpointIdentity"/> of the current secure channel, or <c>null</c> if there is none.
		/// </returns>
		public static OpcEndpointIdentity GetCurrent() {

			// Null outside a secure channel context.
			return FromChannelContext( Ua.SecureChannelContext.Current );
		}

		internal static OpcEndpointIdentity FromChannelContext( Ua.SecureChannelContext context ) {

			// A missing context or endpoint returns null rather than throwing.
			if ( context == null ) {
				return null;
			}

			Ua.EndpointDescription endpoint = context.EndpointDescription;
			if ( endpoint == null ) {
				return null;
			}

			// The description is used only to parse the URL and derive the policy.
			var narrowedEndpoint = new OpcEndpointDescription( endpoint );
			return new OpcEndpointIdentity( narrowedEndpoint.Url, narrowedEndpoint.Policy );
		}

		/// <summary>
		/// Returns the string representation of the OPC UA endpoint.
		/// </summary>
		/// <returns>
		/// A <see cref="String"/> that builds up the endpoint.
		/// </returns>
		public override String ToString() {
			// Output looks like "url (policy uri)".
			return $"{this.Url} ({this.Policy.Uri})";
		}
	}
}
