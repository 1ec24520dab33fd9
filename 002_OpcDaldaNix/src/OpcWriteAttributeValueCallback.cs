using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles an OPC UA attribute value write before
    /// the attribute value is actually assigned.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value to be written to the callback.
    /// </typeparam>
    /// <param name="context">
    /// The implementation context the callback belongs to.
    /// </param>
    /// <param name="value">
    /// The attribute value assigned to the attribute.
    /// </param>
    /// <returns>
    /// The actual attribute value assigned to the attribute.
    /// </returns>
    /// <exception cref="T:System.InvalidCastException">
    /// <para>
    /// The <paramref name="value"/> cannot be assigned to type <typeparamref
    /// name="T"/> and is no attribute value of type <typeparamref name="T"/>.
    /// </para>
    /// </exception>
    public delegate OpcAttributeValue<T> OpcWriteAttributeValueCallback<T>(OpcWriteAttributeValueContext context, OpcAttributeValue<T> value);
}
