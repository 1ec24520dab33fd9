using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the fields of the browse results to return; the bits of the BrowseResultMask of the OPC UA specification.
    /// </summary>
    [Flags]
    public enum OpcBrowseOptions
    {
        /// <summary>
        /// No field.
        /// </summary>
        None = 0,
        /// <summary>
        /// The reference type id is returned.
        /// </summary>
        IncludeReferenceTypeId = 1,
        /// <summary>
        /// The direction is returned.
        /// </summary>
        IncludeIsForward = 2,
        /// <summary>
        /// The node class is returned.
        /// </summary>
        IncludeCategory = 4,
        /// <summary>
        /// The browse name is returned.
        /// </summary>
        IncludeBrowseName = 8,
        /// <summary>
        /// The display name is returned.
        /// </summary>
        IncludeDisplayName = 16,
        /// <summary>
        /// The type definition is returned.
        /// </summary>
        IncludeTypeDefinition = 32,
        /// <summary>
        /// All fields are returned.
        /// </summary>
        IncludeAll = 63
    }
}
