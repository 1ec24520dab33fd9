namespace Opc.DaldaNix;

using Opc.Ua;

using System;

/// <summary>
/// Provides the collected or calculated data of a <see cref="OpcAttribute"/>.
/// </summary>
/// <typeparam name="T">The type of the value of the attribute.</typeparam>
/// <seealso cref="OpcReadValue"/>
/// <seealso cref="OpcReadCommand"/>
public class OpcAttributeValue<T>
{
    #region Fields

    private readonly OpcAttribute m_query;
    private readonly T m_value;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcAttributeValue{T}"/> class.
    /// </summary>
    /// <param name="attribute">
    /// One of the values of <see cref="OpcAttribute"/> that identifies the value of a specific attribute of a node.
    /// </param>
    /// <param name="value">
    /// The raw content value of the specific attribute.
    /// </param>
    public OpcAttributeValue(OpcAttribute attribute, T value)
    {
        // Both values are stored as given; nothing checks that the value suits the attribute.
        m_query = attribute;
        m_value = value;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the identifier of the node attribute that this result is based on.
    /// </summary>
    public OpcAttribute Attribute => m_query;

    /// <summary>
    /// Gets the type-safe result value of the requested node attribute.
    /// </summary>
    public T Value => m_value;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="OpcAttributeValue{T}"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents the current <see cref="OpcAttributeValue{T}"/>.
    /// </returns>
    public override String ToString() => $"{this.Attribute} = {this.Value ?? (Object)"<null>"}";

    #endregion Methods
}
