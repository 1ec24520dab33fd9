using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents a collection of OPC UA endpoint descriptions.
	/// </summary>
	/// <seealso cref="Collection{T}"/>
	public class OpcEndpointDescriptionCollection : Collection<OpcEndpointDescription>
	{
		/// <summary>
		///     Initializes a new instance of the
		///     <see cref="OpcEndpointDescriptionCollection"/> class.
		/// </summary>
		public OpcEndpointDescriptionCollection()
		{ }

		/// <summary>
		///     Initializes a new instance of the
		///     <see cref="OpcEndpointDescriptionCollection"/> class as a wrapper
		///     for the specified list.
		/// </summary>
		/// <param name="list">
		///     The <see cref="IList{T}"/> that is wrapped by the new collection.
		/// </param>
		public OpcEndpointDescriptionCollection(IList<OpcEndpointDescription> list)
			: base(list)
		{ }
	}
}
