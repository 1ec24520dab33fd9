/*
 * Exposes the root node's children, description and display name as lazy sequences; description
 * and display name yield at most one text each, and children are reparented to the given parent as
 * they are enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

/// <summary>
/// Exposes basic type information about an imported node.
/// </summary>
internal sealed partial class NodeInfoCatalog
    : OpcNodeTypeInfo
{
    #region Methods

    private IEnumerable<IOpcNodeInfo> EnumerateChildren(IOpcNodeInfo parent)
    {
        // A child with no reference or no reference type is skipped.
        var references = from node in _rootNode.Children()
                         let reference = node.Reference
                         let referenceType = reference?.ReferenceType
                         where referenceType != null
                         select node;

        foreach (var node in references)
        {
            // Reparenting happens only as far as the caller iterates.
            node.SetParent(parent);
            yield return node;
        }
    }

    private IEnumerable<OpcText> EnumerateDescription()
    {
        var value = _rootNode.Attribute(OpcAttribute.Description);
        // A missing description gives an empty sequence, not null.
        if (value == null)
            yield break;

        yield return value.Value.As<OpcText>(null);
    }

    private IEnumerable<OpcText> EnumerateDisplayName()
    {
        yield return _rootNode.DisplayName;
    }

    #endregion
}
