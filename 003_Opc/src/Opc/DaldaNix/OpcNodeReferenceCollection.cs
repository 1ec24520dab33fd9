/*
 * Stores node references keyed by node ID, so that each node ID maps to one entry whose references
 * are merged, and converts between these entries and maps from stack node IDs to lists of stack
 * references. The paired Add overloads turn a reference type enum into its node ID and then add
 * either one entry or two mirrored entries. The single-node Add overloads reuse an existing entry
 * when the key is present. FillReferenceMap is shared by both BuildReferenceMap overloads and by
 * ToReferenceMap, while the internal constructor performs the reverse conversion from a map.
 */
namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Opc.Ua;

    /// <summary>
    /// A collection of unique node references with a unqiue node reference is identified by it's NodeId.
    /// </summary>
    public class OpcNodeReferenceCollection
    : KeyedCollection<OpcNodeId, OpcNodeReference>
    {
        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReferenceCollection"/> class.
        /// </summary>
        public OpcNodeReferenceCollection()
        { }

        /// <summary>
        /// Each map entry becomes one OpcNodeReference keyed by the cast node ID, with each stack
        /// reference wrapped in an OpcReference. The lazy Select is materialized by the
        /// OpcNodeReference constructor, which calls ToList. As in any KeyedCollection, base.Add
        /// throws if two keys compare equal.
        /// </summary>
        internal OpcNodeReferenceCollection(IDictionary<Opc.Ua.NodeId, IList<IReference>> dictionary)
        {
            Guard.ThrowIfNullDeep(dictionary, nameof(dictionary), false);

            foreach (var entry in dictionary) {
                var targetNodeId = entry.Key;
                IEnumerable<OpcReference> references = entry.Value.Select(x => new OpcReference(x));
                base.Add(new OpcNodeReference((OpcNodeId)targetNodeId, references));
            }
        }

        /// <summary>
        /// Always returns a new dictionary, so the caller owns the result.
        /// </summary>
        internal static IDictionary<Opc.Ua.NodeId, IList<IReference>> BuildReferenceMap(IEnumerable<OpcNodeReference> references)
        {
            var dictionary = new Dictionary<Opc.Ua.NodeId, IList<IReference>>();
            OpcNodeReferenceCollection.FillReferenceMap(references, dictionary);
            return dictionary;
        }

        internal static IDictionary<Opc.Ua.NodeId, IList<IReference>> BuildReferenceMap(IEnumerable<IOpcNodeReferenceAware> items, IOpcNode targetNode)
        {
            IEnumerable<OpcNodeReference> referenceSets = Enumerable.Empty<OpcNodeReference>();

            foreach (var item in items) {
                var universalReferenceSets = item.GetReferences();

                if (universalReferenceSets != null) {
                    referenceSets = referenceSets.Concat(universalReferenceSets);
                }

                var targetReferenceSets = item.GetReferences(targetNode);

                if (targetReferenceSets != null) {
                    referenceSets = referenceSets.Concat(targetReferenceSets);
                }
            }

            return OpcNodeReferenceCollection.BuildReferenceMap(referenceSets);
        }

        internal static void FillReferenceMap(IEnumerable<OpcNodeReference> references, IDictionary<Opc.Ua.NodeId, IList<IReference>> dictionary)
        {
            foreach (var reference in references) {
                IList<IReference> referenceEntries = null;

                // The dictionary key is the stack node ID wrapped by the reference's NodeId, which
                // falls back to Node.Id when only a node was given.
                var targetNodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(reference.NodeId)?.Content;

                if (!dictionary.TryGetValue(targetNodeId, out referenceEntries)) {
                    referenceEntries = new List<IReference>();
                    dictionary.Add(targetNodeId, referenceEntries);
                }

                foreach (var referenceEntry in reference.References) {
                    // The list stores the stack object unwrapped from each OpcReference, not the
                    // wrapper.
                    var referenceEntryContent = ContainerExtensions.GetContent<IReference>(referenceEntry);

                    if (!referenceEntries.Contains(referenceEntryContent)) {
                        referenceEntries.Add(referenceEntryContent);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds the specified node references to the target node.
        /// </summary>
        public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId)
        {
            return this.Add(sourceNode, targetNodeId, null);
        }

        /// <summary>
        /// Adds the specified node references to the target node.
        /// </summary>
        public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId, OpcReferenceDirection? direction)
        {
            return this.Add(sourceNode, targetNodeId, direction, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Adds the specified node references to the target node.
        /// </summary>
        public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType)
        {
            var referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);
            return this.Add(sourceNode, targetNodeId, direction, referenceTypeId);
        }

        /// <summary>
        /// Adds the specified node references to the target node.
        /// </summary>
        public OpcNodeReference[] Add(IOpcNode sourceNode, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId)
        {
            Guard.ThrowIfNullDeep(sourceNode, nameof(sourceNode), false);
            Guard.ThrowIfNullDeep(referenceTypeId, nameof(referenceTypeId), false);

            // A null direction records the link from both sides. For source S and target T, S
            // receives a ChildToParent reference to T and T receives a ParentToChild reference to
            // S. The returned array holds S's entry first. If T equals S's ID, both references
            // land in the same entry, and that instance appears twice in the array.
            if (!direction.HasValue) {
                var reference1 = this.Add(sourceNode, new[] { new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceTypeId) });
                var reference2 = this.Add(targetNodeId, new[] { new OpcReference(sourceNode, OpcReferenceDirection.ParentToChild, referenceTypeId) });
                return new[] { reference1, reference2 };
            }

            // With an explicit direction, only the source's entry changes.
            var reference = this.Add(sourceNode, new[] { new OpcReference(targetNodeId, direction.Value, referenceTypeId) });
            return new[] { reference };
        }

        /// <summary>
        /// Adds the specified node references.
        /// </summary>
        public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId)
        {
            return this.Add(sourceNodeId, targetNodeId, null);
        }

        /// <summary>
        /// Adds the specified node references.
        /// </summary>
        public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction)
        {
            return this.Add(sourceNodeId, targetNodeId, direction, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Adds the specified node references.
        /// </summary>
        public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType)
        {
            var referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);
            return this.Add(sourceNodeId, targetNodeId, direction, referenceTypeId);
        }

        /// <summary>
        /// Adds the specified node references.
        /// </summary>
        public OpcNodeReference[] Add(OpcNodeId sourceNodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId)
        {
            Guard.ThrowIfNullDeep(sourceNodeId, nameof(sourceNodeId), false);
            Guard.ThrowIfNullDeep(referenceTypeId, nameof(referenceTypeId), false);

            if (!direction.HasValue) {
                var reference1 = this.Add(sourceNodeId, new[] { new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceTypeId) });
                var reference2 = this.Add(targetNodeId, new[] { new OpcReference(sourceNodeId, OpcReferenceDirection.ParentToChild, referenceTypeId) });
                return new[] { reference1, reference2 };
            }

            var reference = this.Add(sourceNodeId, new[] { new OpcReference(targetNodeId, direction.Value, referenceTypeId) });
            return new[] { reference };
        }

        /// <summary>
        /// Adds the specified node references to the target node.
        /// </summary>
        public OpcNodeReference Add(IOpcNode node, IEnumerable<OpcReference> references)
        {
            Guard.ThrowIfNullDeep(node, nameof(node), false);
            Guard.ThrowIfNullDeep(references, nameof(references), false);

            var nodeId = node.Id;
            OpcNodeReference nodeReference = null;

            // The lookup uses the key that GetKeyForItem derives. An existing entry keeps whatever
            // node or ID it was created with, so an entry created from an ID alone still has a
            // null Node after this call. The new references are merged through AddUnique instead
            // of replacing the old ones.
            if (this.Contains(nodeId)) {
                nodeReference = base[nodeId];
                nodeReference.References.AddUnique(references);
            }
            else {
                nodeReference = new OpcNodeReference(node, references);
                base.Add(nodeReference);
            }

            return nodeReference;
        }

        /// <summary>
        /// Adds the specified node references to the target node.
        /// </summary>
        public OpcNodeReference Add(IOpcNode node, params OpcReference[] references)
        {
            return this.Add(node, (IEnumerable<OpcReference>)references);
        }

        /// <summary>
        /// Adds the specified node references.
        /// </summary>
        public OpcNodeReference Add(OpcNodeId nodeId, IEnumerable<OpcReference> references)
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);
            Guard.ThrowIfNullDeep(references, nameof(references), false);

            var nodeIdCopy = nodeId;
            OpcNodeReference nodeReference = null;

            // This matches the node overload, except that a new entry carries only the ID, so its
            // Node is null.
            if (this.Contains(nodeIdCopy)) {
                nodeReference = base[nodeIdCopy];
                nodeReference.References.AddUnique(references);
            }
            else {
                nodeReference = new OpcNodeReference(nodeIdCopy, references);
                base.Add(nodeReference);
            }

            return nodeReference;
        }

        /// <summary>
        /// Adds the specified node references.
        /// </summary>
        public OpcNodeReference Add(OpcNodeId nodeId, params OpcReference[] references)
        {
            return this.Add(nodeId, (IEnumerable<OpcReference>)references);
        }

        internal IDictionary<Opc.Ua.NodeId, IList<IReference>> ToReferenceMap()
        {
            return this.ToReferenceMap(null);
        }

        /// <summary>
        /// Passing an existing dictionary merges this collection into it. Lists that already exist
        /// are extended without duplicates, and the same instance is returned. Passing null starts
        /// an empty map.
        /// </summary>
        internal IDictionary<Opc.Ua.NodeId, IList<IReference>> ToReferenceMap(IDictionary<Opc.Ua.NodeId, IList<IReference>> dictionary)
        {
            if (dictionary == null) {
                dictionary = new Dictionary<Opc.Ua.NodeId, IList<IReference>>();
            }

            OpcNodeReferenceCollection.FillReferenceMap(this, dictionary);
            return dictionary;
        }

        #region Overrides

        /// <summary>
        /// Extracts the key from the specified element (this is the NodeId in this case).
        /// </summary>
        protected override OpcNodeId GetKeyForItem(OpcNodeReference item)
        {
            // Null items are rejected here, so they can never enter the collection.
            Guard.ThrowIfNullDeep(item, nameof(item), false);
            return item.NodeId;
        }

        #endregion
    }
}
