namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that determines whether an associated OPC UA method
    /// node can be executed.
    /// </summary>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <returns>
    /// <b>true</b> if the specified method can be executed; otherwise, <b>false</b>.
    /// </returns>
    public delegate bool OpcMethodCanExecuteCallback(OpcContext context);
}
