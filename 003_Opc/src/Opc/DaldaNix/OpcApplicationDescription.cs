using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	///     The OPC UA application description, representing an entry of the result of discovery process query.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Name = {" + nameof(Name) + "}")]
	public class OpcApplicationDescription : IOpcContainer<ApplicationDescription>
	{
		private readonly ApplicationDescription content;
		private readonly UriCollection discoveryUrls;
		private OpcText name;


		internal OpcApplicationDescription(ApplicationDescription content)
		{
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.content = content;
			this.discoveryUrls = new UriCollection();
			// Invalid or relative discovery URLs are dropped silently, so this collection can be
			// shorter than the source list.
			foreach (String discoveryUrl in content.DiscoveryUrls)
			{
				if (Uri.TryCreate(discoveryUrl, UriKind.Absolute, out var discoveryUri))
				{
					this.discoveryUrls.Add(discoveryUri);
				}
			}
		}


		#region - Interface: IOpcContainer<ApplicationDescription> -

		ApplicationDescription IOpcContainer<ApplicationDescription>.Content =>
			this.content;

		object IOpcContainer.Content =>
			this.content;

		#endregion

		/// <summary>
		///     Gets the application discovery profile URI.
		/// </summary>
		public Uri DiscoveryProfileUri => Uri.TryCreate(this.content.DiscoveryProfileUri, UriKind.Absolute, out var uri)
			? uri
			: null;

		/// <summary>
		///     Gets the collection of discovery URLs of the OPC UA application.
		/// </summary>
		public UriCollection DiscoveryUrls
			=> this.discoveryUrls;

		/// <summary>
		///     Gets the URI of the OPC gateway server (or null).
		/// </summary>
		public Uri GatewayServerUri => Uri.TryCreate(this.content.GatewayServerUri, UriKind.Absolute, out var uri)
			? uri
			: null;

		/// <summary>
		///     Gets the name.
		/// </summary>
		public OpcText Name
		{
			get
			{
				// The name is re-wrapped only when the underlying application name has changed.
				// Otherwise the cached wrapper is returned.
				if (this.name.GetContent() != this.content.ApplicationName)
				{
					this.name = this.content.ApplicationName;
				}

				return this.name;
			}
		}

		/// <summary>
		///     Gets the OPC UA product URi.
		/// </summary>
		public Uri ProductUri => Uri.TryCreate(this.content.ProductUri, UriKind.Absolute, out var uri)
			? uri
			: null;

		/// <summary>
		///     Gets the type.
		/// </summary>
		public OpcApplicationType Type =>
			(OpcApplicationType)this.content.ApplicationType;

		/// <summary>
		///     Gets the OPC UA application URI.
		/// </summary>
		public Uri Uri => Uri.TryCreate(this.content.ApplicationUri, UriKind.Absolute, out var uri)
			? uri
			: null;
	}
}
