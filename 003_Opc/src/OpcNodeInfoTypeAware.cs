/*
 * Exposes a wrapped node's display name, description and referenced children as lazy sequences.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class OpcNodeInfoTypeAware : OpcNodeTypeInfo
{
    private IEnumerable<OpcText> EnumerateDisplayName()
    {
        yield return this.nodeInfo.DisplayName;
    }

    private IEnumerable<IOpcNodeInfo> EnumerateChildNodes(OpcReferenceType[] types)
    {
        // A child is kept only when it has a reference whose Type is non-null. A child without any
        // reference is dropped too, since the null-conditional yields null.
        IEnumerable<OpcNodeInfo> children = this.nodeInfo.Children()
            .Select(node => new
            {   Node = node,
                Reference = node.Reference })
            .Select(n => new
            {   Entry = n,
                Type = n.Reference?.Type })
            .Where(n => n.Type != null)
            .Select(n => n.Entry.Node);

        foreach (OpcNodeInfo child in children)
        {
            // Each child gets the caller's reference types set on it before it is yielded.
            child.SetReferenceTypes(types);
            yield return child;
        }
    }

    private IEnumerable<OpcText> EnumerateDescription()
    {
        OpcAttributeInfo attribute = this.nodeInfo.Attribute(OpcAttribute.Description);
        // A missing Description attribute yields an empty sequence rather than a null entry.
        if (attribute != null)
        {
            yield return attribute.Value.As<OpcText>(null);
        }
    }
}
