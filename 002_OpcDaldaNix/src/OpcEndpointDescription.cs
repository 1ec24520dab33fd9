/*
 * Wraps a native endpoint description and derives the server application description, the server
 * certificate and a security policy from it once, at construction. Its URL strings are exposed as
 * parsed Uri values. The certificate is owned by this instance and released by Dispose.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// OPC UA endpoint description determines the application security policy at the particular endpoint.
	/// </summary>
	/// <seealso cref="System.IDisposable"/>
	[System.Diagnostics.DebuggerDisplay( "Url = {Url}, Policy.Uri = {Policy.Uri}" )]
	public class OpcEndpointDescription : IDisposable, IOpcContainer<EndpointDescription>, IOpcContainer
	{
		#region Private Fields

		EndpointDescription content;
		OpcSecurityPolicy policy;
		OpcApplicationDescription server;
		X509Certificate2 serverCertificate;

		#endregion

		#region Constructors

		internal OpcEndpointDescription( EndpointDescription content ) {
			ArgumentGuard.NotDefault( content, nameof( content ), false );

			this.content = content;

			// Server stays null when the native description has none.
			if ( this.content.Server != null ) {
				this.server = new OpcApplicationDescription( content.Server );
			}

			// A null or zero-length certificate blob leaves ServerCertificate null instead of
			// being parsed.
			if ( this.content.ServerCertificate != null && this.content.ServerCertificate.Length > 0 ) {
				this.serverCertificate = OpcCertificateManager.GetCertificateFromRawData( this.content.ServerCertificate );
			}

			// The policy is built from a fresh native server policy that holds only the mode and
			// policy URI copied from the endpoint.
			ServerSecurityPolicy nativeSecurityPolicy = new ServerSecurityPolicy();
			nativeSecurityPolicy.SecurityMode = content.SecurityMode;
			nativeSecurityPolicy.SecurityPolicyUri = content.SecurityPolicyUri;

			this.policy = new OpcSecurityPolicy( nativeSecurityPolicy );
		}

		#endregion

		#region Public Properties

		EndpointDescription IOpcContainer<EndpointDescription>.Content {
			get {
				return this.content;
			}
		}

		object IOpcContainer.Content {
			get {
				return this.content;
			}
		}

		public OpcSecurityPolicy Policy {
			get {
				return this.policy;
			}
		}

		public Uri ProxyUrl {
			get {
				return this.content.ProxyUrl;
			}
		}

		public OpcApplicationDescription Server {
			get {
				return this.server;
			}
		}

		public X509Certificate2 ServerCertificate {
			get {
				return this.serverCertificate;
			}
		}

		public Uri TransportProfileUri {
			get {
				var uriString = this.content.TransportProfileUri;
				// Relative or malformed strings give null rather than throwing.
				if ( Uri.TryCreate( uriString, UriKind.Absolute, out Uri uri ) ) {
					return uri;
				}
				return null;
			}
		}

		public Uri Url {
			get {
				var uriString = this.content.EndpointUrl;
				if ( Uri.TryCreate( uriString, UriKind.Absolute, out Uri uri ) ) {
					return uri;
				}
				return null;
			}
		}

		#endregion

		#region Methods

		public void Dispose() {
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing ) {
			if ( disposing ) {
				// Only the certificate created in the constructor is disposed; the wrapped content
				// is left untouched.
				this.serverCertificate?.Dispose();
			}
		}

		#endregion
	}
}
