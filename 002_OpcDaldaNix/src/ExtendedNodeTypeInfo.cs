using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

/// <summary>
/// Contains information of a node on a server.
/// </summary>
sealed partial class ExtendedNodeTypeInfo : OpcNodeTypeInfo
{
    /// <summary>
    /// Browses the immediate child nodes of the node.
    /// </summary>
    /// <param name="parent">The parent node assigned to each child node.</param>
    /// <returns>A sequence of <see cref="OpcNodeInfo"/> elements.</returns>
    public override IEnumerable<IOpcNodeInfo> Children(OpcNodeInfo parent)
    {
        // Only children whose reference type is HasSubtype are kept; a child with no reference
        // yields a null type through ?. and is dropped.
        IEnumerable<OpcNodeInfo> filteredNodes = from child in this.nodeInfo.Children()
                                                 let reference = child.Reference
                                                 let referenceType = reference?.ReferenceType
                                                 where referenceType == OpcReferenceType.HasSubtype
                                                 select child;
        // The query and this loop are deferred, so nothing is browsed until the caller enumerates,
        // and each enumeration browses again.
        foreach (OpcNodeInfo node in filteredNodes)
        {
            // The parent is set on each child just before it is handed out.
            node.SetParent(parent);

            yield return node;
        }

        yield break;
    }

    /// <summary>
    /// Gets the displayable name of the node.
    /// </summary>
    public override IEnumerable<OpcText> DisplayName()
    {
        yield return this.nodeInfo.DisplayName;
    }

    /// <summary>
    /// Gets a user-friendly description of the node.
    /// </summary>
    /// <remarks>The description is equals to the value of the <see cref="OpcAttribute.Description"/> attribute.</remarks>
    public override IEnumerable<OpcText> Description()
    {
        // A missing Description attribute yields an empty sequence rather than a null entry.
        OpcAttributeItem attribute = this.nodeInfo.Attribute(OpcAttribute.Description);
        if (attribute == null)
            yield break;

        yield return attribute.Value.As<OpcText>(null);
    }
}
