using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Collection&lt;T&gt; built from a list wraps that list rather than copying it, so later
	/// changes to it show here. Null entries are allowed.
	/// </summary>
	public class OpcEndpointDescriptionCollection : Collection<OpcEndpointDescription>
	{
		/// <summary>
		/// Initialize a new instance of the <see cref="OpcEndpointDescriptionCollection"/> class.
		/// </summary>
		public OpcEndpointDescriptionCollection() {
		}

		/// <summary>
		/// Initialize a new instance of the <see cref="OpcEndpointDescriptionCollection"/> class that 
		/// contains elements copied from the specified list.
		/// </summary>
		/// <param name="list">The list whose elements are copied to the new list.</param>
		/// <exception cref="ArgumentNullException"><paramref name="list"/> is null.</exception>
		public OpcEndpointDescriptionCollection( IList<OpcEndpointDescription> list ) : base( list ) {
		}
	}
}
