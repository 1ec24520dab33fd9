using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents an OPC UA event field set.
	/// </summary>
	public interface IOpcEventFieldSet
	{
		#region Properties

		/// <summary>
		/// Gets the collection of fields to be sent.
		/// </summary>
		[CLSCompliant(false)]
		VariantCollection Fields { get; }

		#endregion
	}
}
