/*
 * Wraps each DataValue of a DataValueCollection in an OpcValue-derived item and keeps that list in
 * step with the items. Inserts, removes, replacements and clears are applied at the same index to
 * the wrapped list. Collections made with the parameterless or list constructor have no wrapped
 * list, so their edits are not mirrored and Content is null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Opc.Ua;

namespace Opc.DaldaNix
{

    /// <summary>
    /// Provides a collection class for specific <see cref="OpcValue"/> values.
    /// </summary>

    public class OpcValueCollection<T> : Collection<T>, IOpcContainer<DataValueCollection>, IOpcContainer where T : OpcValue
    {

        private DataValueCollection dataValues;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValueCollection{T}"/> class.
        /// </summary>
        public OpcValueCollection()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValueCollection{T}"/> class.
        /// </summary>
        /// <param name="list"> The list of initializing items. </param>

        public OpcValueCollection(IList<T> list) : base(list)
        {
        }

        internal OpcValueCollection(DataValueCollection content) : this(content, null)
        {
        }

        /// <summary>
        /// The parameterless base call leaves dataValues null while items are added.
        /// </summary>
        internal OpcValueCollection(DataValueCollection content, ConversionOptions? options) : this()
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            foreach (var item in content)
                base.Add(CreateItem(item, options));

            // Assigned only after the loop; otherwise each base.Add would reach InsertItem and
            // insert its DataValue into content a second time.
            dataValues = content;
        }

        DataValueCollection IOpcContainer<DataValueCollection>.Content => dataValues;

        object IOpcContainer.Content => dataValues;

        #region Protected Methods

        internal virtual T CreateItem(DataValue content, ConversionOptions? options)
        {
            // Reflection finds a public or non-public constructor taking (DataValue,
            // ConversionOptions?); a T without one makes this call throw.
            return (T)System.Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { content, options }, null);
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            if (dataValues != null)
            { 
                dataValues.Clear();
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            if (dataValues != null)
            { 
                // The cast yields the same DataValue the item wraps, so both lists share entries
                // and indices stay aligned; a null item yields null.
                dataValues.Insert(index, (DataValue)(OpcValue)item);
            }
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            if (dataValues != null)
            { 
                dataValues.RemoveAt(index);
            }
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);

            if (dataValues != null)
            { 
                dataValues[index] = (DataValue)(OpcValue)item;
            }
        }

        #endregion
    }
}
