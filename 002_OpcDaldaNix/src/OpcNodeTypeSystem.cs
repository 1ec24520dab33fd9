/*
 * Yields type maps in two stages: first a fresh copy of the built-in types, then the server-cached
 * types. The cache is filled from RetrieveTypesCore only while caching is not marked completed and
 * the cache is still empty.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
	public abstract partial class OpcNodeTypeSystem : OpcTypeSystem<OpcNodeTypeInfo>
	{
		/// <summary>
		/// The base version yields nothing; an override receives the built-in copy as knownTypes.
		/// </summary>
		protected virtual IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes)
		{
			yield break;
		}

		private IEnumerable<Dictionary<OpcNodeId, OpcNodeTypeInfo>> RetrieveAllTypes()
		{
			Dictionary<OpcNodeId, OpcNodeTypeInfo> builtTypesMap = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();
			lock (this.serverTypesMap)
			{
				foreach (KeyValuePair<OpcNodeId, OpcNodeTypeInfo> item in this.builtInTypesMap)
				{
					builtTypesMap.Add(item.Key, item.Value);
				}
				yield return builtTypesMap;
			}
			lock (this.serverCachingSyncRoot)
			{
				if (!this.HasCachingCompleted && this.serverCachedTypesMap.Count == 0)
				{
					IEnumerable<OpcNodeTypeInfo> childrenOfTypes = this.RetrieveTypesCore(builtTypesMap);
					if (childrenOfTypes != null)
					{
						foreach (OpcNodeTypeInfo node in childrenOfTypes)
						{
							if (node != null)
							{
								OpcNodeId nodeId = node.TypeId;
								// When two returned types share a TypeId, the first one kept wins
								// and later ones are dropped.
								if (!this.serverCachedTypesMap.ContainsKey(nodeId))
								{
									this.serverCachedTypesMap.Add(nodeId, node);
								}
							}
						}
						this.v6CachingPhaseCompleted = new bool?(true);
					}
				}
				yield return this.serverCachedTypesMap;
			}
			yield break;
		}
	}
}
