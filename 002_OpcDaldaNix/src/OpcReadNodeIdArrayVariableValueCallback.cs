namespace Opc.DaldaNix
{
	/// <summary>
	/// The delegate for a method that notifies when the value of an
	/// <see cref="OpcNodeIdArrayVariableNode" /> is being read from the server data space.
	/// </summary>
	/// <param name="context">The current call context.</param>
	/// <param name="value">
	/// The <see cref="OpcVariableValue{T}" /> representing the current value. This can
	/// be modified in the callback if necessary.
	/// </param>
	/// <returns>
	/// The <see cref="OpcVariableValue{T}" /> representing the value to read.
	/// </returns>
	public delegate OpcVariableValue<OpcNodeId[]> OpcReadNodeIdArrayVariableValueCallback(
		OpcReadVariableValueContext<OpcNodeIdArrayVariableNode> context,
		OpcVariableValue<OpcNodeId[]> value);
}
