using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents a collection of <see cref="OpcNodeId" /> objects.
	/// </summary>
	public class OpcNodeIdCollection : Collection<OpcNodeId>, IOpcContainer<NodeIdCollection>
	{
		#region Fields

		/// <summary>
		/// Holds the stack's NodeIdCollection this list mirrors; it stays null for the public
		/// constructors, so those lists sync with nothing.
		/// </summary>
		readonly NodeIdCollection _array;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeIdCollection" />
		/// class.
		/// </summary>
		public OpcNodeIdCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcNodeIdCollection" />
		/// class with a list.
		/// </summary>
		/// <param name="list">
		/// The <see cref="OpcNodeId" /> objects containing the values to copy.
		/// </param>
		public OpcNodeIdCollection(System.Collections.Generic.IList<OpcNodeId> list) : base(list)
		{
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		internal OpcNodeIdCollection(NodeIdCollection array) : this()
		{
			// The argument must not be null, because every entry is wrapped and the array is kept
			// as the mirror.
			ArgumentValidator.NotNull(array, StringTable.Lookup(414809105), false);

			// Wrapping happens before _array is set, so the Add calls below skip mirroring and the
			// stack list is not filled a second time.
			foreach (NodeId id in array)
			{
				this.Add(new OpcNodeId(id));
			}

			// Assigned last on purpose: from here on every change to this collection is copied
			// into the array at the same index.
			_array = array;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Exposes the mirrored stack list, or null when this instance was not built from one.
		/// </summary>
		NodeIdCollection IOpcContainer<NodeIdCollection>.Content => _array;

		object IOpcContainer.Content => _array;

		#endregion

		#region Methods

		/// <summary>
		/// Removes all entries from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// The base list is cleared first; the mirror is then cleared so both stay the same
			// length.
			base.ClearItems();

			if (_array != null)
			{
				_array.Clear();
			}
		}

		/// <summary>
		/// Inserts the specified item to the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where the item should be inserted.</param>
		/// <param name="item">The item to insert.</param>
		protected override void InsertItem(int index, OpcNodeId item)
		{
			// The insert into the mirror uses the same index, so both lists must have the same
			// length before this call.
			base.InsertItem(index, item);

			if (_array != null)
			{
				// An item that is no NodeId container is stored as null, which keeps the indexes
				// of both lists lined up.
				_array.Insert(index, ContainerLookup.Get<IOpcContainer<NodeId>>(item)?.Content);
			}
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		protected override void RemoveItem(int index)
		{
			// The mirror is removed at the same index after the base call, so a base exception
			// leaves both lists unchanged.
			base.RemoveItem(index);

			if (_array != null)
			{
				_array.RemoveAt(index);
			}
		}

		/// <summary>
		/// Updates the item at the specified index using the specified item.
		/// </summary>
		/// <param name="index">The index of the item to update.</param>
		/// <param name="item">The replacement for the item at the specified index.</param>
		protected override void SetItem(int index, OpcNodeId item)
		{
			base.SetItem(index, item);

			if (_array != null)
			{
				// Replaces the mirrored entry in place; a null or unwrappable item writes null
				// into the stack list.
				_array[index] = ContainerLookup.Get<IOpcContainer<NodeId>>(item)?.Content;
			}
		}

		#endregion
	}
}
