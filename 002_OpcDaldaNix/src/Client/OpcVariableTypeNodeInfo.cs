using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides information about a variable type node defined within an OPC UA server's address space.
    /// </summary>
    public class OpcVariableTypeNodeInfo : OpcTypeNodeInfo
    {
        /// <summary>
        /// Adds no members; it exists so browsed variable type nodes are distinguished from other
        /// type nodes.
        /// </summary>
        internal OpcVariableTypeNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
            : base(context, reference)
        { }
        internal OpcVariableTypeNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference)
            : base(source, reference)
        { }
    }
}
