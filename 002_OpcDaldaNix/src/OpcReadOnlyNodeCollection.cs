/*
 * Presents SDK node states, held either as a list or as a NodeId-keyed dictionary, as a read-only
 * list of IOpcNode. Each constructor sets just one of the two stores, and every member branches on
 * whether the list is null, so the map path and the list path must be kept in step. Nodes are not
 * stored in converted form; ToOpcNode converts them on every read. Every mutating member throws
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
	[DebuggerDisplay("Count = {Count}")]
	public partial class OpcReadOnlyNodeCollection : IList<IOpcNode>, ICollection<IOpcNode>, IEnumerable<IOpcNode>, IEnumerable, IList, ICollection
	{
		/// <summary>
		/// Copies the sequence into a new list, so later changes to the source do not show here.
		/// </summary>
		internal OpcReadOnlyNodeCollection(IEnumerable<NodeState> nodes)
		{
			ArgumentCheck.Q(nodes, ResourceStrings.Q(231848749), false);
			this.nodes = new List<NodeState>(nodes);
		}

		/// <summary>
		/// Keeps the caller's list itself, so changes made to it later are visible through this
		/// collection.
		/// </summary>
		internal OpcReadOnlyNodeCollection(IList<NodeState> nodes)
		{
			ArgumentCheck.Q(nodes, ResourceStrings.Q(231891877), false);
			this.nodes = nodes;
		}

		/// <summary>
		/// Map-backed form: the list stays null, and positional reads walk the dictionary's Values
		/// in its enumeration order.
		/// </summary>
		internal OpcReadOnlyNodeCollection(IDictionary<NodeId, NodeState> nodes)
		{
			ArgumentCheck.Q(nodes, ResourceStrings.Q(232130848), false);
			this.nodeMap = nodes;
		}

		public int Count
		{
			get
			{
				if (this.nodes == null)
				{
					return this.nodeMap.Count;
				}
				return this.nodes.Count;
			}
		}

		bool IList.IsFixedSize
		{
			get
			{
				return true;
			}
		}

		bool ICollection<IOpcNode>.IsReadOnly
		{
			get
			{
				return true;
			}
		}

		bool IList.IsReadOnly
		{
			get
			{
				return true;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The collection itself is the lock object; nothing here takes it, and IsSynchronized
		/// reports false.
		/// </summary>
		object ICollection.SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Builds a new converted list on each access, so edits to the result do not reach this
		/// collection.
		/// </summary>
		protected IList<IOpcNode> Items
		{
			get
			{
				if (this.nodes == null)
				{
					return this.nodeMap.Values.Select((NodeState n) => OpcReadOnlyNodeCollection.ToOpcNode(n)).ToList<IOpcNode>();
				}
				return this.nodes.Select((NodeState n) => OpcReadOnlyNodeCollection.ToOpcNode(n)).ToList<IOpcNode>();
			}
		}

		/// <summary>
		/// The map path uses ElementAt over Values, which may walk from the first element up to
		/// index on every read.
		/// </summary>
		IOpcNode IList<IOpcNode>.this[int index]
		{
			get
			{
				if (this.nodes == null)
				{
					return OpcReadOnlyNodeCollection.ToOpcNode(this.nodeMap.Values.ElementAt(index));
				}
				return OpcReadOnlyNodeCollection.ToOpcNode(this.nodes[index]);
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		object IList.this[int index]
		{
			get
			{
				if (this.nodes == null)
				{
					return OpcReadOnlyNodeCollection.ToOpcNode(this.nodeMap.Values.ElementAt(index));
				}
				return OpcReadOnlyNodeCollection.ToOpcNode(this.nodes[index]);
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		void ICollection<IOpcNode>.Add(IOpcNode item)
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

		/// <summary>
		/// The map path matches on the key cast from item.Id; the list path searches the list with
		/// Contains.
		/// </summary>
		public bool Contains(IOpcNode item)
		{
			ArgumentCheck.Q(item, ResourceStrings.Q(231874671), false);
			if (this.nodes == null)
			{
				return this.nodeMap.ContainsKey((NodeId)item.Id);
			}
			return this.nodes.Contains(NodeIdHelper.Q(item));
		}

		public bool Contains(OpcNodeId id)
		{
			ArgumentCheck.Q(id, ResourceStrings.Q(231838904), false);
			NodeId nodeId = ContainerFactory.Q<IOpcContainer<NodeId>>(id)?.Content;
			if (this.nodes == null)
			{
				return this.nodeMap.ContainsKey(nodeId);
			}
			// Null states and null NodeIds are skipped instead of being compared.
			for (int i = 0; i < this.nodes.Count; i++)
			{
				NodeId value = this.nodes[i]?.NodeId;
				if (!(value == null) && value.Equals(nodeId))
				{
					return true;
				}
			}
			return false;
		}

		bool IList.Contains(object value)
		{
			IOpcNode opcNode = value as IOpcNode;
			return opcNode != null && this.Contains(opcNode);
		}

		/// <summary>
		/// Example: an array of length 6, index 1 and three nodes. states[1..3] are filled and
		/// states[4] and [5] stay null. Array.Copy then writes all five slots from 1 on, so
		/// array[4] and array[5] become null, while array[0] is left as it was.
		/// </summary>
		public void CopyTo(IOpcNode[] array, int index)
		{
			ArgumentCheck.Q(array, ResourceStrings.Q(231874616), false);
			NodeState[] states = new NodeState[array.Length];
			if (this.nodes == null)
			{
				this.nodeMap.Values.CopyTo(states, index);
			}
			else
			{
				this.nodes.CopyTo(states, index);
			}
			IOpcNode[] sourceArray = states.Select((NodeState n) => OpcReadOnlyNodeCollection.ToOpcNode(n)).ToArray<IOpcNode>();
			Array.Copy(sourceArray, index, array, index, sourceArray.Length - index);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			ArgumentCheck.Q(array, ResourceStrings.Q(231874616), false);
			if (array.Rank != 1 || array.GetLowerBound(0) != 0)
			{
				throw new ArgumentException();
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			// Example: an array of length 5 with index 3 and Count 3 leaves 2 free slots, so this
			// throws before any element is written.
			if (array.Length - index < this.Count)
			{
				throw new ArgumentOutOfRangeException();
			}
			Type elementType = array.GetType().GetElementType();
			Type typeFromHandle = typeof(IOpcNode);
			// The element type must be able to hold IOpcNode, so object[] is accepted too.
			if (!elementType.IsAssignableFrom(typeFromHandle))
			{
				throw new ArgumentException();
			}
			try
			{
				// Any array type mismatch while storing is reported as ArgumentException, matching
				// the checks above.
				foreach (IOpcNode node in this)
				{
					array.SetValue(node, index++);
				}
			}
			catch (ArrayTypeMismatchException)
			{
				throw new ArgumentException();
			}
		}

		public IEnumerator<IOpcNode> GetEnumerator()
		{
			if (this.nodes == null)
			{
				return (from n in this.nodeMap.Values
					   select OpcReadOnlyNodeCollection.ToOpcNode(n)).GetEnumerator();
			}
			return (from n in this.nodes
					   select OpcReadOnlyNodeCollection.ToOpcNode(n)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public int IndexOf(IOpcNode item)
		{
			ArgumentCheck.Q(item, ResourceStrings.Q(231874671), false);
			if (this.nodes == null)
			{
				// Allocates a list of every key on each call; the index found is the key's place
				// in Keys order.
				return this.nodeMap.Keys.ToList<NodeId>().IndexOf((NodeId)item.Id);
			}
			return this.nodes.IndexOf(NodeIdHelper.Q(item));
		}

		int IList.IndexOf(object value)
		{
			IOpcNode opcNode = value as IOpcNode;
			if (opcNode == null)
			{
				return -1;
			}
			return this.IndexOf(opcNode);
		}

		void IList<IOpcNode>.Insert(int index, IOpcNode item)
		{
			throw new NotSupportedException();
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		bool ICollection<IOpcNode>.Remove(IOpcNode node)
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

		public bool TryGet(OpcNodeId id, out IOpcNode node)
		{
			node = null;
			ArgumentCheck.Q(id, ResourceStrings.Q(231838904), false);
			NodeId nodeId = ContainerFactory.Q<IOpcContainer<NodeId>>(id)?.Content;
			if (this.nodes == null)
			{
				NodeState nodeState;
				if (this.nodeMap.TryGetValue(nodeId, out nodeState))
				{
					node = OpcReadOnlyNodeCollection.ToOpcNode(nodeState);
				}
			}
			else
			{
				// The first list entry whose NodeId equals the requested one wins; later
				// duplicates are not reached.
				for (int i = 0; i < this.nodes.Count; i++)
				{
					NodeState nodeState = this.nodes[i];
					NodeId value = nodeState?.NodeId;
					if (!(value == null) && value.Equals(nodeId))
					{
						node = OpcReadOnlyNodeCollection.ToOpcNode(nodeState);
						break;
					}
				}
			}
			// True only when a match was found and converted to a non-null node.
			return node != null;
		}

		public static OpcReadOnlyNodeCollection Empty
		{
			get
			{
				// Created on first read and reused after that; its backing list is held nowhere
				// else and no member adds to it, so it stays empty.
				return OpcReadOnlyNodeCollection.emptyCollection ?? (OpcReadOnlyNodeCollection.emptyCollection = new OpcReadOnlyNodeCollection(new List<NodeState>()));
			}
		}

		public IOpcNode this[int index]
		{
			get
			{
				if (this.nodes == null)
				{
					return ToOpcNode(this.nodeMap.Values.ElementAt(index));
				}
				return ToOpcNode(this.nodes[index]);
			}
		}

		public IOpcNode this[OpcNodeId id]
		{
			get
			{
				if (this.nodes == null)
				{
					NodeId key = ContainerFactory.Q<IOpcContainer<NodeId>>(id)?.Content;
					NodeState nodeState;
					if (this.nodeMap.TryGetValue(key, out nodeState))
					{
						return ToOpcNode(nodeState);
					}
				}
				else
				{
					object nodeId = ContentResolver.Q(id);
					for (int i = 0; i < this.nodes.Count; i++)
					{
						NodeState nodeState = this.nodes[i];
						if (nodeState.NodeId == nodeId)
						{
							return ToOpcNode(nodeState);
						}
					}
				}
				// Unlike TryGet, a missing id throws instead of giving null.
				throw new KeyNotFoundException();
			}
		}

		/// <summary>
		/// A null state gives null. Otherwise the helper's node is used if it gives one, or else a
		/// new OpcNode is built around the state on every call.
		/// </summary>
		private static IOpcNode ToOpcNode(NodeState state)
		{
			if (state == null)
			{
				return null;
			}
			IOpcNode opcNode = NodeIdHelper.Q(state);
			if (opcNode == null)
			{
				return new OpcNode(state);
			}
			return opcNode;
		}
	}
}
