namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different comparisons
    /// performed when comparing node identifiers using a specified comparer.
    /// </summary>
    /// <remarks>
    /// This enumeration is used when specifying an <see cref="OpcNodeIdComparer"/>.
    /// </remarks>
    public enum OpcNodeIdComparison
    {
        /// <summary>
        /// <para>
        /// Specifies a default node identifier comparison that compares the
        /// namespace URI and the identifier value using different comparison
        /// rules depending on the type of the node identifier.
        /// </para>
        /// <para>
        /// <list type="table">
        /// <listheader>
        /// <term>Node Identifier Type</term>
        /// <description>Comparison Rule</description>
        /// </listheader>
        /// <item>
        /// <term>Numeric</term>
        /// <description>Ordinal</description>
        /// </item>
        /// <item>
        /// <term>String</term>
        /// <description>Ordinal</description>
        /// </item>
        /// <item>
        /// <term>Guid</term>
        /// <description>Byte</description>
        /// </item>
        /// <item>
        /// <term>Opaque</term>
        /// <description>Byte</description>
        /// </item>
        /// </list>
        /// </para>
        /// </summary>
        /// <remarks>
        /// This comparison kind is the default comparison, because if no comparison was
        /// specified explicitly this comparison kind is used.
        /// </remarks>
        Default = 0,

        /// <summary>
        /// Specifies a case-insensitive node identifier comparison that compares the
        /// namespace URI and the identifier value using different comparison rules
        /// depending on the type of the node identifier.
        /// </summary>
        IgnoreCase = 1,

        /// <summary>
        /// Specifies a node identifier comparison that compares the identifier value
        /// using different comparison rules depending on the type of the node identifier.
        /// The namespace URI is ignored in this case.
        /// </summary>
        IgnoreNamespace = 2,

        /// <summary>
        /// Specifies a case-insensitive node identifier comparison that compares the
        /// identifier value using different comparison rules depending on the type
        /// of the node identifier. The namespace URI is ignored in this case.
        /// </summary>
        IgnoreNamespaceIgnoreCase = 3,

        /// <summary>
        /// Values 4 to 7 follow after IgnoreNamespaceIgnoreCase, and each odd value is the
        /// case-insensitive form of the even value before it.
        /// </summary>
        IgnoreNamespaceIndex = 4,

        /// <summary>
        /// This is the case-insensitive form of IgnoreNamespaceIndex, just as 3 pairs with 2.
        /// </summary>
        IgnoreNamespaceIndexIgnoreCase = 5,

        /// <summary>
        /// This comparison leaves out the namespace URI only, in contrast to IgnoreNamespace, which
        /// leaves out the whole namespace.
        /// </summary>
        IgnoreNamespaceUri = 6,

        /// <summary>
        /// This is the case-insensitive form of IgnoreNamespaceUri.
        /// </summary>
        IgnoreNamespaceUriIgnoreCase = 7
    }
}
