using System.Collections.Generic;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents the immutable collection of <see cref="OpcApplicationDescription" />.
	/// </summary>
	public class OpcApplicationDescriptionCollection : System.Collections.ObjectModel.Collection<OpcApplicationDescription>
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="OpcApplicationDescriptionCollection" /> class.
		/// </summary>
		public OpcApplicationDescriptionCollection()
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcApplicationDescriptionCollection" /> class.
		/// </summary>
		public OpcApplicationDescriptionCollection(IList<OpcApplicationDescription> list) : base(list)
		{
		}
	}
}
