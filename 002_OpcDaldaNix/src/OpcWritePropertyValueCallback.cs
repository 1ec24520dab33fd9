namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA property value write before
    /// the property value is actually assigned.
    /// </summary>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The property value assigned to the property.
    /// </param>
    /// <returns>
    /// The actual property value assigned to the property.
    /// </returns>
    public delegate OpcPropertyValue<object> OpcWritePropertyValueCallback(OpcWritePropertyValueContext context, OpcPropertyValue<object> value);

    /// <summary>
    /// Represents a method that handles an OPC UA property value write before
    /// the property value is actually assigned.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value to be written to the callback.
    /// </typeparam>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The property value assigned to the property.
    /// </param>
    /// <returns>
    /// The actual property value assigned to the property.
    /// </returns>
    /// <exception cref="T:System.InvalidCastException">
    /// <para>
    /// The <paramref name="value"/> cannot be assigned to type <typeparamref
    /// name="T"/> and is no property value of type <typeparamref name="T"/>.
    /// </para>
    /// </exception>
    public delegate OpcPropertyValue<T> OpcWritePropertyValueCallback<T>(OpcWritePropertyValueContext<OpcPropertyNode<T>> context, OpcPropertyValue<T> value);
}
