namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// A collection of node IDs which keeps an optional underlying stack collection in sync.
    /// </summary>
    public class OpcNodeIdCollection
    : Collection<OpcNodeId>, IOpcContainer<Opc.Ua.NodeIdCollection>, IOpcContainer
    {
        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdCollection"/> class.
        /// </summary>
        public OpcNodeIdCollection()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdCollection"/> class.
        /// </summary>
        public OpcNodeIdCollection(IList<OpcNodeId> list)
        : base(list)
        { }

        /// <summary>
        /// Wraps an existing stack collection and keeps it in step from then on. Items are added
        /// before the content field is set, so the loop does not push them back into the list they
        /// came from.
        /// </summary>
        internal OpcNodeIdCollection(Opc.Ua.NodeIdCollection content)
        : this()
        {
            // The stack list is required here; the public constructors leave content null, and
            // then the overrides update only this collection.
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            foreach (Opc.Ua.NodeId nodeId in content) {
                this.Add(new OpcNodeId(nodeId));
            }

            // Assigned last on purpose: setting it before the loop would make each Add also insert
            // into content, doubling every entry.
            this.content = content;
        }

        #endregion
        #region Interface: IOpcContainer

        /// <summary>
        /// Null when the collection was built from the public constructors, so callers must handle
        /// a missing stack list.
        /// </summary>
        Opc.Ua.NodeIdCollection IOpcContainer<Opc.Ua.NodeIdCollection>.Content => this.content;

        object IOpcContainer.Content => this.content;

        #endregion
        #region Overrides

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // The base call runs first, so if it throws, content is left untouched and both lists
            // still match.
            base.ClearItems();

            if (this.content != null) {
                this.content.Clear();
            }
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        protected override void InsertItem(int index, OpcNodeId item)
        {
            // Indexes match one to one because both lists change at the same position after every
            // edit; any direct change to content breaks that match.
            base.InsertItem(index, item);

            if (this.content != null) {
                // An item that does not expose a stack node ID, or a null item, inserts null here
                // so the positions still line up.
                this.content.Insert(index, ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(item)?.Content);
            }
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // The same index is removed from both lists; this depends on the two lists never
            // having drifted apart.
            base.RemoveItem(index);

            if (this.content != null) {
                this.content.RemoveAt(index);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        protected override void SetItem(int index, OpcNodeId item)
        {
            base.SetItem(index, item);

            if (this.content != null) {
                // A replacement follows the same rule as an insert: a missing inner ID is stored
                // as null in content.
                this.content[index] = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(item)?.Content;
            }
        }

        #endregion
        #region Non-Public Members

        /// <summary>
        /// Null means there is no stack list to mirror, and the four overrides skip syncing.
        /// </summary>
        private readonly Opc.Ua.NodeIdCollection content;

        #endregion
    }
}
