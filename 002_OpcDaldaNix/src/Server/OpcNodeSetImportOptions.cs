using System;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Defines options applicable while importing NodeSet2.xml files.
    /// </summary>
    [Flags]
    public enum OpcNodeSetImportOptions
        : Int32
    {
        /// <summary>
        /// No options are specified. 
        /// </summary>
        None = 0,

        /// <summary>
        /// The DataTypeDefinition structures are build up with all valid fields.
        /// This is required for dynamic encoding/decoding.
        /// </summary>
        CompleteDataTypeDefinitionFields = 1,

        /// <summary>
        /// Flag 2; combine it with CompleteDataTypeDefinitionFields as 3 to request both.
        /// </summary>
        CompleteDataTypeDefinitionDefaultEncoding = 2,

        /// <summary>
        /// Flag 4; all three options together give 7.
        /// </summary>
        CreateNonGenericNodeInstances = 4
    }
}
