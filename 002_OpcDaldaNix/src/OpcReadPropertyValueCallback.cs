namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA property value read and provides
    /// a new value if requested.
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
    public delegate OpcPropertyValue<object> OpcReadPropertyValueCallback(OpcReadPropertyValueContext context, OpcPropertyValue<object> value);

    /// <summary>
    /// Represents a method that handles an OPC UA property value read and provides
    /// a new value if requested.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value to be returned from the callback.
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
    public delegate OpcPropertyValue<T> OpcReadPropertyValueCallback<T>(OpcReadPropertyValueContext<OpcPropertyNode<T>> context, OpcPropertyValue<T> value);
}
