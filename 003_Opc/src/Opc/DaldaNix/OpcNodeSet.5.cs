/*
 * Finds a node's children by scanning the exported node set for instances whose parent id matches.
 * Empty attribute and reference sequences are supplied for type infos. A type system's types come
 * in two stages: a copy of the dictionary cache, then a retrieval cache that subclasses fill once
 * through RetrieveTypesCore.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Name = {Name}, Namespaces = {Namespaces.Count}")]
    public partial class OpcNodeSet
    {
        private IEnumerable<IOpcNodeInfo> RetrieveChildNodes(IOpcContainer node)
        {
            // The parent id is converted to its export string form so it can be compared ordinally
            // with each instance's ParentNodeId.
            var parentId = ExportConverter.ToExportNodeId(node.Id).ToString();

            for (int i = 0; i < this.exportedNodeSet.Items.Length; i++)
            {
                if (this.exportedNodeSet.Items[i] is Opc.Ua.Export.UAInstance instance &&
                    string.Equals(instance.ParentNodeId, parentId, StringComparison.Ordinal))
                {
                    // A child that resolves to null is dropped rather than yielded.
                    var childNode = this.RetrieveNode(instance, node);

                    if (childNode != null)
                    {
                        yield return childNode;
                    }

                    continue;
                }
            }
        }
    }

    public abstract class OpcNodeTypeInfo : IOpcNodeInfo, IOpcType
    {
        private IEnumerable<IOpcNodeInfo> EmptyAttributes()
        {
            yield break;
        }

        private IEnumerable<OpcReference> EmptyReferences()
        {
            yield break;
        }
    }

    public abstract partial class OpcNodeTypeSystem : OpcTypeSystem<OpcNodeTypeInfo>
    {
        private IEnumerable<Dictionary<OpcNodeId, OpcNodeTypeInfo>> RetrieveTypes()
        {
            var localTypes = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();

            // Because the yield sits inside the lock, the lock stays held until the caller
            // advances or disposes the enumerator.
            lock (this.dictionaryCacheLock)
            {
                foreach (var entry in this.dictionaryCache)
                {
                    localTypes.Add(entry.Key, entry.Value);
                }

                yield return localTypes;
            }

            lock (this.retrievalLock)
            {
                // The cache is filled only when base caching has not completed and the retrieval
                // cache is still empty; otherwise the existing cache is returned unchanged.
                if (!base.HasCachingCompleted &&
                    this.retrievalCache.Count == 0)
                {
                    // The snapshot from the first stage is passed in as the set of known types.
                    var retrieved = this.RetrieveTypesCore(localTypes);

                    if (retrieved != null)
                    {
                        foreach (var entry in retrieved)
                        {
                            if (entry != null)
                            {
                                var entryId = entry.TypeId;

                                // When two entries share a TypeId, the first one is kept and later
                                // ones are ignored; null entries are skipped entirely.
                                if (!this.retrievalCache.ContainsKey(entryId))
                                {
                                    this.retrievalCache.Add(entryId, entry);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }

                        // Completion is marked only when RetrieveTypesCore returned a sequence, so
                        // a null result leaves caching open.
                        this.cachingCompleted = true;
                    }
                }

                yield return this.retrievalCache;
            }
        }

        /// <summary>
        /// By default no types are contributed; subclasses override this to supply their own.
        /// </summary>
        protected virtual IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes)
        {
            yield break;
        }
    }
}
