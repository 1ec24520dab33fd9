using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents a read-only collection of endpoint identities.
	/// </summary>
	/// <seealso cref="Client.OpcClient"/>
	/// <seealso cref="OpcEndpointIdentity"/>
	/// <seealso cref="OpcSecurityPolicy"/>
	public class OpcEndpointIdentityReadOnlyCollection : ReadOnlyCollection<OpcEndpointIdentity>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcEndpointIdentityReadOnlyCollection" /> class that is a read-only wrapper around the specified list.
		/// </summary>
		/// <param name="list">The list to wrap.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="list"/> is <c>null</c>.</exception>
		public OpcEndpointIdentityReadOnlyCollection( IList<OpcEndpointIdentity> list ) : base( list ) {
		}
	}
}
