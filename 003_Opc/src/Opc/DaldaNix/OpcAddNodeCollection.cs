/*
 * Holds add-node commands, optionally limited to a node category, and can rebuild them from a
 * stack-level AddNodesItemCollection. Every insertion and replacement passes through the sealed
 * InsertItem and SetItem overrides, so Add, Insert and the indexer all apply the same category
 * check.
 */
using System;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    using UaAddNode = Opc.Ua.AddNodesItem;
    using UaAddNodeCollection = Opc.Ua.AddNodesItemCollection;
    using UaNodeClass = Opc.Ua.NodeClass;

    /// <summary>
    /// The <see cref="OpcAddNodeCollection"/> class contains a list of
    /// entities to add to an object in a server's address space.
    /// </summary>
    public class OpcAddNodeCollection : Collection<OpcAddNode>
    {
        /// <summary>
        /// When null, any category is accepted. When set, an item is accepted only if this value
        /// has every flag of the item's category, as tested by Enum.HasFlag.
        /// </summary>
        private readonly OpcNodeCategory? category;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodeCollection"/>
        /// class.
        /// </summary>
        public OpcAddNodeCollection()
        { }

        /// <summary>
        /// Limits the collection to the given category or categories; the limit applies to every
        /// later addition.
        /// </summary>
        internal OpcAddNodeCollection(OpcNodeCategory category)
            : this() =>
            this.category = category;

        internal OpcAddNodeCollection(UaAddNodeCollection list)
        {
            Guard.ThrowIfNullDeep(list, nameof(list), false);
            foreach (UaAddNode command in list)
            {
                // Each stack item is wrapped by the type that matches its node class, and any
                // other class falls back to the generic ImportedAddNode. The category field stays
                // null in this constructor, so imported items are never filtered.
                switch (command.NodeClass)
                {
                    case UaNodeClass.Object:
                        Add(new OpcAddObjectNode.ImportedObjectNode(command));
                        break;
                    case UaNodeClass.ObjectType:
                        Add(new OpcAddObjectTypeNode(command));
                        break;
                    case UaNodeClass.Variable:
                        Add(new OpcAddVariableNode.CustomVariableNode(command));
                        break;
                    case UaNodeClass.VariableType:
                        Add(new OpcAddVariableTypeNode(command));
                        break;
                    default:
                        Add(new OpcAddNode.ImportedAddNode(command));
                        break;
                }
            }
        }

        /// <inheritdoc/>
        protected sealed override void InsertItem(Int32 index, OpcAddNode item)
        {
            // Sealed so that derived collections cannot bypass the check; Collection<T>.Add and
            // Insert both end up here.
            if (this.category == null || this.category.Value.HasFlag(item.Category))
            {
                base.InsertItem(index, item);
            }
            else
            {
                throw new ArgumentException("The category of item is not allowed.");
            }
        }

        /// <inheritdoc/>
        protected sealed override void SetItem(Int32 index, OpcAddNode item)
        {
            // Same rule as InsertItem, applied to replacements made through the indexer, so a
            // replaced item cannot bring in a disallowed category.
            if (this.category == null || this.category.Value.HasFlag(item.Category))
            {
                base.SetItem(index, item);
            }
            else
            {
                throw new ArgumentException("The category of item is not allowed.");
            }
        }
    }
}
