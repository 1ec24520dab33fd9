using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only list of <see cref="IOpcNode"/> items.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public partial class OpcReadOnlyNodeCollection : IList<IOpcNode>, IList
    {
        #region Constructors

        internal OpcReadOnlyNodeCollection(IEnumerable<NodeState> nodes)
        {
            ArgumentValidator.Validate(nodes, nameof(nodes), false);

            // This overload copies the sequence into its own list, so later changes to the source
            // are not seen.
            this.nodeList = new List<NodeState>(nodes);
        }

        internal OpcReadOnlyNodeCollection(IList<NodeState> nodes)
        {
            ArgumentValidator.Validate(nodes, nameof(nodes), false);

            // This overload keeps the caller's list, so later changes to it show through this
            // collection.
            this.nodeList = nodes;
        }

        /// <summary>
        /// When built from a dictionary, nodeList stays null, and every member checks for that to
        /// choose between the list and the dictionary.
        /// </summary>
        internal OpcReadOnlyNodeCollection(IDictionary<NodeId, NodeState> nodes)
        {
            ArgumentValidator.Validate(nodes, nameof(nodes), false);

            this.nodeDictionary = nodes;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets an empty read-only node collection.
        /// </summary>
        public static OpcReadOnlyNodeCollection Empty
        {
            get
            {
                // The check and the assignment are not locked, so two threads can each build an
                // instance; both are empty, so either result is usable.
                if (OpcReadOnlyNodeCollection.emptyInstance is null)
                    OpcReadOnlyNodeCollection.emptyInstance = new OpcReadOnlyNodeCollection(new List<NodeState>());

                return OpcReadOnlyNodeCollection.emptyInstance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection has a fixed
        /// size.
        /// </summary>
        bool IList.IsFixedSize
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        bool ICollection<IOpcNode>.IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        bool IList.IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the list is synchronized
        /// (thread safe).
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the
        /// collection.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the number of nodes contained in the <see cref="OpcReadOnlyNodeCollection"/>.
        /// </summary>
        public int Count
        {
            get
            {
                // Exactly one of nodeList and nodeDictionary is set, and a null list means the
                // dictionary is the store.
                if (this.nodeList is null)
                    return this.nodeDictionary.Count;

                return this.nodeList.Count;
            }
        }

        /// <summary>
        /// Gets the read-only node item at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the read-only node item.
        /// </param>
        /// <returns>
        /// The <see cref="IOpcNode"/> item at the specified <paramref name="index"/>.
        /// </returns>
        public IOpcNode this[int index]
        {
            get
            {
                // Index access on the dictionary goes through ElementAt and walks the values each
                // time, so the order is the dictionary's enumeration order.
                if (this.nodeList is null)
                    return OpcReadOnlyNodeCollection.ToNode(this.nodeDictionary.Values.ElementAt(index));

                // A new wrapper is built on every access, so two reads of one index may give
                // different IOpcNode instances.
                return OpcReadOnlyNodeCollection.ToNode(this.nodeList[index]);
            }
        }

        /// <summary>
        /// Gets the node with the specified <paramref name="id"/> from the 
        /// <see cref="OpcReadOnlyNodeCollection"/>.
        /// </summary>
        /// <param name="id">
        /// The identifier of the <see cref="IOpcNode">node</see> to retrieve.
        /// </param>
        /// <returns>
        /// The <see cref="IOpcNode">node</see> with the specified <paramref name="id"/>.
        /// </returns>
        /// <exception cref="KeyNotFoundException">No node with the <paramref name="id"/> is found.</exception>
        public IOpcNode this[OpcNodeId id]
        {
            get
            {
                if (this.nodeList is null)
                {
                    // A null id, or one that does not expose a NodeId container, gives a null key,
                    // and TryGetValue then throws for a null key.
                    var nodeId = ContentAccessor.ToCore<IOpcContainer<NodeId>>(id)?.Content;

                    if (this.nodeDictionary.TryGetValue(nodeId, out var node))
                        return OpcReadOnlyNodeCollection.ToNode(node);

                    throw new KeyNotFoundException();
                }

                // iterate manually
                // it performs considerably faster 
                // compared to LINQ enumerators

                var nodeIdValue = ContainerCast.GetValue(id);

                for (var index = 0; index < this.nodeList.Count; index++)
                {
                    var node = this.nodeList[index];

                    // On the list path the comparison uses the NodeId operator and returns the
                    // first match when ids repeat.
                    if (node.NodeId == nodeIdValue)
                        return OpcReadOnlyNodeCollection.ToNode(node);
                }

                throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Gets or sets the read-only node item at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the read-only node item.
        /// </param>
        /// <returns>
        /// The <see cref="IOpcNode"/> item at the specified <paramref name="index"/>.
        /// </returns>
        IOpcNode IList<IOpcNode>.this[int index]
        {
            get
            {
                if (this.nodeList is null)
                    return OpcReadOnlyNodeCollection.ToNode(this.nodeDictionary.Values.ElementAt(index));

                return OpcReadOnlyNodeCollection.ToNode(this.nodeList[index]);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>
        /// The element at the specified index.
        /// </returns>
        object IList.this[int index]
        {
            get
            {
                if (this.nodeList is null)
                    return OpcReadOnlyNodeCollection.ToNode(this.nodeDictionary.Values.ElementAt(index));

                return OpcReadOnlyNodeCollection.ToNode(this.nodeList[index]);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the underlying list of nodes.
        /// </summary>
        protected IList<IOpcNode> Items
        {
            get
            {
                // Items builds a new list of wrapped nodes on each get, so changes to the result
                // never reach the collection.
                if (this.nodeList is null)
                    return this.nodeDictionary.Values
                        .Select(OpcReadOnlyNodeCollection.ToNode)
                        .ToList();

                return this.nodeList.Select(OpcReadOnlyNodeCollection.ToNode)
                    .ToList();
            }
        }

        #endregion

        #region Methods

        private static IOpcNode ToNode(NodeState node)
        {
            // A null entry stays null instead of being wrapped.
            if (node is null)
                return null;

            // A wrapper from the factory is preferred, and OpcNode is used only when the factory
            // returns null.
            var optimizedNode = NodeWrapperFactory.Wrap(node);

            if (optimizedNode != null)
                return optimizedNode;

            return new OpcNode(node);
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <param name="item">This param will be ignored.</param>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void ICollection<IOpcNode>.Add(IOpcNode item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds an item to the <see cref="IList" />.
        /// </summary>
        /// <param name="value">This param will be ignored.</param>
        /// <returns>
        /// The index of the added item.
        /// </returns>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void ICollection<IOpcNode>.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Determines whether the <see cref="OpcReadOnlyNodeCollection"/> contains 
        /// node with the specified <paramref name="value"/>.
        /// </summary>
        /// <param name="value">
        /// The <see cref="IOpcNode">node</see> to locate in the 
        /// <see cref="OpcReadOnlyNodeCollection"/>.
        /// </param>
        /// <returns>
        /// <c>true</c> if the <paramref name="value"/> is found; 
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        public bool Contains(IOpcNode value)
        {
            ArgumentValidator.Validate(value, nameof(value), false);

            if (this.nodeList is null)
                return this.nodeDictionary.ContainsKey((NodeId)value.Id);

            return this.nodeList.Contains(NodeWrapperFactory.Unwrap(value));
        }

        /// <summary>
        /// Determines whether the <see cref="OpcReadOnlyNodeCollection"/> contains 
        /// node with the specified <paramref name="id"/>.
        /// </summary>
        /// <param name="id">
        /// The identifier of the <see cref="IOpcNode">node</see> to locate in the 
        /// <see cref="OpcReadOnlyNodeCollection"/>.
        /// </param>
        /// <returns>
        /// <c>true</c> if the <paramref name="id"/> is found; 
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="id"/> is <c>null</c>.</exception>
        public bool Contains(OpcNodeId id)
        {
            ArgumentValidator.Validate(id, nameof(id), false);

            var nodeId = ContentAccessor.ToCore<IOpcContainer<NodeId>>(id)?.Content;

            if (this.nodeList is null)
                return this.nodeDictionary.ContainsKey(nodeId);
            
            // iterate manually
            // it performs considerably faster 
            // compared to LINQ enumerators

            for (var index = 0; index < this.nodeList.Count; index++)
            {
                // Null entries and entries with no NodeId are skipped instead of failing the
                // comparison.
                var node = this.nodeList[index]?.NodeId;

                if (node is null)
                    continue;

                if (node.Equals(nodeId))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the <see cref="OpcReadOnlyNodeCollection"/> contains 
        /// the specified object.
        /// </summary>
        /// <param name="value">
        /// The object to locate in the read-only collection.
        /// </param>
        /// <returns>
        /// <c>true</c> if the <paramref name="value"/> is found; 
        /// otherwise, <c>false</c>.
        /// </returns>
        bool IList.Contains(object value)
        {
            var node = value as IOpcNode;

            // Objects that are not IOpcNode give false rather than an exception.
            if (node is null)
                return false;

            return this.Contains(node);
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, 
        /// starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional array that is the destination of the nodes 
        /// copied from this collection.
        /// </param>
        /// <param name="index">
        /// The zero-based index in the <paramref name="array"/> at which 
        /// copying begins.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="array"/> is <c>null</c>.</exception>
        public void CopyTo(IOpcNode[] array, int index)
        {
            // read-only node collection doesn't have 
            // underlying array containing its elements! 

            ArgumentValidator.Validate(array, nameof(array), false);

            // The staging array is as long as the target and filled from the same index, so the
            // final copy keeps each node at its target position; for example, 3 nodes copied at
            // index 2 into a 5-slot array land in slots 2 to 4.
            var items = new NodeState[array.Length];

            if (this.nodeList is null)
                this.nodeDictionary.Values.CopyTo(items, index);
            else
                this.nodeList.CopyTo(items, index);

            // instances of 'NodeState' are held by the node collection
            // and converted to node objects when copied

            var itemArray = items.Select(OpcReadOnlyNodeCollection.ToNode)
                                 .ToArray();

            // Only Count elements are copied from index, so target slots outside that range are
            // left as they were.
            Array.Copy(itemArray, index, array, index, this.Count);
        }

        /// <summary>
        /// Copies the entire <see cref="OpcReadOnlyNodeCollection"/> to a compatible 
        /// one-dimensional <see cref="Array"/>, starting at the specified index of 
        /// the target array.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional <see cref="Array"/> that is the destination 
        /// of the elements copied from <see cref="OpcReadOnlyNodeCollection"/>.
        /// The <see cref="Array"/> must have zero-based indexing.
        /// </param>
        /// <param name="index">
        /// The zero-based index in <paramref name="array"/> at which copying 
        /// begins.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="array"/> is <c>null</c>.</exception>
        void ICollection.CopyTo(Array array, int index)
        {
            // read-only node collection doesn't have 
            // underlying array containing its elements! 

            ArgumentValidator.Validate(array, nameof(array), false);

            // Only zero-based, one-dimensional arrays are accepted, as ICollection.CopyTo
            // requires.
            if (array.Rank != 1 || array.GetLowerBound(0) != 0)
                throw new ArgumentException();

            if (index < 0)
                throw new ArgumentOutOfRangeException();

            // The free space after index must hold every node; for example, a 5-slot array at
            // index 3 holds only 2 nodes.
            if (array.Length - index < this.Count)
                throw new ArgumentOutOfRangeException();

            var elementType = array.GetType().GetElementType();
            var itemType = typeof(IOpcNode);

            // The element type must be able to hold IOpcNode, so object[] is accepted too.
            var canCopyItems = elementType.IsAssignableFrom(itemType);

            if (!canCopyItems)
                throw new ArgumentException();

            // The dictionary values are copied to a list first, so they can be read by position.
            var nodes = this.nodeList ?? this.nodeDictionary.Values.ToList();
            var count = nodes.Count;

            try
            {
                // instances of 'NodeState' are held by the node collection
                // and converted to node objects when copied

                for (var counter = 0; counter < count; counter++)
                {
                    array.SetValue(
                        OpcReadOnlyNodeCollection.ToNode(nodes[counter]), 
                        index++);
                }
            }
            catch (ArrayTypeMismatchException)
            {
                // A type mismatch during SetValue is reported as ArgumentException, in line with
                // ICollection.CopyTo.
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="OpcReadOnlyNodeCollection"/>.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator{T}"/> object of <see cref="IOpcNode"/> type 
        /// that can be used to iterate through the <see cref="OpcReadOnlyNodeCollection"/>.
        /// </returns>
        public IEnumerator<IOpcNode> GetEnumerator()
        {
            // The enumerator is lazy and wraps each node as it is read, so changes to the backing
            // store during enumeration follow the rules of that store.
            if (this.nodeList is null)
                return this.nodeDictionary.Values
                    .Select(OpcReadOnlyNodeCollection.ToNode)
                    .GetEnumerator();

            return this.nodeList
                .Select(OpcReadOnlyNodeCollection.ToNode)
                .GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="OpcReadOnlyNodeCollection"/>.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator"/> object of <see cref="IOpcNode"/> type 
        /// that can be used to iterate through the <see cref="OpcReadOnlyNodeCollection"/>.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Determines the index of a specific node item in the <see cref="OpcReadOnlyNodeCollection"/>.
        /// </summary>
        /// <param name="value">The object to locate in the <see cref="OpcReadOnlyNodeCollection"/>.</param>
        /// <returns>
        /// The index of <paramref name="value"/> if found in the <see cref="OpcReadOnlyNodeCollection"/>; 
        /// otherwise, -1.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        public int IndexOf(IOpcNode value)
        {
            ArgumentValidator.Validate(value, nameof(value), false);

            if (this.nodeList is null)
                return this.nodeDictionary.Keys.ToList().IndexOf((NodeId)value.Id);

            // The list path compares the unwrapped NodeState, so a node from another source with
            // the same id gives -1.
            return this.nodeList.IndexOf(NodeWrapperFactory.Unwrap(value));
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="OpcReadOnlyNodeCollection"/>.
        /// </summary>
        /// <param name="value">The object to locate in the <see cref="OpcReadOnlyNodeCollection"/>.</param>
        /// <returns>
        /// The index of <paramref name="value"/> if found in the list; otherwise, -1.
        /// </returns>
        int IList.IndexOf(object value)
        {
            var node = value as IOpcNode;

            // Objects that are not IOpcNode give -1 rather than an exception.
            if (node is null)
                return -1;

            return this.IndexOf(node);
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <param name="index">This param will be ignored.</param>
        /// <param name="item">This param will be ignored.</param>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void IList<IOpcNode>.Insert(int index, IOpcNode item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <param name="index">This param will be ignored.</param>
        /// <param name="item">This param will be ignored.</param>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void IList.Insert(int index, object item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <param name="item">This param will be ignored.</param>
        /// <returns>This method will throw always an exception.</returns>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        bool ICollection<IOpcNode>.Remove(IOpcNode item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <param name="value">This param will be ignored.</param>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <param name="index">This param will be ignored.</param>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void IList<IOpcNode>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is not supported. This collection is read-only.
        /// </summary>
        /// <param name="index">This param will be ignored.</param>
        /// <exception cref="NotSupportedException">This operation is not supported.</exception>
        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the node with the specified <paramref name="id"/> and if 
        /// the node is found then it returns <c>true</c>; 
        /// otherwise, <c>false</c>.
        /// </summary>
        /// <param name="id">
        /// The identifier of the <see cref="IOpcNode">node</see> to retrieve.
        /// </param>
        /// <param name="node">
        /// The <see cref="IOpcNode"/> located in the <see cref="OpcReadOnlyNodeCollection"/> 
        /// when the method returns. If the node is found, the <paramref name="node"/> 
        /// is set with the node; otherwise is set to <c>null</c>.
        /// </param>
        /// <returns>
        /// <c>true</c> if the <paramref name="id"/> is found; 
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="id"/> is <c>null</c>.</exception>
        public bool TryGet(OpcNodeId id, out IOpcNode node)
        {
            // node is cleared before validation, so it is null even when an exception is thrown.
            node = null;

            ArgumentValidator.Validate(id, nameof(id), false);

            var nodeId = ContentAccessor.ToCore<IOpcContainer<NodeId>>(id)?.Content;

            if (this.nodeList is null)
            {
                // The dictionary path throws for a null key, while the list path below just finds
                // no match.
                if (this.nodeDictionary.TryGetValue(nodeId, out var result))
                    node = OpcReadOnlyNodeCollection.ToNode(result);
            }
            else
            {
                // iterate manually
                // it performs considerably faster 
                // compared to LINQ enumerators

                for (var index = 0; index < this.nodeList.Count; index++)
                {
                    var result = this.nodeList[index];
                    var resultId = result?.NodeId;

                    if (resultId is null)
                        continue;

                    if (resultId.Equals(nodeId))
                    {
                        node = OpcReadOnlyNodeCollection.ToNode(result);
                        break;
                    }
                }
            }

            // A null wrapper counts as not found, so the result depends on ToNode and not only on
            // the id match.
            return node != null;
        }

        #endregion
    }

}
