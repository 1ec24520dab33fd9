using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a node in the address space of an OPC UA information model that describes
    /// variable types.
    /// </summary>
    /// <remarks>
    /// Every variable has a type defined by a variable type node in the information model.
    /// That type defines the semantic of its value.
    /// </remarks>
    public class OpcVariableTypeNodeInfo : OpcTypeNodeInfo
    {
        /// <summary>
        /// This is only a typed subclass; all type behaviour comes from OpcTypeNodeInfo.
        /// </summary>
        internal OpcVariableTypeNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
            : base(context, description)
        {
        }

        internal OpcVariableTypeNodeInfo(OpcNodeInfo parent, OpcReferenceDescription description)
            : base(parent, description)
        {
        }
    }
}
