using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only list of nodes.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public class OpcReadOnlyNodeCollection :
        IList<IOpcNode>,
        IList
    {
        /// <summary>
        /// Created on first use by Empty and then shared; the field is not guarded, so two threads
        /// can each build an empty instance, which is harmless because both are empty.
        /// </summary>
        private static OpcReadOnlyNodeCollection emptyCollection;

        /// <summary>
        /// Exactly one of nodes and dictionary is set by each constructor; every member tests nodes
        /// for null to choose the backing store.
        /// </summary>
        private readonly IList<Opc.Ua.NodeState> nodes;

        private readonly IDictionary<Opc.Ua.NodeId, Opc.Ua.NodeState> dictionary;

        internal OpcReadOnlyNodeCollection(IEnumerable<Opc.Ua.NodeState> children)
        {
            Guard.NotNull(children, nameof(children));

            // The sequence is copied into a new list, so later changes to the source do not show
            // through this collection.
            this.nodes = new List<Opc.Ua.NodeState>(children);
        }

        internal OpcReadOnlyNodeCollection(IList<Opc.Ua.NodeState> children)
        {
            Guard.NotNull(children, nameof(children));

            // The list is kept by reference, not copied, so changes the owner makes to it show
            // through here.
            this.nodes = children;
        }

        internal OpcReadOnlyNodeCollection(IDictionary<Opc.Ua.NodeId, Opc.Ua.NodeState> children)
        {
            Guard.NotNull(children, nameof(children));

            // Only this constructor leaves nodes null; all members then read from the dictionary.
            this.dictionary = children;
        }

        /// <summary>
        /// Gets an empty collection.
        /// </summary>
        /// <value>
        /// The empty collection.
        /// </value>
        public static OpcReadOnlyNodeCollection Empty
        {
            // Backed by a new empty list, so Count is 0 and every index lookup fails.
            get => emptyCollection ?? (emptyCollection = new OpcReadOnlyNodeCollection(new List<Opc.Ua.NodeState>()));
        }

        /// <summary>
        /// Gets the number of nodes in the collection.
        /// </summary>
        /// <value>
        /// The number of nodes in the collection.
        /// </value>
        public int Count
        {
            get
            {
                if (nodes == null)
                {
                    return dictionary.Count;
                }
                else
                {
                    return nodes.Count;
                }
            }
        }

        bool IList.IsFixedSize
        {
            get => true;
        }

        bool ICollection<IOpcNode>.IsReadOnly
        {
            get => true;
        }

        bool IList.IsReadOnly
        {
            get => true;
        }

        bool ICollection.IsSynchronized
        {
            get => false;
        }

        object ICollection.SyncRoot
        {
            // The collection itself is returned as the sync root; IsSynchronized is false, so
            // callers must lock on it themselves.
            get => this;
        }

        /// <summary>
        /// Gets the elements of the collection.
        /// </summary>
        protected IList<IOpcNode> Items
        {
            // Each read builds a new list of wrappers, so it is a snapshot and changes to it do
            // not affect the collection.
            get
            {
                if (nodes == null)
                {
                    return dictionary.Values
                        .Select(n => Wrap(n))
                        .ToList();
                }
                else
                {
                    return nodes.Select(n => Wrap(n)).ToList();
                }
            }
        }

        /// <summary>
        /// Gets the node with the specified index.
        /// </summary>
        /// <param name="index">
        /// The index of the node to get.
        /// </param>
        /// <returns>
        /// The node with the specified index.
        /// </returns>
        public IOpcNode this[int index]
        {
            get
            {
                if (nodes == null)
                {
                    // In dictionary mode the index follows the enumeration order of the
                    // dictionary's values, and each call walks that sequence from the start.
                    var node = dictionary.Values.ElementAt(index);
                    return Wrap(node);
                }
                else
                {
                    var node = nodes[index];
                    return Wrap(node);
                }
            }
        }

        /// <summary>
        /// Gets the node with the specified ID.
        /// </summary>
        /// <param name="id">
        /// The ID of the node to get.
        /// </param>
        /// <returns>
        /// The node with the specified <paramref name="id"/>.
        /// </returns>
        /// <exception cref="KeyNotFoundException">
        /// The node with the specified <paramref name="id"/> was not found.
        /// </exception>
        public IOpcNode this[OpcNodeId id]
        {
            get
            {
                if (nodes == null)
                {
                    // Only dictionary mode throws on a missing id by this path; list mode finds
                    // the same miss by a linear scan below.
                    if (dictionary.TryGetValue(id.Implementation(), out var node))
                    {
                        return Wrap(node);
                    }

                    throw new KeyNotFoundException();
                }
                else
                {
                    var nodeId = id.Implementation();
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        var node = nodes[i];
                        // This compares with == on NodeId, while Contains(OpcNodeId) uses Equals
                        // and skips null ids; a node with a null NodeId is not skipped here.
                        if (node.NodeId == nodeId)
                        {
                            return Wrap(node);
                        }
                    }

                    throw new KeyNotFoundException();
                }
            }
        }

        IOpcNode IList<IOpcNode>.this[int index]
        {
            get
            {
                if (nodes == null)
                {
                    var node = dictionary.Values.ElementAt(index);
                    return Wrap(node);
                }
                else
                {
                    var node = nodes[index];
                    return Wrap(node);
                }
            }
            set => throw new NotSupportedException();
        }

        object IList.this[int index]
        {
            get
            {
                if (nodes == null)
                {
                    var node = dictionary.Values.ElementAt(index);
                    return Wrap(node);
                }
                else
                {
                    var node = nodes[index];
                    return Wrap(node);
                }
            }
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// A null node gives null. A node that has no existing wrapper gets a new OpcNode on each
        /// call, so two reads of the same node can return different wrapper instances.
        /// </summary>
        static IOpcNode Wrap(Opc.Ua.NodeState node)
        {
            if (node == null)
            {
                return null;
            }

            var wrapper = node.FindWrapper();
            if (wrapper == null)
            {
                return new OpcNode(node);
            }

            return wrapper;
        }

        void ICollection<IOpcNode>.Add(IOpcNode item) => throw new NotSupportedException();

        int IList.Add(object value) => throw new NotSupportedException();

        void ICollection<IOpcNode>.Clear() => throw new NotSupportedException();

        void IList.Clear() => throw new NotSupportedException();

        /// <summary>
        /// Determines whether a node is contained in the collection.
        /// </summary>
        /// <param name="value">
        /// The node to locate in the collection.
        /// </param>
        /// <returns>
        /// <c>true</c> if the given node is found in the collection;
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="value"/> is <c>null</c>.
        /// </exception>
        public bool Contains(IOpcNode value)
        {
            Guard.NotNull(value, nameof(value));

            if (nodes == null)
            {
                // The dictionary is matched by the node's id, but the list is matched by the
                // unwrapped node, so two different nodes with the same id count as contained only
                // in dictionary mode.
                return dictionary.ContainsKey((Opc.Ua.NodeId)value.Id);
            }
            else
            {
                return nodes.Contains(value.Unwrap());
            }
        }

        /// <summary>
        /// Determines whether a node with the given ID is contained in the collection.
        /// </summary>
        /// <param name="id">
        /// The ID of the node to locate in the collection.
        /// </param>
        /// <returns>
        /// <c>true</c> if the given <paramref name="id"/> was found in the collection;
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="id"/> is <c>null</c>.
        /// </exception>
        public bool Contains(OpcNodeId id)
        {
            Guard.NotNull(id, nameof(id));

            var nodeId = id.Implementation();
            if (nodes == null)
            {
                return dictionary.ContainsKey(nodeId);
            }
            else
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    var n = nodes[i]?.NodeId;
                    if (n == null)
                    {
                        continue;
                    }

                    if (n.Equals(nodeId))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        bool IList.Contains(object value)
        {
            var node = value as IOpcNode;
            // A value that is not an IOpcNode, null included, gives false instead of reaching the
            // null guard in Contains.
            return
                (node != null)
                && Contains(node);
        }

        /// <summary>
        /// Copies the elements of the collection to an array, starting at the specified index.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional <see cref="Array"/> that is the destination of the elements
        /// copied from collection.
        /// </param>
        /// <param name="index">
        /// The zero-based index in array at which copying begins.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="array"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The specified <paramref name="index"/> is negative or greater than
        /// the length of the specified <paramref name="array"/>.
        /// </exception>
        public void CopyTo(IOpcNode[] array, int index)
        {
            Guard.NotNull(array, nameof(array));

            // The buffer is as long as the destination array, and items are placed starting at
            // index. For example, with 3 items, an array of length 5 and index 1, buffer slots 1
            // to 3 are filled, and Min(3, 5 - 1) = 3 items are copied.
            var nodes = new Opc.Ua.NodeState[array.Length];
            if (this.nodes == null)
            {
                dictionary.Values.CopyTo(nodes, index);
            }
            else
            {
                this.nodes.CopyTo(nodes, index);
            }

            var wrappers = nodes.Select(n => Wrap(n)).ToArray();
            Array.Copy(wrappers, index, array, index, Math.Min(this.Count, wrappers.Length - index));
        }

        void ICollection.CopyTo(Array array, int index)
        {
            Guard.NotNull(array, nameof(array));

            // Only zero-based, one-dimensional arrays are accepted, because SetValue below writes
            // by a single flat index.
            if ((array.Rank != 1) || (array.GetLowerBound(0) != 0))
            {
                throw new ArgumentException();
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if ((array.Length - index) < this.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            var elementType = array.GetType().GetElementType();
            var sourceType = typeof(IOpcNode);
            // The element type must either accept IOpcNode or be assignable to it; any other
            // element type is rejected.
            var elementTypeIsCompatible =
                elementType.IsAssignableFrom(sourceType) ||
                sourceType.IsAssignableFrom(elementType);

            if (!elementTypeIsCompatible)
            {
                throw new ArgumentException();
            }

            // In dictionary mode the values are copied into a list so that they can be read by
            // position inside the loop.
            var source = this.nodes ?? dictionary.Values.ToList();
            var count = source.Count;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    array.SetValue(Wrap(source[i]), index++);
                }
            }
            catch (ArrayTypeMismatchException)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the
        /// collection.
        /// </returns>
        public IEnumerator<IOpcNode> GetEnumerator()
        {
            if (nodes == null)
            {
                return dictionary.Values.Select(n => Wrap(n)).GetEnumerator();
            }
            else
            {
                return nodes.Select(n => Wrap(n)).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Gets the index of the given node.
        /// </summary>
        /// <param name="value">
        /// The node for which to determine the index.
        /// </param>
        /// <returns>
        /// The index of the given <paramref name="value"/> if found in the collection;
        /// otherwise, <c>-1</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="value"/> is <c>null</c>.
        /// </exception>
        public int IndexOf(IOpcNode value)
        {
            Guard.NotNull(value, nameof(value));

            if (nodes == null)
            {
                // In dictionary mode the position is taken from the order of the keys, which
                // matches the order used by the int indexer over Values.
                return dictionary.Keys.ToList().IndexOf((Opc.Ua.NodeId)value.Id);
            }
            else
            {
                return nodes.IndexOf(value.Unwrap());
            }
        }

        int IList.IndexOf(object value)
        {
            var node = value as IOpcNode;
            if (node == null)
            {
                // A non-node value, null included, gives -1 here instead of the
                // ArgumentNullException that the typed IndexOf throws.
                return -1;
            }

            return IndexOf(node);
        }

        void IList<IOpcNode>.Insert(int index, IOpcNode item) => throw new NotSupportedException();

        void IList.Insert(int index, object value) => throw new NotSupportedException();

        bool ICollection<IOpcNode>.Remove(IOpcNode item) => throw new NotSupportedException();

        void IList.Remove(object value) => throw new NotSupportedException();

        void IList<IOpcNode>.RemoveAt(int index) => throw new NotSupportedException();

        void IList.RemoveAt(int index) => throw new NotSupportedException();
    }
}
