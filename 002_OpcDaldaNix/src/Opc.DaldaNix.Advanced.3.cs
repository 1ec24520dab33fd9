/*
 * Lists type definitions by browsing a server's type tree from several roots and wrapping each
 * object or variable type node in a type-info object linked to its parent type. GetTypeItems
 * chains four lazy browses, GetItems fetches one root's full subtree over HasChild references, and
 * GetGroupedItems walks that tree depth-first, yielding each wrapper before its descendants.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed class ClientNodeTypeSystem : OpcNodeTypeSystem {
	#region Public Methods

	/// <summary>
	/// The caller's root comes first, then the base event, object and variable types; nothing
	/// removes duplicates, and each new enumeration browses the server again.
	/// </summary>
	public IEnumerable<OpcNodeTypeInfo> GetTypeItems(OpcNodeId typesNodeId) {
		foreach (var value in this.GetItems(typesNodeId)) {
			yield return value;
		}

		foreach (var value in this.GetItems(ObjectTypeIds.BaseEventType)) {
			yield return value;
		}

		foreach (var value in this.GetItems(ObjectTypeIds.BaseObjectType)) {
			yield return value;
		}

		foreach (var value in this.GetItems(VariableTypeIds.BaseVariableType)) {
			yield return value;
		}
	}

	#endregion

	#region Private Methods

	private IEnumerable<OpcNodeTypeInfo> GetItems(OpcNodeId rootNodeId) {
		var rootNodeRef = new OpcBrowseNode(rootNodeId, OpcBrowseNodeDegree.All, OpcReferenceType.HasChild) {
			Options = OpcBrowseOptions.IncludeReferenceTypeId |
					  OpcBrowseOptions.IncludeCategory |
					  OpcBrowseOptions.IncludeBrowseName |
					  OpcBrowseOptions.IncludeDisplayName
		};

		// A browse result that is not a type node yields nothing for this root.
		if (this.localClient.BrowseNode(rootNodeRef) is OpcTypeNodeInfo rootNode) {
			foreach (var node in this.GetGroupedItems(rootNode, null)) {
				yield return node;
			}
		}
	}

	private IEnumerable<OpcNodeTypeInfo> GetGroupedItems(OpcNodeInfo nodeInfo, OpcNodeTypeInfo parentInfo) {
		if (parentInfo == null) {
			if (nodeInfo is OpcObjectTypeNodeInfo objectNode) {
				parentInfo = new OpcObjectTypeInfo(objectNode, this);
			}
			else if (nodeInfo is OpcVariableTypeNodeInfo variableNode) {
				parentInfo = new OpcVariableTypeInfo(variableNode, this);
			}
		}
		else {
			if (nodeInfo is OpcObjectTypeNodeInfo objectNode) {
				parentInfo = new OpcObjectTypeInfo(objectNode, parentInfo, this);
			}
			else if (nodeInfo is OpcVariableTypeNodeInfo variableNode) {
				parentInfo = new OpcVariableTypeInfo(variableNode, parentInfo, this);
			}
		}

		// A node that is neither an object type nor a variable type ends the walk here, so its
		// whole subtree is skipped.
		if (parentInfo == null) {
			yield break;
		}

		yield return parentInfo;

		// Only type nodes reached through a known reference type are descended into.
		var relatedNodes = from child in nodeInfo.Children()
		                   let reference = child.ReferenceDescription
		                   let referenceType = reference?.ReferenceType
		                   where referenceType != null
		                   let typeNode = child as OpcTypeNodeInfo
		                   where typeNode != null
		                   select typeNode;

		foreach (var relatedNode in relatedNodes) {
			// The new wrapper becomes the parent, so each child links to its nearest wrapped
			// ancestor.
			foreach (var node in this.GetGroupedItems(relatedNode, parentInfo)) {
				yield return node;
			}
		}
	}

	#endregion
}
