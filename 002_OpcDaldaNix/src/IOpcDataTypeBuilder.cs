using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents an OPC UA data type builder.
	/// </summary>
	public interface IOpcDataTypeBuilder
	{
		#region Properties

		/// <summary>
		/// Gets the data type identifier.
		/// </summary>
		OpcNodeId Id { get; }

		/// <summary>
		/// Gets the data type name.
		/// </summary>
		OpcName Name { get; }

		#endregion
		#region Methods

		/// <summary>
		/// Creates a <see cref="IOpcDataTypeInfo"/> based on the data type builder.
		/// </summary>
		/// <param name="context">The OPC context.</param>
		/// <param name="typeId">The type identifier to be used for the data type.</param>
		IOpcDataTypeInfo CreateTypeInfo(
			OpcContext context,
			OpcNodeId typeId);

		#endregion
	}
}
