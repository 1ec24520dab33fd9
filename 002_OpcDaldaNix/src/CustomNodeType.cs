/*
 * Exposes a wrapped node's metadata as type information: one display name, an optional description
 * and its component children. Each method is a lazy iterator, so the node is read only when the
 * caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class CustomNodeType : OpcNodeTypeInfo
{
    public override IEnumerable<OpcText> DisplayNames()
    {
        yield return this.Node.DisplayName;
    }

    public override IEnumerable<OpcText> Descriptions()
    {
        var attribute = this.Node.Attribute(OpcAttribute.Description);
        // A node without a Description attribute yields an empty sequence, never a null entry.
        if (attribute != null)
        {
            yield return attribute.Value.As<OpcText>(null);
        }
    }

    public override IEnumerable<IOpcNodeInfo> Components(OpcNodeInfo parent)
    {
        // A child with no reference gets a null type through ?. and so fails the HasComponent test
        // and is dropped.
        var nodes = from n in this.Node.Children()
                    let reference = n.Reference()
                    let referenceType = reference?.ReferenceType
                    where referenceType == OpcReferenceType.HasComponent
                    select n;

        foreach (var node in nodes)
        {
            // Children are re-parented to the caller's parent one at a time, as each is
            // enumerated.
            node.RefreshParentNode(parent);
            yield return node;
        }
    }
}
