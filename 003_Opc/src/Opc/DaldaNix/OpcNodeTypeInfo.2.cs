/*
 * Gives the type's explicit reference and child container members empty results. Both iterators
 * yield nothing and ignore the matcher, the context and the inheritance flag.
 */
namespace Opc.DaldaNix
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents an OPC UA type.
    /// </summary>
    public abstract partial class OpcNodeTypeInfo : IOpcType, IOpcNodeInfo
    {
        IEnumerable<OpcReference> IOpcReferenceContainer.GetReferences(OpcReferenceMatcher matcher)
        {
            yield break;
        }

        IEnumerable<IOpcNodeInfo> IOpcNodeInfoContainer.GetChildren(IOpcContext context, bool ReturnInheritedMembers)
        {
            yield break;
        }
    }
}
