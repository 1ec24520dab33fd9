using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents the element orderization when an object or variable is transmitted
	/// over an object or variable.
	/// </summary>
	public interface IOpcNodeModellingOrder
	{
		#region Properties

		/// <summary>
		/// Gets if the node of an object or variable is optional.
		/// </summary>
		Boolean IsOptional { get; }

		/// <summary>
		/// Gets a description of the rule used for modeling.
		/// </summary>
		OpcModellingRule? Rule { get; }

		#endregion
	}
}
