namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA variable value read and
    /// provides a new value if requested.
    /// </summary>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The variable value assigned to the variable.
    /// </param>
    /// <returns>
    /// The actual variable value assigned to the variable.
    /// </returns>
    public delegate OpcVariableValue<object> OpcReadVariableValueCallback(OpcReadVariableValueContext context, OpcVariableValue<object> value);

    /// <summary>
    /// Represents a method that handles an OPC UA variable value read and
    /// provides a new value if requested.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value to be returned from the callback.
    /// </typeparam>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The variable value assigned to the variable.
    /// </param>
    /// <returns>
    /// The actual variable value assigned to the variable.
    /// </returns>
    public delegate OpcVariableValue<T> OpcReadVariableValueCallback<T>(OpcReadVariableValueContext context, OpcVariableValue<T> value);
}
