using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    /// <summary>The options used for the declaration of abstract types in UANodeSets (NodeModel 1.05 and later).</summary>
    [Flags]
    public enum OpcDataTypeDeclarations
    {
        /// <summary>Inline definition of the DataType, DataType described elsewhere in the same UANodeSet.</summary>
        Inline = 0,

        /// <summary>Declaration of the NodeId and the BrowseName of the DataType is included in the DataType node to support additional descriptions.</summary>
        Description = 1,

        /// <summary>Can only be used in UANodeSet files. Defines the DataType without the relationship to another DataType.</summary>
        Definition = 2
    }
}
