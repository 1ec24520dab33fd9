using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Contains the connection and security configuration for a server endpoint.
	/// </summary>
	[DebuggerDisplay("Url = {" + nameof(Url) + "}, Policy.Uri = {" + nameof(Policy) + "." + nameof(OpcSecurityPolicy.Uri) + "}")]
	public class OpcEndpointDescription : IOpcContainer<Opc.Ua.EndpointDescription>, IDisposable
	{
		/// <summary>
		/// Built once in the constructor. Server, certificate and policy are derived only here and
		/// do not follow later changes to content.
		/// </summary>
		private Opc.Ua.EndpointDescription content;
		private OpcSecurityPolicy policy;
		private OpcApplicationDescription server;
		private X509Certificate2 serverCertificate;

		internal OpcEndpointDescription(Opc.Ua.EndpointDescription content)
		{
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.content = content;

			// Server stays null when the description has no server.
			if (this.content.Server != null)
			{
				this.server = new OpcApplicationDescription(content.Server);
			}

			// A null or empty certificate byte array leaves ServerCertificate null, so Dispose has
			// nothing to release.
			if (this.content.ServerCertificate != null && this.content.ServerCertificate.Length > 0)
			{
				this.serverCertificate = OpcCertificateManager.LoadFromRawData(this.content.ServerCertificate);
			}

			// Only the security mode and policy URI are copied from the endpoint into a fresh
			// server policy object.
			var policyDescription = new Opc.Ua.ServerSecurityPolicy();
			{
				policyDescription.SecurityMode = content.SecurityMode;
				policyDescription.SecurityPolicyUri = content.SecurityPolicyUri;
			}

			this.policy = new OpcSecurityPolicy(policyDescription);
		}

		#region Public Properties

		Opc.Ua.EndpointDescription IOpcContainer<Opc.Ua.EndpointDescription>.Content => this.content;

		Object IOpcContainer.Content => this.content;

		/// <summary>
		///     Gets a security policy available on the endpoint.
		/// </summary>
		public OpcSecurityPolicy Policy => this.policy;

		/// <summary>
		///     Gets the address of a proxy.
		/// </summary>
		public Uri ProxyUrl => this.content.ProxyUrl;

		/// <summary>
		///     Gets the server which supports the endpoint.
		/// </summary>
		public OpcApplicationDescription Server => this.server;

		/// <summary>
		///     Gets the DER encoded X509-V3 certificate assigned to the application instance.
		/// </summary>
		public X509Certificate2 ServerCertificate => this.serverCertificate;

		/// <summary>
		///     Gets the URI that identifies a transport profile which the endpoint supports.
		///     Some well known profiles are defined in the same specification.
		///     Applications may also conform to a profile defined outside the specification.
		/// </summary>
		public Uri TransportProfileUri
		{
			get
			{
				// A relative or malformed URL string gives null instead of throwing.
				if (Uri.TryCreate(this.content.TransportProfileUri, UriKind.Absolute, out var absoluteUri))
				{
					return absoluteUri;
				}
				return null;
			}
		}

		/// <summary>
		///     Gets the address of a UA endpoint.
		/// </summary>
		public Uri Url
		{
			get
			{
				if (Uri.TryCreate(this.content.EndpointUrl, UriKind.Absolute, out var absoluteUri))
				{
					return absoluteUri;
				}
				return null;
			}
		}
		#endregion Public Properties

		#region IDisposable Members

		/// <inheritdoc/>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		///     Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		///     <code>true</code> to release both managed and unmanaged resources; <code>false</code> to
		///     release only unmanaged resources.
		/// </param>
		protected virtual void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				// This object owns the certificate it loaded, so disposing it also invalidates the
				// X509Certificate2 handed out by ServerCertificate.
				if (this.serverCertificate != null)
				{
					this.serverCertificate.Dispose();
				}
			}
		}
		#endregion IDisposable Members
	}
}
