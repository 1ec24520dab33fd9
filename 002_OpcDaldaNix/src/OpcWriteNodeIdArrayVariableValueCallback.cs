namespace Opc.DaldaNix
{
	/// <summary>
	/// The delegate for a method that notifies when the value of an
	/// <see cref="OpcNodeIdArrayVariableNode" /> is being written in the server data space.
	/// </summary>
	/// <param name="context">The current call context.</param>
	/// <param name="value">The <see cref="OpcVariableValue{T}" /> representing the
	/// value being written. This can be modified in the callback if necessary.</param>
	/// <returns>The <see cref="OpcVariableValue{T}" /> representing the value to write.</returns>
	public delegate OpcVariableValue<OpcNodeId[]> OpcWriteNodeIdArrayVariableValueCallback(
		OpcWriteVariableValueContext<OpcNodeIdArrayVariableNode> context,
		OpcVariableValue<OpcNodeId[]> value);
}
