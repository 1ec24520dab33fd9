using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The variable toolbox container for <see cref="IOpcContainer{TItemContentList}"/> containers.
    /// </summary>
    public abstract class OpcCollection<TItem, TItemContent, TItemContentList> :
        Collection<TItem>,
        IOpcContainer<TItemContentList>,
        IOpcContainer
        where TItem : IOpcContainer<TItemContent>
        where TItemContentList : class, IList<TItemContent>, new()
    {
        // snapshot container for comparison
        private TItemContentList contentSnapshot;

        protected OpcCollection()
        {
            contentSnapshot = new TItemContentList();
        }

        /// <summary>
        /// Collection&lt;T&gt; wraps the given list rather than copying it, and the snapshot is
        /// built from the content of each wrapped item.
        /// </summary>
        protected OpcCollection(IList<TItem> list)
            : base(list)
        {
            contentSnapshot = new TItemContentList();

            foreach (TItem item in list)
            {
                contentSnapshot.Add(ContainerExtensions.GetContent<TItemContent>(item));
            }
        }

        private protected OpcCollection(TItemContentList content)
            : this(content, (o) => { })
        {
        }

        /// <summary>
        /// contentSnapshot is still null while items are filled, so these adds do not write back
        /// into content. The given list is then used as the snapshot itself, not a copy. Later
        /// edits to the collection change the caller's list.
        /// </summary>
        private protected OpcCollection(TItemContentList content, Action<OpcCollection<TItem, TItemContent, TItemContentList>> onFillContent)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            onFillContent(this);
            // resize all variables according to the predefined list size
            CreateMissingItems(content.ToArray());

            contentSnapshot = content;
        }

        TItemContentList IOpcContainer<TItemContentList>.Content
        {
            get => contentSnapshot;
        }

        object IOpcContainer.Content
        {
            get => contentSnapshot;
        }

        internal virtual void FillItems(IEnumerable<TItem> items)
        {
            foreach (TItem item in items)
            {
                Add(item);
            }
        }

        internal void AddItems(TItem[] items)
        {
            FillItems(items);
        }

        internal void RefreshItems()
        {
            // save the content and swap it with null so we don't cause any changes in the variables
            TItemContentList contentListBackup = contentSnapshot;
            contentSnapshot = null;
            try
            {
                // if no build content was existent from the elements clear this instance
                if (contentListBackup.Count == 0)
                {
                    // clear our wrappers
                    Clear();
                }
                else
                {
                    // rebuild element wrappers according to content
                    UpdateFromContent(contentListBackup.ToArray());
                }
            }
            finally
            {
                contentSnapshot = contentListBackup;
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();

            // clear review part
            if (contentSnapshot != null)
            {
                contentSnapshot.Clear();
            }
        }

        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);

            // add to review part
            if (contentSnapshot != null)
            {
                contentSnapshot.Insert(index, ContainerExtensions.GetContent<TItemContent>(item));
            }
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            // remove from review part
            if (contentSnapshot != null)
            {
                contentSnapshot.RemoveAt(index);
            }
        }

        protected override void SetItem(int index, TItem item)
        {
            base.SetItem(index, item);

            // edit review part
            if (contentSnapshot != null)
            {
                contentSnapshot[index] = ContainerExtensions.GetContent<TItemContent>(item);
            }
        }

        private protected abstract TItem OnCreateItem(TItemContent contentItem);

        /// <summary>
        /// Precondition: contentItems has at least Count entries. It is only called when the counts
        /// are equal.
        /// </summary>
        private void UpdateItems(TItemContent[] contentItems)
        {
            for (int i = 0; i < Count; i++)
            {
                TItem item = this[i];
                TItemContent contentItem = contentItems[i];

                // check if underlying object is still the same, update if not
                if (!Equals(ContainerExtensions.GetContent<TItemContent>(item), contentItem))
                {
                    item = OnCreateItem(contentItem);
                    this[i] = item;
                }
            }
        }

        /// <summary>
        /// Appends one new wrapper per content item without looking at existing items, so it is
        /// used only on an empty collection.
        /// </summary>
        private void CreateMissingItems(TItemContent[] contentItems)
        {
            for (int i = 0; i < contentItems.Length; i++)
            {
                TItem item = default;

                // create new entry and add it if not existant
                var contentItem = contentItems[i];
                {
                    item = OnCreateItem(contentItem);
                    base.Add(item);
                }
            }
        }

        private void SetMissingItems(TItemContent[] contentItems)
        {
            for (int i = 0; i < contentItems.Length; i++)
            {
                TItem item = default;

                var contentItem = contentItems[i];
                if (i < Count)
                {
                    // check if underlying object is still the same, update if not
                    item = this[i];
                    if (!Equals(ContainerExtensions.GetContent<TItemContent>(item), contentItem))
                    {
                        item = OnCreateItem(contentItem);
                        base.Insert(i, item);
                    }
                }
                else
                {
                    // create new entry and add it if not existant
                    item = OnCreateItem(contentItem);
                    base.Add(item);
                }
            }

            // remove unused items index at the end
            if (contentItems.Length < Count)
            {
                for (int i = Count - 1; i >= contentItems.Length; i--)
                {
                    RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Three cases: an empty collection gets new wrappers, equal counts are updated in place,
        /// and differing counts are synced and trimmed.
        /// </summary>
        private void UpdateFromContent(TItemContent[] contentItems)
        {
            // if an empty item list has been supplied to an already existing collectiond, clear it.
            // if the content list is the same size as the already provided collection, simply edit all items.
            if (contentItems.Length != 0 && Count == 0)
            {
                CreateMissingItems(contentItems);
            }
            else if (contentItems.Length == Count)
            {
                UpdateItems(contentItems);
            }
            else
            {
                SetMissingItems(contentItems);
            }
        }
    }
}
