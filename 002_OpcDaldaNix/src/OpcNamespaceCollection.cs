using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides an OPC UA name space table for managing namespaces.
    /// </summary>
    public class OpcNamespaceCollection : Collection<OpcNamespace>, IOpcNamespaceResolver, IDisposable, IOpcContainer<NamespaceTable>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private NamespaceTable nodeNamespaceTable;
        private object _lock;

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public OpcNamespaceCollection()
        {
            _lock = new object();
        }

        /// <summary>
        /// Initializes the instance with the given <paramref name="list"/> as the
        /// internal name space list.
        /// </summary>
        /// <param name="list">
        /// The listing for use as the index of the instance to be created.
        /// </param>
        public OpcNamespaceCollection(IList<OpcNamespace> list)
            : base(list)
        {
            _lock = new object();
        }

        internal OpcNamespaceCollection(NamespaceTable nodeNamespaceTable)
        {
            ArgumentGuard.NotNull(nodeNamespaceTable, ResourceStringCache.Lookup(414809105), false);

            _lock = new object();
            BindNamespaceTable(nodeNamespaceTable);
        }

        NamespaceTable IOpcContainer<NamespaceTable>.Content => nodeNamespaceTable;

        object IOpcContainer.Content => nodeNamespaceTable;


        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resolves an index value or namespace value for a specified
        /// <see cref="OpcNamespace"/> instance.
        /// </summary>
        /// <param name="source">
        /// The namespace for which to resolve an index value and a namespace
        /// value if required.
        /// </param>
        /// <returns>
        /// The resolved value of <paramref name="source"/>.
        /// </returns>
        public OpcNamespace Resolve(OpcNamespace source)
        {
            return NamespaceLookup.Resolve(this, source);
        }

        /// <summary>
        /// Resolves an index value for a specified namespace value.
        /// </summary>
        /// <param name="namespaceValue">
        /// The value for which to resolve an index value.
        /// </param>
        /// <returns>
        /// The resolved index value of <paramref name="namespaceValue"/>.
        /// </returns>
        public int ResolveIndex(string namespaceValue)
        {
            return NamespaceLookup.ResolveIndex(this, namespaceValue);
        }

        /// <summary>
        /// Resolves a namespace value for a specified index value.
        /// </summary>
        /// <param name="namespaceIndex">
        /// The index value for which to resolve a namespace value.
        /// </param>
        /// <returns>
        /// The resolved namespace value of <paramref name="namespaceIndex"/>.
        /// </returns>
        public string ResolveValue(int namespaceIndex)
        {
            return NamespaceLookup.ResolveValue(this, namespaceIndex);
        }

        /// <summary>
        /// Sets the given OPC UA name space table as the underlying content for
        /// this instance.
        /// </summary>
        /// <param name="source">
        /// The OPC UA name space table to be integrated into this instance.
        /// </param>
        internal void BindNamespaceTable(NamespaceTable source)
        {
            // Rebinding the same table is a no-op, so handlers are never attached twice.
            if (!ReferenceEquals(nodeNamespaceTable, source))
            {
                if (nodeNamespaceTable != null)
                {
                    // Handlers on the old table are detached first so its events no longer change
                    // this collection.
                    nodeNamespaceTable.Appended -= NamespacesTable_Appended;
                    nodeNamespaceTable.Updated -= NamespacesTable_Updated;
                }

                nodeNamespaceTable = source;
                // The collection is rebuilt from the new table before handlers are attached;
                // binding a null table leaves the existing items in place.
                NodeNamespaceTable_Reload();

                if (nodeNamespaceTable != null)
                {
                    nodeNamespaceTable.Appended += NamespacesTable_Appended;
                    nodeNamespaceTable.Updated += NamespacesTable_Updated;
                }
            }
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            lock (_lock)
            {
                base.ClearItems();
            }
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to indicate for freeing managed resources explicitly; otherwise <c>false</c>.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_lock)
                {
                    if (nodeNamespaceTable != null)
                    {
                        nodeNamespaceTable.Appended -= NamespacesTable_Appended;
                        nodeNamespaceTable.Updated -= NamespacesTable_Updated;
                    }

                    // The table is released after its handlers are detached, so later events
                    // cannot reach this collection.
                    nodeNamespaceTable = null;
                }
            }
        }

        /// <inheritdoc/>
        protected override void InsertItem(int index, OpcNamespace item)
        {
            lock (_lock)
            {
                base.InsertItem(index, item);
            }
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            lock (_lock)
            {
                base.RemoveItem(index);
            }
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, OpcNamespace item)
        {
            lock (_lock)
            {
                base.SetItem(index, item);
            }
        }

        private void NodeNamespaceTable_Reload()
        {
            lock (_lock)
            {
                if (nodeNamespaceTable != null)
                {
                    Clear();

                    var namespaceNamesList = nodeNamespaceTable.ToArray();
                    for (var nsi = 0; nsi < namespaceNamesList.Length; nsi++)
                    {
                        // The position in the table becomes the index, so item n always has
                        // namespace index n.
                        var nodeNamespace = OpcNamespace.Create(namespaceNamesList[nsi], nsi);
                        // Application scope keeps these namespaces out of the process-wide caches
                        // when they are resolved.
                        nodeNamespace.Scope = OpcNamespaceScope.Application;
                        Add(nodeNamespace);
                    }
                }
            }
        }

        private void NamespacesTable_Appended(object sender, EventArgs e)
        {
            lock (_lock)
            {
                // Assumes exactly one namespace was appended at the end of the table; each append
                // adds only the last entry.
                var namespaceIndex = nodeNamespaceTable.Count - 1;
                var nodeNamespace = OpcNamespace.Create(nodeNamespaceTable.GetString((uint)namespaceIndex), namespaceIndex);
                nodeNamespace.Scope = OpcNamespaceScope.Application;
                Add(nodeNamespace);
            }
        }

        private void NamespacesTable_Updated(object sender, EventArgs e)
        {
            // Any update rebuilds the whole collection, because the changed position is not known.
            NodeNamespaceTable_Reload();
        }
    }
}
