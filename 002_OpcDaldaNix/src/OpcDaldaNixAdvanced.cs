/*
 * Lazily enumerates OPC UA type information for a client, a server and composed types. On the
 * client, BrowseTypes browses the requested root and then the base event, object and variable type
 * trees. Each tree is walked depth first, parent before children, and every object or variable
 * type node is wrapped in a node type info linked to its parent's wrapper.
 */
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ClientNodeTypeSystem : OpcNodeTypeSystem
{
	internal IEnumerable<OpcNodeTypeInfo> BrowseTypes(OpcNodeId rootTypeId)
	{
		// The requested root comes first, and a type reachable from more than one of these four
		// roots is yielded once per root.
		foreach (OpcNodeTypeInfo nodeTypeInfo in BrowseTypeTree(rootTypeId))
		{
			yield return nodeTypeInfo;
		}
		foreach (OpcNodeTypeInfo nodeTypeInfo in BrowseTypeTree((OpcNodeId)ObjectTypeIds.BaseEventType))
		{
			yield return nodeTypeInfo;
		}
		foreach (OpcNodeTypeInfo nodeTypeInfo in BrowseTypeTree((OpcNodeId)ObjectTypeIds.BaseObjectType))
		{
			yield return nodeTypeInfo;
		}
		foreach (OpcNodeTypeInfo nodeTypeInfo in BrowseTypeTree((OpcNodeId)VariableTypeIds.BaseVariableType))
		{
			yield return nodeTypeInfo;
		}
	}

	private IEnumerable<OpcNodeTypeInfo> BrowseTypeTree(OpcNodeId typeId)
	{
		// A tree browse that follows Aggregates and HasSubtype references returns the subtype
		// hierarchy beneath typeId, with aggregated members included.
		var opcNode = new OpcBrowseNode(typeId, OpcBrowseNodeDegree.Tree, new OpcReferenceType[]
		{
			OpcReferenceType.Aggregates,
			OpcReferenceType.HasSubtype
		});
		opcNode.Options = OpcBrowseOptions.IncludeReferenceTypeId | OpcBrowseOptions.IncludeCategory | OpcBrowseOptions.IncludeBrowseName | OpcBrowseOptions.IncludeDisplayName;
		OpcTypeNodeInfo nodeinfo = dyp.BrowseNode(opcNode) as OpcTypeNodeInfo;
		// If the browsed node is not a type node, this root adds nothing.
		if (nodeinfo != null)
		{
			foreach (OpcNodeTypeInfo nodeTypeInfo in BrowseDerivedTypes(nodeinfo, null))
			{
				yield return nodeTypeInfo;
			}
		}
	}

	private IEnumerable<OpcNodeTypeInfo> BrowseDerivedTypes(OpcTypeNodeInfo parentTypeInfo, OpcNodeTypeInfo parentTypeGeneric)
	{
		// A root type gets a wrapper with no parent, while nested types receive the enclosing
		// wrapper, so each wrapper links to the one above it.
		if (parentTypeGeneric == null)
		{
			OpcObjectTypeNodeInfo objectTypeInfo = parentTypeInfo as OpcObjectTypeNodeInfo;
			if (objectTypeInfo != null)
			{
				parentTypeGeneric = new ObjectNodeTypeInfo(objectTypeInfo, this);
			}
			else
			{
				OpcVariableTypeNodeInfo variableTypeInfo = parentTypeInfo as OpcVariableTypeNodeInfo;
				if (variableTypeInfo != null)
				{
					parentTypeGeneric = new VariableNodeTypeInfo(variableTypeInfo, this);
				}
			}
		}
		else
		{
			OpcObjectTypeNodeInfo objectTypeInfo = parentTypeInfo as OpcObjectTypeNodeInfo;
			if (objectTypeInfo != null)
			{
				parentTypeGeneric = new ObjectNodeTypeInfo(objectTypeInfo, parentTypeGeneric, this);
			}
			else
			{
				OpcVariableTypeNodeInfo variableTypeInfo = parentTypeInfo as OpcVariableTypeNodeInfo;
				if (variableTypeInfo != null)
				{
					parentTypeGeneric = new VariableNodeTypeInfo(variableTypeInfo, parentTypeGeneric, this);
				}
			}
		}

		// A type node that is neither an object type nor a variable type is skipped along with its
		// whole subtree.
		if (parentTypeGeneric != null)
		{
			yield return parentTypeGeneric;

			// The walk descends only into children that are type nodes and whose reference type id
			// casts to a non-null OpcReferenceType.
			IEnumerable<OpcTypeNodeInfo> childTypes = from child in parentTypeInfo.Children()
													  let reference = child.Reference
													  let referenceType = (OpcReferenceType?)reference.ReferenceTypeId.ID
													  where referenceType != null
													  let childType = child as OpcTypeNodeInfo
													  where childType != null
													  select childType;

			foreach (OpcTypeNodeInfo childType in childTypes)
			{
				foreach (OpcNodeTypeInfo opcNodeTypeInfo in BrowseDerivedTypes(childType, parentTypeGeneric))
				{
					yield return opcNodeTypeInfo;
				}
			}
		}
	}
}

internal sealed partial class ServerNodeTypeInfo : IOpcNodeTypeInfo
{
	private static IEnumerable<Sb.NodeTypeInfoWrapper> EnumerateArrayTypes(Type type)
	{
		// Each item produced for type is wrapped only as the caller enumerates.
		foreach (var item in ServerNodeTypeInfo.a(type))
		{
			yield return new Sb.NodeTypeInfoWrapper(item);
		}
	}
}

internal partial class ComposedNodeTypeInfo : OpcNodeTypeInfo
{
	protected override IEnumerable<OpcNodeMemberInfo> GetMembers()
	{
		// Members from a() come first, then the non-null entries of dzm.fbd(), each passed through
		// RbVsa.
		foreach (OpcNodeMemberInfo derivedMember in a())
		{
			yield return derivedMember;
		}
		var members = dzm.fbd();
		foreach (var member in members)
		{
			if (member != null)
			{
				yield return RbVsa(member);
			}
		}
	}
}

internal sealed partial class CachedNodeTypeSystem : OpcNodeTypeSystem
{
}
