/*
 * Exposes OPC UA NodeState objects as a read-only list of IOpcNode. Each instance is backed either
 * by a list or by a NodeId-keyed dictionary, and every member branches on which field is set.
 * Nodes are wrapped on each read through ExportOPCNode, so no wrapper is cached and repeated reads
 * return new wrappers. Every mutating member throws NotSupportedException.
 */
using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Count = {Count}")]
    public class OpcReadOnlyNodeCollection : IList<IOpcNode>, IList
    {
        #region Fields

        private static OpcReadOnlyNodeCollection empty;

        /// <summary>
        /// Exactly one of nodeList and nodeMap is non-null, as set by the constructor used. Members
        /// test nodeList first and otherwise assume nodeMap.
        /// </summary>
        private readonly IList<NodeState> nodeList;
        private readonly IDictionary<NodeId, NodeState> nodeMap;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Copies the sequence into a new list, so later changes to the source are not seen.
        /// </summary>
        internal OpcReadOnlyNodeCollection(IEnumerable<NodeState> nodes)
        {
            ArgumentGuard.IsNotNull(nodes, nameof(nodes), false);

            this.nodeList = new List<NodeState>(nodes);
        }

        /// <summary>
        /// Keeps the given list itself without copying, so changes the caller makes to it later
        /// show through this collection.
        /// </summary>
        internal OpcReadOnlyNodeCollection(IList<NodeState> nodes)
        {
            ArgumentGuard.IsNotNull(nodes, nameof(nodes), false);

            this.nodeList = nodes;
        }

        /// <summary>
        /// Keeps the given dictionary without copying. Positions then follow the order in which its
        /// Values enumerate.
        /// </summary>
        internal OpcReadOnlyNodeCollection(IDictionary<NodeId, NodeState> nodes)
        {
            ArgumentGuard.IsNotNull(nodes, nameof(nodes), false);

            this.nodeMap = nodes;
        }
        #endregion Constructors

        #region Properties

        public static OpcReadOnlyNodeCollection Empty
        {
            get
            {
                if (OpcReadOnlyNodeCollection.empty == null)
                {
                    // The cast makes the list-wrapping constructor the chosen one, so the shared
                    // empty instance wraps a list that nothing else holds.
                    OpcReadOnlyNodeCollection.empty = new OpcReadOnlyNodeCollection((IList<NodeState>)new List<NodeState>());
                }

                return OpcReadOnlyNodeCollection.empty;
            }
        }

        public int Count
        {
            get { return (this.nodeList != null ? this.nodeList.Count : this.nodeMap.Count); }
        }

        bool IList.IsFixedSize
        {
            get { return true; }
        }

        bool ICollection<IOpcNode>.IsReadOnly
        {
            get { return true; }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Builds a new wrapped list on every access rather than returning stored items.
        /// </summary>
        protected IList<IOpcNode> Items
        {
            get
            {
                if (this.nodeList != null)
                {
                    return this.nodeList.Select(x => ExportOPCNode(x)).ToList();
                }
                else
                {
                    return this.nodeMap.Values.Select(x => ExportOPCNode(x)).ToList();
                }
            }
        }

        public IOpcNode this[int index]
        {
            // In dictionary mode ElementAt walks Values from the start, so each positional read
            // costs time linear in the index.
            get { return ExportOPCNode((this.nodeList != null ? this.nodeList[index] : this.nodeMap.Values.ElementAt(index))); }
        }

        public IOpcNode this[OpcNodeId id]
        {
            // In list mode this is a linear scan comparing NodeIds with ==. In map mode it is a
            // key lookup. In either mode a missing id ends in KeyNotFoundException rather than
            // null.
            get
            {
                if (this.nodeList != null)
                {
                    var idId = NodeIdConverter2.Unwrap<NodeId>(id);

                    for (int i = 0, n = this.nodeList.Count; i < n; i++)
                    {
                        var node = this.nodeList[i];

                        if (node.NodeId == idId)
                        {
                            return ExportOPCNode(node);
                        }
                    }
                }
                else
                {
                    if (this.nodeMap.TryGetValue(NodeIdConverter2.Unwrap<NodeId>(id), out var node))
                    {
                        return ExportOPCNode(node);
                    }
                }

                throw new KeyNotFoundException();
            }
        }

        IOpcNode IList<IOpcNode>.this[int index]
        {
            get { return ExportOPCNode((this.nodeList != null ? this.nodeList[index] : this.nodeMap.Values.ElementAt(index))); }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return ExportOPCNode((this.nodeList != null ? this.nodeList[index] : this.nodeMap.Values.ElementAt(index))); }
            set { throw new NotSupportedException(); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Maps null to null. If the converter gives no result, it falls back to a plain OpcNode
        /// wrapper around the state.
        /// </summary>
        private static IOpcNode ExportOPCNode(NodeState nodeState)
        {
            if (nodeState == null)
            {
                return null;
            }

            IOpcNode opcNode = NodeIdConverter.Convert(nodeState);

            if (opcNode == null)
            {
                return new OpcNode(nodeState);
            }

            return opcNode;
        }

        /// <summary>
        /// This and every other mutating member throws NotSupportedException, which matches
        /// IsReadOnly and IsFixedSize reporting true.
        /// </summary>
        void ICollection<IOpcNode>.Add(IOpcNode value)
        {
            throw new NotSupportedException();
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void ICollection<IOpcNode>.Clear()
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(IOpcNode value)
        {
            ArgumentGuard.IsNotNull(value, nameof(value), false);

            if (this.nodeList != null)
            {
                // List mode converts the node back into a state and relies on the list's equality
                // check. Map mode uses only the node's Id as a key.
                return this.nodeList.Contains(NodeIdConverter.Convert(value));
            }
            else
            {
                return this.nodeMap.ContainsKey((NodeId)value.Id);
            }
        }

        public bool Contains(OpcNodeId id)
        {
            ArgumentGuard.IsNotNull(id, nameof(id), false);

            var idId = NodeIdConverter2.Unwrap<NodeId>(id);

            if (this.nodeList != null)
            {
                for (int i = 0, n = this.nodeList.Count; i < n; i++)
                {
                    var node = this.nodeList[i];

                    // The null-conditional chain skips null entries or entries with null NodeIds
                    // instead of throwing.
                    if (node?.NodeId?.Equals(idId) == true)
                    {
                        return true;
                    }
                }
            }
            else
            {
                return this.nodeMap.ContainsKey(idId);
            }

            return false;
        }

        bool IList.Contains(object value)
        {
            return (value is IOpcNode node && Contains(node));
        }

        /// <summary>
        /// Copies the raw states into a scratch array of the target's length, starting at index,
        /// and wraps every slot. Then it copies Count entries from index onward. For example, with
        /// an array of length 5, index 2 and Count 3, scratch slots 2 to 4 are filled and then
        /// copied to array slots 2 to 4.
        /// </summary>
        public void CopyTo(IOpcNode[] array, int index)
        {
            ArgumentGuard.IsNotNull(array, nameof(array), false);

            NodeState[] itemArray = new NodeState[array.Length];

            if (this.nodeList != null)
            {
                this.nodeList.CopyTo(itemArray, index);
            }
            else
            {
                this.nodeMap.Values.CopyTo(itemArray, index);
            }

            var target = itemArray.Select(x => ExportOPCNode(x)).ToArray();
            Array.Copy(target, index, array, index, this.Count);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ArgumentGuard.IsNotNull(array, nameof(array), false);

            if (array.Rank != 1 || array.GetLowerBound(0) != 0)
            {
                throw new ArgumentException();
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Checks that the remaining room fits every element. For example, a length-5 array
            // with index 3 has room for 2, so a Count of 3 throws.
            if (array.Length - index < this.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            var elementType = array.GetType().GetElementType();
            var nodeType = typeof(IOpcNode);

            // The element type must be able to hold IOpcNode, so object[] is accepted too.
            bool correctTargetArrayType = elementType.IsAssignableFrom(nodeType);

            if (!correctTargetArrayType)
            {
                throw new ArgumentException();
            }

            // Map mode takes a snapshot of Values so that elements can be read by position in the
            // loop.
            var itemArray = this.nodeList ?? this.nodeMap.Values.ToList();
            int itemCount = itemArray.Count;

            try
            {
                for (int i = 0; i < itemCount; i++)
                {
                    array.SetValue(ExportOPCNode(itemArray[i]), index++);
                }
            }
            catch (ArrayTypeMismatchException)
            {
                throw new ArgumentException();
            }
        }

        public IEnumerator<IOpcNode> GetEnumerator()
        {
            // Wrapping is lazy, so each step of each enumeration creates a wrapper for that
            // element.
            return (this.nodeList != null ? this.nodeList : this.nodeMap.Values).Select(x => ExportOPCNode(x)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(IOpcNode value)
        {
            ArgumentGuard.IsNotNull(value, nameof(value), false);

            if (this.nodeList != null)
            {
                return this.nodeList.IndexOf(NodeIdConverter.Convert(value));
            }
            else
            {
                // Map mode searches a snapshot of Keys by the node's Id. This gives a position
                // only where Keys and Values enumerate in the same order.
                return this.nodeMap.Keys.ToList().IndexOf((NodeId)value.Id);
            }
        }

        int IList.IndexOf(object value)
        {
            // Values that are not IOpcNode give -1 instead of throwing.
            var o = (value as IOpcNode);

            if (o == null)
            {
                return -1;
            }

            return IndexOf(o);
        }

        void IList<IOpcNode>.Insert(int index, IOpcNode value)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        bool ICollection<IOpcNode>.Remove(IOpcNode value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList<IOpcNode>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
        #endregion Methods
    }
}
