namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify different ways for converting OPC UA node
    /// identifiers to and from string representations.
    /// </summary>
    /// <remarks>
    /// OPC UA node identifiers map to the standard Part 6 specification and are based on OPC
    /// Foundation defined standards. Optionally allow for an extended, vendor-specific string
    /// format. When using the vendor-specific format the namespace portion is extended to
    /// include an optional namespace or server URI.
    /// <para>
    /// Supported Specifications
    /// </para>
    /// <list type="table">
    /// <listheader>
    /// <term>Format</term>
    /// <description>Description</description>
    /// </listheader>
    /// <item>
    /// <term>Foundation</term>
    /// <description>ns=[Namespace];&lt;[Prefix]&gt;=[Identifier]</description>
    /// </item>
    /// <item>
    /// <term>Compound</term>
    /// <description>[Namespace];&lt;[Prefix]&gt;=[Identifier]</description>
    /// </item>
    /// <item>
    /// <term>Advanced</term>
    /// <description>svr=[Server];nsu=[NamespaceUri];&lt;[Prefix]&gt;=[Identifier]</description>
    /// </item>
    /// </list>
    /// </remarks>
    public enum OpcNodeIdFormat
    {
        /// <summary>
        /// Specifies that the OPC Foundation defined string format is used for computing
        /// the string representations or parsing the string representations.
        /// </summary>
        Foundation = 0,

        /// <summary>
        /// Specifies that the OPC Foundation defined extended string format is used for
        /// computing the string representations or parsing the string representations.
        /// </summary>
        FoundationExpanded = 1,

        /// <summary>
        /// Specifies that the OPC Foundation compound string format is used for computing
        /// the string representations or parsing the string representations. It allows
        /// to specify a prefix, such as "&lt;p&gt;", to describe or give a meaning to
        /// the identifier and namespace.
        /// </summary>
        Compound = 2,

        /// <summary>
        /// Specifies that the OPC Foundation compound string format is used for computing
        /// the string representations or parsing the string representations. It allows
        /// to specify a prefix, such as "&lt;p&gt;", to describe or give a meaning to
        /// the identifier and namespace. With this setting the index suffix "i" is added
        /// explicitly to the prefixed namespace string representation.
        /// </summary>
        CompoundExplicit  = 3,

        /// <summary>
        /// Specifies that a vendor-specific string format is used for computing the string
        /// representations or parsing the string representations. It allows for an optional
        /// namespace or a server URI used to differentiate. 
        /// </summary>
        Advanced = 4,

        /// <summary>
        /// Specifies that a vendor-specific string format is used for computing the string
        /// representations or parsing the string representations. It allows for an optional
        /// namespace or a server URI used to differentiate. With this setting the index
        /// suffix "i" is added explicitly to the prefixed namespace string representation.
        /// </summary>
        AdvancedExplicit = 5
    }
}
