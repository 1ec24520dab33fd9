using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

/// <summary>
/// Provides a type system for OPC nodes.
/// </summary>
internal sealed partial class NodeTypeHierarchy : OpcNodeTypeSystem
{
/// <summary>
/// Collects a list of all object types, that all other objects and variables are
/// derived from, under the type node identified by the specified
/// <paramref name="typeNodeId"/>.
/// </summary>
/// <param name="typeNodeId">
/// The identifier that specifies the type node to collect all derived object types
/// of. The referenced node must be of type object type or variable type.
/// </param>
/// <returns>
/// A read-only list containing objects that inherit from the information about object
/// types, that all other objects and variables are derived from, under the specified
/// type node node.
/// </returns>
private IEnumerable<OpcNodeTypeInfo> BrowseTypes(OpcNodeId typeNodeId)
{
// The browse follows aggregates and subtype references and asks for the reference type, since the
// recursive walk below filters children by it.
var typeNode = client.BrowseNode(new OpcBrowseNode(typeNodeId, OpcBrowseNodeDegree.Aggregated, OpcReferenceType.Aggregates, OpcReferenceType.HasSubtype)
{
Options = OpcBrowseOptions.IncludeReferenceTypeId | OpcBrowseOptions.IncludeCategory | OpcBrowseOptions.IncludeBrowseName | OpcBrowseOptions.IncludeDisplayName
})
as OpcTypeNodeInfo;
// A node that is not a type node, or that cannot be browsed, yields nothing instead of failing.
if (typeNode == null)
yield break;
foreach (var entry in BrowseTypes(typeNode, null))
yield return entry;
}
/// <summary>
/// Collects a list of the types under the specified type node followed by the event types.
/// </summary>
/// <param name="typeNodeId">
/// The identifier that specifies the type node to collect all derived types of.
/// </param>
/// <returns>
/// A read-only list containing the information about the types under the specified
/// type node and about the event types.
/// </returns>
public IEnumerable<OpcNodeTypeInfo> GetTypes(OpcNodeId typeNodeId)
{
foreach (var entry in BrowseTypes(typeNodeId))
yield return entry;
// Event types are always appended after the requested tree, so they follow the requested types
// even when the tree is empty.
foreach (var entry in BrowseTypes(ObjectTypeIds.BaseEventType))
yield return entry;
}
private IEnumerable<OpcNodeTypeInfo> BrowseTypes(OpcTypeNodeInfo parentTypeInfo, OpcNodeTypeInfo rootTypeInfo)
{
// The top node of the walk has no base; every deeper node is linked to the description made for
// its parent.
if (rootTypeInfo == null)
{
if (parentTypeInfo is OpcObjectTypeNodeInfo parentObjectTypeInfo)
rootTypeInfo = new OpcObjectTypeInfo(parentObjectTypeInfo, this);
else if (parentTypeInfo is OpcVariableTypeNodeInfo parentVariableTypeInfo)
rootTypeInfo = new OpcVariableTypeInfo(parentVariableTypeInfo, this);
}
else
{
if (parentTypeInfo is OpcObjectTypeNodeInfo parentObjectTypeInfo)
rootTypeInfo = new OpcObjectTypeInfo(parentObjectTypeInfo, rootTypeInfo, this);
else if (parentTypeInfo is OpcVariableTypeNodeInfo parentVariableTypeInfo)
rootTypeInfo = new OpcVariableTypeInfo(parentVariableTypeInfo, rootTypeInfo, this);
}
// A type node that is neither an object type nor a variable type produces no entry, and its
// subtypes are then linked to no base.
if (rootTypeInfo != null)
yield return rootTypeInfo;
// Only children reached by a subtype reference are walked; aggregated children such as properties
// are skipped.
var childTypeInfos = parentTypeInfo
.Children()
.Select(childTypeInfo => new
{
ChildTypeInfo = childTypeInfo,
ReferenceDescription = childTypeInfo.ReferenceDescription,
})
.Select(entry => new
{
Entry = entry,
ReferenceType = entry.ReferenceDescription.ToReferenceType(),
})
.Where(entry => entry.ReferenceType == OpcReferenceType.HasSubtype)
.Select(entry => new
{
Entry = entry,
TypeNodeInfo = entry.Entry.ChildTypeInfo as OpcTypeNodeInfo,
})
.Where(entry => entry.TypeNodeInfo != null)
.Select(entry => entry.TypeNodeInfo);
foreach (var childTypeInfo in childTypeInfos)
foreach (var entry in BrowseTypes(childTypeInfo, rootTypeInfo))
yield return entry;
}
}
