namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA variable value write before
    /// the variable value is actually assigned.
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
    public delegate OpcVariableValue<object> OpcWriteVariableValueCallback(OpcWriteVariableValueContext context, OpcVariableValue<object> value);

    /// <summary>
    /// Represents a method that handles an OPC UA variable value write before
    /// the variable value is actually assigned.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value to be written to the callback.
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
    /// <exception cref="T:System.InvalidCastException">
    /// <para>
    /// The <paramref name="value"/> cannot be assigned to type <typeparamref
    /// name="T"/> and is no variable value of type <typeparamref name="T"/>.
    /// </para>
    /// </exception>
    public delegate OpcVariableValue<T> OpcWriteVariableValueCallback<T>(OpcWriteVariableValueContext context, OpcVariableValue<T> value);
}
