/*
 * Lazily enumerates the parts of a UANodeSet-backed type model: the dictionaries of a data type
 * system, the data types of a dictionary, node types, instance nodes under a container, the fields
 * of a data type and the inherited members of a node type. Every method here is an iterator, so no
 * work runs until the caller enumerates the result. Fields and members start from the base type's
 * own GetFields or GetMembers, so each level of an inheritance chain is pulled in through its base
 * type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Export;

#pragma warning disable 1591

namespace Opc.DaldaNix
{
	/// <summary>
	/// Provides access to a type model serialized in
	/// <c>UANodeSet</c> format.
	/// </summary>
	[DebuggerDisplay("Name = {Name}, Namespaces = {Namespaces.Count}")]
	public partial class OpcNodeSet
	{
		private sealed partial class DataTypeSystemInfo : OpcDataTypeSystem
		{
			private IEnumerable<OpcDataTypeDictionary> EnumerateDictionaries(OpcDataTypeDictionary source)
			{
				foreach (OpcDataTypeDictionary currentDictionary in this.a(source))
				{
					yield return currentDictionary;
				}
				// The node id is rendered in Foundation format so it can be compared by plain
				// string equality with each candidate's value; a candidate holding the same id in
				// another textual form would not match.
				string nodeIdText = this.NodeId.ToString(OpcNodeIdFormat.Foundation);
				foreach (var currentNodeType in this.dnj.fjh())
				{
					if (currentNodeType.d() == nodeIdText)
					{
						yield return OpcNodeSet.g.a(this, currentNodeType);
					}
				}
				// Unlike the matched items above, every item from this second source is yielded
				// without a filter.
				foreach (var currentSecondItem in this.dnj.fji())
				{
					yield return DataTypeDictionaryInfo.a(this, currentSecondItem);
				}
			}
		}


		private sealed partial class DataTypeDictionaryInfo : OpcDataTypeDictionary
		{
			private IEnumerable<OpcDataTypeInfo> EnumerateDataTypes(OpcDataTypeSystem encodingType)
			{
				b dataTypeBuilder = new b();
				foreach (OpcDataTypeInfo currentDataType in this.a(encodingType))
				{
					yield return currentDataType;
				}
				// The builder's field is set before the builder's method is used as the Any
				// predicate below, and after the first loop has been fully consumed.
				dataTypeBuilder.dne = this.EncodingType;
				foreach (DataTypeDefinitionItemEnumerator currentDictionary in this.dnc.fke())
				{
					List<DataTypeDefinitionItem> dictionaryTypes = currentDictionary.fkf();
					bool flag;
					// A definition with no items is always yielded. Otherwise it is yielded if any
					// item passes the builder's check or, failing that, if all items pass the
					// second check. For example, with three items where none passes the first
					// check, the definition is yielded only if all three pass the second.
					if (dictionaryTypes.Count != 0)
					{
						flag = dictionaryTypes.Any(dataTypeBuilder.a);
						if (!flag)
						{
							flag = dictionaryTypes.All(tt.dnd.a);
						}
					}
					else
					{
						flag = true;
					}
					if (flag)
					{
						yield return new UaDataTypeInfo(this, currentDictionary);
					}
				}
			}
		}


		private sealed partial class NodeTypeSystemInfo : OpcNodeTypeSystem
		{
			private IEnumerable<OpcNodeTypeInfo> EnumerateNodeTypes(OpcDataTypeSystem nodeTypeSource)
			{
				foreach (OpcNodeTypeInfo currentItem in this.a(nodeTypeSource))
				{
					yield return currentItem;
				}
				// A null Items array yields nothing here, and null entries are skipped.
				UANode[] typeItems = this.dnr.dmc.Items;
				if (typeItems != null)
				{
					for (int itemIndex = 0; itemIndex < typeItems.Length; itemIndex++)
					{
						UANode currentType = typeItems[itemIndex];
						if (currentType == null)
						{
							continue;
						}
						UAType uaType = currentType as UAType;
						// Data type nodes are excluded, while every other UAType subclass is
						// passed on.
						if (uaType != null && !(uaType is UADataType))
						{
							yield return this.qVsa(uaType);
						}
					}
				}
			}
		}

		/// <summary>
		/// Enumerates the instance nodes whose parent is the given container.
		/// </summary>
		/// <returns>
		/// An enumerator that enumerates the nodes.
		/// </returns>
		private IEnumerable<IOpcNodeInfo> EnumerateNodes(OpcNodeTypeInfo container)
		{
			string parentNodeId = ContainerResolver.a(container.Id).ToString();
			for (int index = 0; index < this.dmc.Items.Length; index++)
			{
				UANode item = this.dmc.Items[index];
				UAInstance uaInstance = item as UAInstance;
				if (uaInstance != null)
				{
					// The comparison is ordinal and exact, so a parent id written in a different
					// textual form does not count as a match.
					bool isParentMatch = string.Equals(uaInstance.ParentNodeId, parentNodeId, StringComparison.Ordinal);
					if (isParentMatch)
					{
						IOpcNodeInfo nodeInfo;
						// Nodes for which the helper returns null are dropped.
						if ((nodeInfo = this.a(item, container)) != null)
						{
							yield return nodeInfo;
						}
					}
				}
			}
		}

		private sealed partial class UaDataTypeInfo : OpcDataTypeInfo, IOpcContainer<UADataTypeDefinition>, IOpcContainer
		{
			private IEnumerable<OpcDataFieldInfo> EnumerateFields()
			{
				foreach (OpcDataFieldInfo currentField in this.a())
				{
					yield return currentField;
				}
				// Base fields come after the helper's results and before the type's own fields.
				// For example, a base with fields X and Y and an own field Z yields X, Y, then Z.
				OpcDataTypeInfo baseType = this.BaseType;
				if (baseType != null)
				{
					OpcDataFieldInfo[] baseTypeFields = baseType.GetFields();
					for (int baseFieldIndex = 0; baseFieldIndex < baseTypeFields.Length; baseFieldIndex++)
					{
						OpcDataFieldInfo baseField = baseTypeFields[baseFieldIndex];
						if (baseField != null)
						{
							yield return baseField.a(this);
						}
					}
				}
				// A null field list adds nothing, and null entries are skipped.
				var ownFields = this.dmp.fkk().Fields;
				if (ownFields != null)
				{
					for (int fieldIndex = 0; fieldIndex < ownFields.Count; fieldIndex++)
					{
						var ownFieldItem = ownFields[fieldIndex];
						if (ownFieldItem != null)
						{
							yield return this.fVsa(ownFieldItem);
						}
					}
				}
			}
		}
	}

	public abstract partial class OpcNodeTypeInfo : IOpcType, IOpcNodeTypeInfo, IOpcNodeInfo
	{
		private IEnumerable<IOpcNodeInfo> EnumerateChildNodes()
		{
			// Always empty.
			yield break;
		}

		private IEnumerable<OpcNodeMemberInfo> EnumerateMembers()
		{
			OpcNodeTypeInfo baseType = this.BaseType;
			if (baseType == null)
			{
				// A type with no base type yields no members.
				yield break;
			}
			OpcNodeMemberInfo[] baseMembers = baseType.GetMembers();
			for (int memberIndex = 0; memberIndex < baseMembers.Length; memberIndex++)
			{
				OpcNodeMemberInfo currentMember = baseMembers[memberIndex];
				yield return currentMember.y48akdk54egcumbjkt4qdh6snva355e9Vsa(this);
			}
		}

		private IEnumerable<OpcReference> EnumerateReferences()
		{
			// Always empty.
			yield break;
		}
	}
}
