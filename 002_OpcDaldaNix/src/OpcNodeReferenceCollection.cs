using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents a collection of <see cref="OpcNodeReference" /> objects..
	/// </summary>
	public class OpcNodeReferenceCollection : KeyedCollection<OpcNodeId, OpcNodeReference>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeReferenceCollection" />
		/// class.
		/// </summary>
		public OpcNodeReferenceCollection()
		{
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal OpcNodeReferenceCollection(IDictionary<NodeId, IList<IReference>> list)
		{
			// Each dictionary key becomes one entry; keys are distinct, so adding cannot hit a
			// duplicate key.
			ArgumentValidator.NotNull(list, StringTable.Lookup(414779078), false);

			foreach (KeyValuePair<NodeId, IList<IReference>> item in list)
			{
				NodeId nodeId = item.Key;
				// Wrapping is deferred; the OpcNodeReference constructor turns the sequence into a
				// list once.
				IEnumerable<OpcReference> references = item.Value.Select(x => new OpcReference(x));

				this.Add(new OpcNodeReference((OpcNodeId)nodeId, references));
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal static IDictionary<NodeId, IList<IReference>> ToReferenceDictionary(IEnumerable<OpcNodeReference> items)
		{
			Dictionary<NodeId, IList<IReference>> dictionary = new Dictionary<NodeId, IList<IReference>>();

			CopyReferencesTo(items, dictionary);

			return dictionary;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal static IDictionary<NodeId, IList<IReference>> BuildReferenceDictionary(IEnumerable<IOpcNodeReferenceAware> handlers, IOpcNode node)
		{
			IEnumerable<OpcNodeReference> items = Enumerable.Empty<OpcNodeReference>();

			// Each handler is asked for its general references and for those of the given node; a
			// null result is skipped.
			foreach (IOpcNodeReferenceAware handler in handlers)
			{
				IEnumerable<OpcNodeReference> _items;

				if ((_items = handler.GetReferences()) != null)
				{
					// Concat is lazy, so no handler sequence runs until the dictionary is built.
					items = items.Concat(_items);
				}

				if ((_items = handler.GetReferences(node)) != null)
				{
					items = items.Concat(_items);
				}
			}

			// References of the same source node coming from several handlers end up merged under
			// one key.
			return ToReferenceDictionary(items);
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal static void CopyReferencesTo(IEnumerable<OpcNodeReference> items, IDictionary<NodeId, IList<IReference>> dictionary)
		{
			foreach (OpcNodeReference item in items)
			{
				IList<IReference> list = null;
				// The source id is unwrapped to the stack NodeId used as key; a source whose id
				// cannot be unwrapped gives a null key, which Dictionary rejects.
				NodeId nodeId = ContainerLookup.Get<IOpcContainer<NodeId>>(item.NodeId)?.Content;

				if (!dictionary.TryGetValue(nodeId, out list))
				{
					list = new List<IReference>();
					dictionary.Add(nodeId, list);
				}

				foreach (OpcReference reference in item.References)
				{
					IReference rc = ContainerUnwrapper.ContentOrDefault<IReference>(reference);

					// Duplicates are dropped using the list's equality check, so copying the same
					// set twice adds nothing.
					if (!list.Contains(rc))
					{
						list.Add(rc);
					}
				}
			}
		}

		/// <name node="OpcNodeReferenceCollection.Add_IOpcNode_OpcNodeId(Default)">
		/// <overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNode">
		/// The address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of address space node to use as the target.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNode" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId)
		{
			// A null direction means both directions are added.
			return this.Add(sourceNode, targetNodeId, default);
		}

		/// <name node="OpcNodeReferenceCollection.Add_IOpcNode_OpcNodeId_OpcReferenceDirection?">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNode">
		/// The address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of address space node to use as the target.
		/// </param>
		/// <param name="direction">
		/// The direction of the reference to be added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNode" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId, OpcReferenceDirection? direction)
		{
			return Add(sourceNode, targetNodeId, direction, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReferenceCollection.Add_IOpcNode_OpcNodeId_OpcReferenceDirection?_OpcReferenceType">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNode">
		/// The address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of address space node to use as the target.
		/// </param>
		/// <param name="direction">
		/// The direction of the reference to be added.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNode" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType)
		{
			OpcNodeId referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);

			return Add(sourceNode, targetNodeId, direction, referenceTypeId);
		}

		/// <name node="OpcNodeReferenceCollection.Add_IOpcNode_OpcNodeId_OpcReferenceDirection?_OpcNodeId">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNode">
		/// The address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of address space node to use as the target.
		/// </param>
		/// <param name="direction">
		/// The direction of the reference to be added.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNode" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c> or the
		/// parameter <paramref name="referenceTypeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId)
		{
			ArgumentValidator.NotNull(sourceNode, StringTable.Lookup(414780692), false);
			ArgumentValidator.NotNull(referenceTypeId, StringTable.Lookup(414791351), false);

			// Without a direction two entries are made: the target becomes the source's parent,
			// and the source becomes the target's child.
			if (!direction.HasValue)
			{
				var sourceReference = this.Add(sourceNode, new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceTypeId));
				// The second entry is keyed by the target id, so its references merge with any
				// existing entry for the target.
				var targetReference = this.Add(targetNodeId, new OpcReference(sourceNode, OpcReferenceDirection.ParentToChild, referenceTypeId));

				return new OpcNodeReference[]
				{
					sourceReference,
					targetReference
				};
			}
			else
			{
				// With a direction only the source node gets an entry.
				var reference = this.Add(sourceNode, new OpcReference(targetNodeId, direction.Value, referenceTypeId));

				return new OpcNodeReference[]
				{
					reference
				};
			}
		}

		/// <name node="OpcNodeReferenceCollection.Add_OpcNodeId_OpcNodeId(Default)">
		/// <overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNodeId">
		/// The identifier of the address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of the address space node to use as the target.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNodeId" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId)
		{
			return this.Add(sourceNodeId, targetNodeId, default);
		}

		/// <name node="OpcNodeReferenceCollection.Add_OpcNodeId_OpcNodeId_OpcReferenceDirection?">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNodeId">
		/// The identifier of the address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of the address space node to use as the target.
		/// </param>
		/// <param name="direction">
		/// The direction of the reference to be added.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNodeId" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction)
		{
			return this.Add(sourceNodeId, targetNodeId, direction, OpcReferenceType.Organizes);
		}

		/// <name node="OpcNodeReferenceCollection.Add_OpcNodeId_OpcNodeId_OpcReferenceDirection?_OpcReferenceType">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNodeId">
		/// The identifier of the address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of the address space node to use as the target.
		/// </param>
		/// <param name="direction">
		/// The direction of the reference to be added.
		/// </param>
		/// <param name="referenceType">
		/// The type of reference being added.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNodeId" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType)
		{
			OpcNodeId referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);

			return Add(sourceNodeId, targetNodeId, direction, referenceTypeId);
		}

		/// <name node="OpcNodeReferenceCollection.Add_OpcNodeId_OpcNodeId_OpcReferenceDirection?_OpcNodeId">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="sourceNodeId">
		/// The identifier of the address space node to use as the source.
		/// </param>
		/// <param name="targetNodeId">
		/// The identifier of the address space node to use as the target.
		/// </param>
		/// <param name="direction">
		/// The direction of the reference to be added.
		/// </param>
		/// <param name="referenceTypeId">
		/// The identifier of the reference type being added.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="sourceNodeId" /> is <c>null</c> or the
		/// parameter <paramref name="targetNodeId" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId)
		{
			ArgumentValidator.NotNull(sourceNodeId, StringTable.Lookup(414780769), false);
			ArgumentValidator.NotNull(referenceTypeId, StringTable.Lookup(414791351), false);

			if (!direction.HasValue)
			{
				// Same pairing as the node overload, keyed purely by ids.
				var sourceReference = this.Add(sourceNodeId, new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceTypeId));
				var targetReference = this.Add(targetNodeId, new OpcReference(sourceNodeId, OpcReferenceDirection.ParentToChild, referenceTypeId));

				return new OpcNodeReference[]
				{
					sourceReference,
					targetReference
				};
			}
			else
			{
				var reference = this.Add(sourceNodeId, new OpcReference(targetNodeId, direction.Value, referenceTypeId));

				return new OpcNodeReference[]
				{
					reference
				};
			}
		}

		/// <name node="OpcNodeReferenceCollection.Add_IOpcNode_IEnumerable(Default)">
		/// <overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="node">
		/// The address space node to use as the source.
		/// </param>
		/// <param name="references">
		/// The collection of references to add to this node.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="node" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference Add(IOpcNode node, IEnumerable<OpcReference> references)
		{
			ArgumentValidator.NotNull(node, StringTable.Lookup(414793813), false);
			ArgumentValidator.NotNull(references, StringTable.Lookup(414782264), false);

			var nodeId = node.Id;
			OpcNodeReference reference = null;

			// One entry per source id: a known id gets the new references appended instead of a
			// second entry, which would throw on the duplicate key.
			if (this.Contains(nodeId))
			{
				reference = this[nodeId];
				// The existing entry keeps its original source (node or id); only its reference
				// list grows.
				reference.References.AddRange(references);
			}
			else
			{
				// The id is read again from the new entry as its key, so a node without an id
				// makes GetKeyForItem return null.
				reference = new OpcNodeReference(node, references);
				base.Add(reference);
			}

			return reference;
		}

		/// <name node="OpcNodeReferenceCollection.Add_IOpcNode_params">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="node">
		/// The address space node to use as the source.
		/// </param>
		/// <param name="references">
		/// The variable number of references to add to this node.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="node" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// </name>
		public OpcNodeReference Add(IOpcNode node, params OpcReference[] references)
		{
			return this.Add(node, (IEnumerable<OpcReference>)references);
		}

		/// <name node="OpcNodeReferenceCollection.Add_OpcNodeId_IEnumerable(Default)">
		/// <overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="nodeId">
		/// The identifier of the address space node to use as the node source.
		/// </param>
		/// <param name="references">
		/// The collection of references to add to this node.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="nodeId" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="nodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public OpcNodeReference Add(OpcNodeId nodeId, IEnumerable<OpcReference> references)
		{
			ArgumentValidator.NotNull(nodeId, StringTable.Lookup(414794845), false);
			ArgumentValidator.NotNull(references, StringTable.Lookup(414782264), false);

			OpcNodeReference reference = null;

			if (this.Contains(nodeId))
			{
				reference = this[nodeId];
				reference.References.AddRange(references);
			}
			else
			{
				reference = new OpcNodeReference(nodeId, references);
				base.Add(reference);
			}

			return reference;
		}

		/// <name node="OpcNodeReferenceCollection.Add_OpcNodeId_params">
		/// <summary>
		/// Adds a new address space node reference to the collection.
		/// </summary>
		/// <param name="nodeId">
		/// The identifier of the address space node to use as the node source.
		/// </param>
		/// <param name="references">
		/// The variable number of references to add to this node.
		/// </param>
		/// <returns>
		/// The node reference object.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The parameter <paramref name="nodeId" /> is <c>null</c> or the parameter
		/// <paramref name="references" /> is <c>null</c>.
		/// </exception>
		/// <exception cref="FormatException">
		/// The parameter <paramref name="nodeId" /> is an invalid <see cref="OpcNodeId" />
		/// object.
		/// </exception>
		/// </name>
		public OpcNodeReference Add(OpcNodeId nodeId, params OpcReference[] references)
		{
			return this.Add(nodeId, (IEnumerable<OpcReference>)references);
		}

		/// <name node="OpcNodeReferenceCollection.InternalReferences(Default)" kind="method">
		/// <overloads>
		/// <summary>
		/// Gets a collection of references across all nodes.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Gets a collection of references across all nodes.
		/// </summary>
		/// <returns>
		/// The collection of references across all nodes.
		/// </returns>
		/// </name>
		internal IDictionary<NodeId, IList<IReference>> ExportReferences()
		{
			return ExportReferences(null);
		}

		/// <name node="OpcNodeReferenceCollection.InternalReferences(IDictionary)" kind="method">
		/// <summary>
		/// Gets a collection of references across all nodes.
		/// </summary>
		/// <param name="references">
		/// The collection of references across all nodes to update.
		/// </param>
		/// <returns>
		/// The collection of references across all nodes.
		/// </returns>
		/// </name>
		internal IDictionary<NodeId, IList<IReference>> ExportReferences(IDictionary<NodeId, IList<IReference>> references)
		{
			// A null argument gets a new dictionary; otherwise the references are merged into the
			// caller's dictionary and it is returned.
			if (references == null)
			{
				references = new Dictionary<NodeId, IList<IReference>>();
			}

			CopyReferencesTo(this, references);

			return references;
		}

		/// <summary>
		/// Extracts the key from the specified element.
		/// </summary>
		/// <param name="item">
		/// The element from which to extract the key.
		/// </param>
		/// <returns>
		/// The key for the specified element.
		/// </returns>
		protected override OpcNodeId GetKeyForItem(OpcNodeReference item)
		{
			ArgumentValidator.NotNull(item, StringTable.Lookup(414810001), false);

			// The key comes from NodeId, which for a node-backed entry reads the node's current
			// id; changing that id later leaves the stored key stale.
			return item.NodeId;
		}
		#endregion
	}
}
