using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a generic collection.
    /// </summary>
    /// <typeparam name="TItem">
    ///   The type of the elements in the collection.
    /// </typeparam>
    /// <typeparam name="TItemContent">
    ///   The type of the elements in the <see cref="Content"/> property collection.
    /// </typeparam>
    /// <typeparam name="TItemContentList">
    ///   The type of the collection in the <see cref="Content"/> property collection.
    /// </typeparam>
    public abstract class OpcCollection<TItem, TItemContent, TItemContentList> : Collection<TItem>, IOpcContainer<TItemContentList>, IOpcContainer
        where TItem : IOpcContainer<TItemContent>
        where TItemContentList : class, IList<TItemContent>, new()
    {
        #region Initialization

        private TItemContentList content;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcCollection{TItem,TItemContent,TItemContentList}"/> class.
        /// </summary>
        protected OpcCollection()
        {
            content = new TItemContentList();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcCollection{TItem,TItemContent,TItemContentList}"/> class
        ///   that contains elements copied from the specified list.
        /// </summary>
        /// <param name="list">
        ///   The list from which the elements are copied.
        /// </param>
        protected OpcCollection(IList<TItem> list)
            : base(list)
        {
            this.content = new TItemContentList();
            foreach (TItem item in list)
            {
                // Built from a separate list rather than from this collection's own hooks, because
                // the base constructor wraps the list without calling InsertItem.
                this.content.Add(ContainerUnwrapper.a<TItemContent>(item));
            }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcCollection{TItem,TItemContent,TItemContentList}"/> class
        ///   based on the specified container.
        /// </summary>
        /// <param name="container">
        ///   The container from which the elements and the content are initialized.
        /// </param>
        private protected OpcCollection(TItemContentList container)
            : this(container, collection => { })
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcCollection{TItem,TItemContent,TItemContentList}"/> class
        ///   based on the specified container.
        /// </summary>
        /// <param name="container">
        ///   The container from which the elements and the content are initialized.
        /// </param>
        /// <param name="init">
        ///   The action used to initialize the collection.
        /// </param>
        private protected OpcCollection(TItemContentList container, Action<OpcCollection<TItem, TItemContent, TItemContentList>> init)
        {
            ArgumentValidator.a(container, StringTable.a(414809105), false);

            // Init runs before any items are added, so it sees an empty collection whose content
            // field is still null.
            init(this);

            // Items are added while the field is still null, so the hooks skip the content list;
            // assigning the container afterwards keeps it from receiving each value twice.
            this.AddContentValues(container.ToArray());
            this.content = container;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both explicit implementations expose the live list, not a copy; changing it does not
        /// update the items until SyncContent runs.
        /// </summary>
        TItemContentList IOpcContainer<TItemContentList>.Content
        {
            get { return this.content; }
        }

        object IOpcContainer.Content
        {
            get { return this.content; }
        }

        #endregion

        /// <summary>
        ///   Creates a new item based on the specified content.
        /// </summary>
        /// <param name="content">
        ///   The content from which the item is created.
        /// </param>
        /// <returns>
        ///   The item created.
        /// </returns>
        private protected abstract TItem CreateItem(TItemContent content);

        /// <summary>
        ///   Adds the elements of the specified collection to the end of the collection.
        /// </summary>
        /// <param name="items">
        ///   The collection whose elements should be added to the end of the collection.
        /// </param>
        internal virtual void AddRange(IEnumerable<TItem> items)
        {
            foreach (var item in items)
                base.Add(item);
        }

        /// <summary>
        ///   Adds the elements of the specified collection to the end of the collection.
        /// </summary>
        /// <param name="items">
        ///   The collection whose elements should be added to the end of the collection.
        /// </param>
        internal void AppendItems(TItem[] items)
        {
            AddRange(items);
        }

        /// <summary>
        ///   Synchronizes the items of the collection with its current content.
        /// </summary>
        internal void SyncContent()
        {
            // The field is nulled so the item edits made while rebuilding from content do not
            // write back into that same list; the finally block restores it even if CreateItem
            // throws.
            var oldContent = this.content;
            this.content = null;
            try
            {
                // simply call clear to remove all items when content is empty
                if (oldContent.Count == 0)
                {
                    // Clear runs while content is null, so the content list, already empty, is not
                    // cleared again.
                    Clear();
                    return;
                }

                this.ApplyContentValues(oldContent.ToArray());
            }
            finally { this.content = oldContent; }
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            base.ClearItems();

            // Content is null while SyncContent runs, so clearing the items then leaves that list
            // untouched.
            if (this.content != null)
                this.content.Clear();
        }

        /// <inheritdoc />
        protected override void InsertItem(Int32 index, TItem item)
        {
            base.InsertItem(index, item);

            // The content list mirrors the items by index, so every insert, remove and set is
            // repeated at the same position.
            if (this.content != null)
                this.content.Insert(index, ContainerUnwrapper.a<TItemContent>(item));
        }

        /// <inheritdoc />
        protected override void RemoveItem(Int32 index)
        {
            base.RemoveItem(index);

            if (this.content != null)
                this.content.RemoveAt(index);
        }

        /// <inheritdoc />
        protected override void SetItem(Int32 index, TItem item)
        {
            base.SetItem(index, item);

            if (this.content != null)
                this.content[index] = ContainerUnwrapper.a<TItemContent>(item);
        }

        #region Content

        private void ReplaceContentValues(TItemContent[] contents)
        {
            // Assumes contents holds at least Count values; ApplyContentValues only calls this
            // when the lengths are equal.
            for (var i = 0; i < this.Count; i++)
            {
                var item = this[i];
                var variant = contents[i];

                if (!Object.Equals(ContainerUnwrapper.a<TItemContent>(item), variant))
                {
                    item = this.CreateItem(variant);
                    // Setting through the indexer raises SetItem, which writes the value of the
                    // new item back into content when content is not null.
                    this[i] = item;
                }
            }
        }

        private void AddContentValues(TItemContent[] contents)
        {
            for (var i = 0; i < contents.Length; i++)
            {
                TItem item;
                var variant = contents[i];

                item = this.CreateItem(variant);
                Add(item);
            }
        }

        private void InsertContentValues(TItemContent[] contents)
        {
            for (var i = 0; i < contents.Length; i++)
            {
                TItem item;
                var variant = contents[i];

                if (i < Count)
                {
                    item = this[i];

                    // An insert shifts the old item to i + 1 instead of replacing it, so a later
                    // position is compared against the shifted item; any surplus left at the end
                    // is trimmed below.
                    if (!Object.Equals(ContainerUnwrapper.a<TItemContent>(item), variant))
                    {
                        item = this.CreateItem(variant);
                        Insert(i, item);
                    }
                }
                else
                {
                    item = this.CreateItem(variant);
                    Add(item);
                }
            }

            // Removal runs from the end backwards so each index still refers to the same slot
            // after the items behind it are gone. For example, with 3 values and 5 items,
            // positions 4 and then 3 are removed.
            if (contents.Length < Count)
            {
                for (var i = Count - 1; i >= contents.Length; i--)
                {
                    RemoveAt(i);
                }
            }
        }

        private void ApplyContentValues(TItemContent[] contents)
        {
            // With no items yet, each value is appended; with equal counts, items are replaced in
            // place where the value differs; any other count goes through insert and trim.
            if (contents.Length != 0 && this.Count == 0)
                this.AddContentValues(contents);
            else if (contents.Length == this.Count)
                this.ReplaceContentValues(contents);
            else
                this.InsertContentValues(contents);
        }

        #endregion
    }
}
