namespace Opc.DaldaNix
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Opc.Ua;

    #endregion

    /// <summary>
    ///   Provides late-bound, multi-indexed collection of <see
    ///   cref="OpcNamespace"/>.
    /// </summary>
    public class OpcNamespaceCollection : Collection<OpcNamespace>, IOpcNamespaceResolver, IOpcContainer<NamespaceTable>, IOpcContainer, IDisposable
    {
        // ------------------------------------------------------------------
        //  Private member variables
        //

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private NamespaceTable content;

        /// <summary>
        /// Refresh runs under this lock and calls Clear and Add, which lock it again; C# lock
        /// re-entry on one thread allows this.
        /// </summary>
        private readonly object refreshLock;

        // ------------------------------------------------------------------
        //  Constructors
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNamespaceCollection"/>
        /// class.
        /// </summary>
        public OpcNamespaceCollection()
            : base()
        {
            refreshLock = new object();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNamespaceCollection"/>
        /// class that contains elements copied from the specified list.
        /// </summary>
        /// <param name="list">
        /// The list whose elements are copied to the new list.
        /// </param>
        public OpcNamespaceCollection(IList<OpcNamespace> list)
            : base(list)
        {
            refreshLock = new object();
        }

        /// <summary>
        /// The collection is filled from the table and then kept in step through its Appended and
        /// Updated events.
        /// </summary>
        internal OpcNamespaceCollection(NamespaceTable content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            refreshLock = new object();
            SetTable(content);
        }

        /// <inheritdoc/>
        NamespaceTable IOpcContainer<NamespaceTable>.Content => this.content;

        /// <inheritdoc/>
        object IOpcContainer.Content => this.content;

        // ------------------------------------------------------------------
        //  IDisposable
        //

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // ------------------------------------------------------------------
        //  Methods
        //

        /// <summary>
        /// Resolves nodeNamespace that is exists in this instance; returns
        /// else <see cref="OpcNamespace.Default"/>.
        /// </summary>
        /// <param name="source">
        /// An <see cref="OpcNamespace"/> to search for.
        /// </param>
        /// <returns>
        /// The index of item if found in the list; otherwise, <see
        /// cref="OpcNamespace.Default"/>.
        /// </returns>
        public OpcNamespace Resolve(OpcNamespace source)
            => NamespaceLookup.Resolve(this, source);

        /// <summary>
        /// Gets the namespace index associated with the value; returns else
        /// <c>-1</c>.
        /// </summary>
        /// <returns>
        /// The index if value is found in the list; otherwise, <c>-1</c>.
        /// </returns>
        public int ResolveIndex(string namespaceValue)
            => NamespaceLookup.GetNamespaceIndex(this, namespaceValue);

        /// <summary>
        /// Gets the value associated with the namespace index; returns else <c>
        /// null</c>.
        /// </summary>
        /// <returns>
        /// The namespace value if value is found in the list; otherwise, <c>
        /// null</c>.
        /// </returns>
        public string ResolveValue(int namespaceIndex)
            => NamespaceLookup.GetNamespaceValue(this, namespaceIndex);

        internal void SetTable(NamespaceTable namespaceTable)
        {
            // Skipped when the same table is set again, so handlers are never attached twice.
            if (this.content != namespaceTable)
            {
                if (this.content != null)
                {
                    this.content.Appended -= new EventHandler(this.ContentAppended);
                    this.content.Updated -= new EventHandler(this.ContentUpdated);
                }

                this.content = namespaceTable;

                // Reloads before attaching the handlers, so events that come during the reload are
                // not applied on top of it.
                Refresh();

                if (this.content != null)
                {
                    this.content.Appended += new EventHandler(this.ContentAppended);
                    this.content.Updated += new EventHandler(this.ContentUpdated);
                }
            }
        }

        /// <summary>
        /// Clears items from this collection.
        /// </summary>
        protected override void ClearItems()
        {
            lock (this.refreshLock)
            {
                base.ClearItems();
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the
        /// <see cref="OpcNamespaceCollection"/> instance and optionally
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs under the refresh lock so the handlers are not removed while a refresh is
                // running.
                lock (this.refreshLock)
                {
                    if (this.content != null)
                    {
                        this.content.Appended -= new EventHandler(this.ContentAppended);
                        this.content.Updated -= new EventHandler(this.ContentUpdated);
                    }

                    this.content = null;
                }
            }
        }

        /// <summary>
        /// Inserts the specified item to this collection at the specified
        /// index.
        /// </summary>
        /// <param name="index">
        /// The location to add the element to.
        /// </param>
        /// <param name="item">
        /// The element to add to this collection.
        /// </param>
        protected override void InsertItem(int index, OpcNamespace item)
        {
            lock (this.refreshLock)
            {
                base.InsertItem(index, item);
            }
        }

        /// <summary>
        /// Removes the element at the specified index from this collection.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to remove.
        /// </param>
        protected override void RemoveItem(int index)
        {
            lock (this.refreshLock)
            {
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to replace.
        /// </param>
        /// <param name="item">
        /// The new value for the element at the specified index.
        /// </param>
        protected override void SetItem(int index, OpcNamespace item)
        {
            lock (this.refreshLock)
            {
                base.SetItem(index, item);
            }
        }

        // ------------------------------------------------------------------
        //  Private Methods
        //

        private void Refresh()
        {
            lock (this.refreshLock)
            {
                if (this.content != null)
                {
                    // Rebuilt from scratch. Position i is the server index, so items must stay in
                    // table order.
                    Clear();
                    var names = this.content.ToArray();
                    for (var i = 0; i < names.Length; i++)
                    {
                        var nodeNamespace = OpcNamespace.Create(names[i], i);
                        // Application scope keeps these instances out of the shared static caches
                        // when Resolve(resolver) is called on them.
                        nodeNamespace.SetScope(OpcNamespaceScope.Application);
                        Add(nodeNamespace);
                    }
                }
            }
        }

        /// <summary>
        /// Assumes one string was added at the end of the table, so only the last entry is added at
        /// index Count - 1.
        /// </summary>
        private void ContentAppended(object sender, EventArgs e)
        {
            lock (this.refreshLock)
            {
                var index = this.content.Count - 1;
                var value = this.content.GetString((uint) index);
                var nodeNamespace = OpcNamespace.Create(value, index);

                nodeNamespace.SetScope(OpcNamespaceScope.Application);
                Add(nodeNamespace);
            }
        }

        /// <summary>
        /// On any other change the whole collection is rebuilt, since entries may have moved or
        /// changed.
        /// </summary>
        private void ContentUpdated(object sender, EventArgs e)
        {
            Refresh();
        }
    }
}
