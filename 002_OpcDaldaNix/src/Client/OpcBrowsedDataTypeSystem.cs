/*
 * Browses the server's data type hierarchy below BaseDataType on first use and caches, per type,
 * its encodings, the descriptions of those encodings, its supertype, its browse name and any
 * DataTypeDefinition attribute value. Every type query first calls QueryTypesOnDemand, which runs
 * the browse and then a single batched DataTypeDefinition read whenever no types are cached yet.
 * Dictionary lookups try the base cache first and, until caching has completed, search this
 * system's dictionary nodes and add any new match to the cache. RetrieveDictionariesCore yields
 * the base dictionaries, then dictionaries created from newly found nodes, then one built from
 * browsed type definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client {
	internal class OpcBrowsedDataTypeSystem : OpcDataTypeSystem {
		/// <summary>
		/// Browse name to every type id carrying that name, so types with the same name in
		/// different namespaces all stay listed.
		/// </summary>
		private readonly Dictionary<string, List<OpcNodeId>> declaredTypes;
		/// <summary>
		/// Type id to browse name and DataTypeDefinition value; holds only types whose read
		/// returned a non-null value.
		/// </summary>
		private readonly Dictionary<OpcNodeId, (string Name, object Data)> definedTypes;
		/// <summary>
		/// Description node id to the data type whose encoding references it; when several types
		/// share a description, the first one browsed is kept.
		/// </summary>
		private readonly Dictionary<OpcNodeId, OpcNodeId> describedTypes;
		private readonly OpcDataTypeSystemNodeInfo node;
		/// <summary>
		/// Subtype id to the id of the type it was first reached from through HasSubtype.
		/// </summary>
		private readonly Dictionary<OpcNodeId, OpcNodeId> supertypes;
		/// <summary>
		/// Type id to its encoding ids; QueryTypesOnDemand browses only while this map is empty.
		/// </summary>
		private readonly Dictionary<OpcNodeId, List<OpcNodeId>> types;
		/// <summary>
		/// Browsed non-default-namespace type nodes, in the order their DataTypeDefinition reads
		/// are sent and their results are matched.
		/// </summary>
		private readonly List<OpcNodeInfo> typeNodes;
		/// <summary>
		/// May list one type several times, once for each of its encodings that has a description.
		/// </summary>
		private readonly List<OpcNodeId> typeNodesWithDescription;

		public OpcBrowsedDataTypeSystem(OpcDataTypeSystemNodeInfo node, OpcEncodingType encodingType)
			: base(node?.NodeId, node?.Name, encodingType, Of(encodingType)) {
			this.node = node;
			this.declaredTypes = new Dictionary<string, List<OpcNodeId>>();
			this.describedTypes = new Dictionary<OpcNodeId, OpcNodeId>();
			this.definedTypes = new Dictionary<OpcNodeId, (string Name, object Data)>();
			this.supertypes = new Dictionary<OpcNodeId, OpcNodeId>();
			this.types = new Dictionary<OpcNodeId, List<OpcNodeId>>();
			this.typeNodes = new List<OpcNodeInfo>();
			this.typeNodesWithDescription = new List<OpcNodeId>();
		}


		/// <summary>
		/// Gives null for any type not reached as a HasSubtype child, BaseDataType included.
		/// </summary>
		internal override OpcNodeId GetSupertypeId(OpcNodeId typeId) {
			this.QueryTypesOnDemand();
			return this.supertypes.TryGetValue(typeId, out var supertypeId)
				? supertypeId
				: null;
		}

		/// <summary>
		/// Skips types that have an encoding description and gives each remaining type its
		/// namespace-qualified name and a copy of its encoding ids, or an empty array.
		/// </summary>
		internal IEnumerable<(OpcNodeId Id, OpcName Name, object Definition, OpcNodeId[] EncodingIds)> GetDefinedTypeData() {
			this.QueryTypesOnDemand();

			foreach (var kvp in this.definedTypes) {
				var definitionId = kvp.Key;
				var (name, data) = kvp.Value;

				if (this.typeNodesWithDescription.Contains(definitionId)) {
					continue;
				}

				var definitionName = this.GetTypeName(definitionId, name);

				if (this.types.TryGetValue(definitionId, out var encodingIds)) {
					yield return (definitionId, definitionName, data, encodingIds.ToArray());
				}
				else {
					yield return (definitionId, definitionName, data, Array.Empty<OpcNodeId>());
				}
			}
		}

		/// <summary>
		/// Yields browsed types that have neither a read definition nor an encoding description,
		/// each with its recorded supertype so the caller can still place it in the hierarchy.
		/// </summary>
		internal IEnumerable<(OpcNodeId Id, OpcName Name, OpcNodeId SupertypeId)> GetUndefinedTypeData() {
			this.QueryTypesOnDemand();

			foreach (var typeNode in this.typeNodes) {
				var definitionId = typeNode.NodeId;

				if (this.definedTypes.ContainsKey(definitionId)) {
					continue;
				}

				if (this.typeNodesWithDescription.Contains(definitionId)) {
					continue;
				}

				if (!this.supertypes.TryGetValue(definitionId, out var supertypeId)) {
					continue;
				}

				var definitionName = this.GetTypeName(definitionId, typeNode.Name.Value);

				yield return (definitionId, definitionName, supertypeId);
			}
		}


		/// <summary>
		/// Gives every type id sharing the name, e.g. two types named "Point" in namespaces 2 and 3
		/// give two entries; an unknown name leaves typeData null and returns false.
		/// </summary>
		internal bool TryGetDeclaredTypeData(string typeName, out (OpcNodeId Id, OpcNodeId[] EncodingId)[] typeData) {
			typeData = default;

			this.QueryTypesOnDemand();

			if (this.declaredTypes.TryGetValue(typeName, out var typeIds)) {
				var typeDataList = new List<(OpcNodeId Id, OpcNodeId[] EncodingId)>(typeIds.Count);

				for (var i = 0; i < typeIds.Count; i++) {
					var typeId = typeIds[i];

					if (this.types.TryGetValue(typeId, out var typeEncodingIds)) {
						typeDataList.Add((typeId, typeEncodingIds.ToArray()));
					}
					else {
						typeDataList.Add((typeId, Array.Empty<OpcNodeId>()));
					}
				}

				if (typeDataList.Count != 0) {
					typeData = typeDataList.ToArray();
				}
			}

			return typeData != null;
		}

		/// <summary>
		/// Looks up the type that owns the encoding referencing the given description node; a known
		/// type without encodings still returns true with an empty array.
		/// </summary>
		internal bool TryGetDescribedTypeData(OpcNodeId typeDescriptionId, out (OpcNodeId Id, OpcNodeId[] EncodingId) typeData) {
			typeData = default;

			this.QueryTypesOnDemand();

			if (this.describedTypes.TryGetValue(typeDescriptionId, out var typeId)) {
				if (this.types.TryGetValue(typeId, out var typeEncodingIds)) {
					typeData = (typeId, typeEncodingIds.ToArray());
				}
				else {
					typeData = (typeId, Array.Empty<OpcNodeId>());
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the raw DataTypeDefinition value read from the server together with the type's
		/// encoding ids.
		/// </summary>
		internal bool TryGetDefinedTypeData(OpcNodeId typeId, out (object Definition, OpcNodeId[] EncodingId) typeData) {
			typeData = default;

			this.QueryTypesOnDemand();

			if (this.definedTypes.TryGetValue(typeId, out var definedType)) {
				if (this.types.TryGetValue(typeId, out var typeEncodingIds)) {
					typeData = (definedType.Data, typeEncodingIds.ToArray());
				}
				else {
					typeData = (definedType.Data, Array.Empty<OpcNodeId>());
				}

				return true;
			}

			return false;
		}


		protected override OpcDataTypeDictionary GetDictionaryCore(string dictionaryNameOrNamespace) {
			OpcDataTypeDictionary dictionary = null;

			// The cache is read first so a dictionary already created is not browsed for again.
			if (this.HasCachedDictionaries) {
				dictionary = base.GetDictionaryCore(dictionaryNameOrNamespace);
			}

			// Every miss browses the system's dictionary nodes again until the base reports
			// caching as completed.
			if (dictionary == null && !this.HasCachingCompleted) {
				// Matches by browse name, compared case-sensitively, or else by namespace URI,
				// compared ignoring case.
				var dictionaryNode = this.GetDictionaryNode(dictionaryNameOrNamespace);

				if (dictionaryNode != null) {
					dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
					this.AddDictionary(dictionary);
				}
			}

			return dictionary;
		}

		protected override OpcDataTypeDictionary GetDictionaryCore(OpcName dictionaryName) {
			OpcDataTypeDictionary dictionary = null;

			if (this.HasCachedDictionaries) {
				dictionary = base.GetDictionaryCore(dictionaryName);
			}

			if (dictionary == null && !this.HasCachingCompleted) {
				// Matches on browse name equality as defined by OpcName.
				var dictionaryNode = this.GetDictionaryNode((node) => node.Name == dictionaryName);

				if (dictionaryNode != null) {
					dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
					this.AddDictionary(dictionary);
				}
			}

			return dictionary;
		}

		protected override OpcDataTypeDictionary GetDictionaryCore(OpcNamespace dictionaryNamespace) {
			OpcDataTypeDictionary dictionary = null;

			if (this.HasCachedDictionaries) {
				dictionary = base.GetDictionaryCore(dictionaryNamespace);
			}

			if (dictionary == null && !this.HasCachingCompleted) {
				// Reuses the string lookup, so a namespace value that equals a dictionary's browse
				// name also matches.
				var dictionaryNode = this.GetDictionaryNode(dictionaryNamespace.Value);

				if (dictionaryNode != null) {
					dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
					this.AddDictionary(dictionary);
				}
			}

			return dictionary;
		}

		protected override OpcDataTypeDictionary GetDictionaryCore(OpcNodeId dictionaryNodeId) {
			OpcDataTypeDictionary dictionary = null;

			if (this.HasCachedDictionaries) {
				dictionary = base.GetDictionaryCore(dictionaryNodeId);
			}

			if (dictionary == null && !this.HasCachingCompleted) {
				// Matches on node id equality.
				var dictionaryNode = this.GetDictionaryNode((node) => node.NodeId == dictionaryNodeId);

				if (dictionaryNode != null) {
					dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
					this.AddDictionary(dictionary);
				}
			}

			return dictionary;
		}

		/// <summary>
		/// The definitions-based dictionary is yielded last, after every base dictionary and every
		/// newly created one.
		/// </summary>
		protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries) {
			foreach (var dictionary in base.RetrieveDictionariesCore(knownDictionaries)) {
				yield return dictionary;
			}

			foreach (var dictionary in this.CreateDictionaries(knownDictionaries)) {
				yield return dictionary;
			}

			yield return OpcBrowsedDataTypeDefinitions.Create(this);
		}

		/// <summary>
		/// A failure to list dictionary nodes is traced and yields an empty list instead of an
		/// exception.
		/// </summary>
		private List<OpcDataTypeDictionary> CreateDictionaries(IList<OpcDataTypeDictionary> knownDictionaries) {
			var dictionaries = new List<OpcDataTypeDictionary>();
			var dictionaryNodes = Array.Empty<OpcDataTypeDictionaryNodeInfo>();

			try {
				dictionaryNodes = this.node.GetDictionaries();
			}
			catch (Exception ex) {
				Opc.Ua.Utils.Trace(ex, LogMessages.DataTypeSystemEstablishConnectionFailed_Format, this.node.NodeId);
				return dictionaries;
			}

			foreach (var dictionaryNode in dictionaryNodes) {
				// A node counts as known only when both its name and node id match a known
				// dictionary.
				var knownDictionary = knownDictionaries
					.Where((knownDictionary) => knownDictionary.Name == dictionaryNode.Name && knownDictionary.NodeId == dictionaryNode.NodeId)
					.FirstOrDefault();

				if (knownDictionary != null) {
					continue;
				}

				// Foundation dictionaries are never created here, even when not in the known list.
				if (OpcDataTypeSystem.IsFoundationDictionary(dictionaryNode.NodeId)) {
					continue;
				}

				// A failing dictionary is traced and skipped so the remaining nodes are still
				// created.
				try {
					dictionaries.Add(OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this));
				}
				catch (Exception ex) {
					Opc.Ua.Utils.Trace(ex, LogMessages.DataTypeSystemCreateDictionaryFailed_Format, dictionaryNode.Name?.Value, dictionaryNode.NodeId);
				}
			}

			return dictionaries;
		}


		/// <summary>
		/// Registers a type under its id and its browse name and returns its encoding list, reusing
		/// the existing list so later encodings are appended to it.
		/// </summary>
		private List<OpcNodeId> AddDataTypeNode(OpcNodeInfo typeNode) {
			var typeNodeId = typeNode.NodeId;

			if (!this.types.TryGetValue(typeNodeId, out var encodingIds)) {
				encodingIds = new List<OpcNodeId>(2);
				this.types.Add(typeNodeId, encodingIds);
			}

			var typeNodeName = typeNode.Name.Value;

			if (!this.declaredTypes.TryGetValue(typeNodeName, out var typeNodeIds)) {
				typeNodeIds = new List<OpcNodeId>(2);
				this.declaredTypes.Add(typeNodeName, typeNodeIds);
			}

			typeNodeIds.Add(typeNodeId);

			return encodingIds;
		}

		/// <summary>
		/// Adds each encoding once, maps each description under that encoding to this type and
		/// flags the type once for every encoding that has a description.
		/// </summary>
		private void AddDataTypeMetadataNodes(OpcNodeInfo typeNode, List<OpcNodeId> encodingIds) {
			var typeNodeId = typeNode.NodeId;

			foreach (var encodingNode in typeNode.Children(OpcReferenceType.HasEncoding)) {
				if (encodingIds.Contains(encodingNode.NodeId)) {
					continue;
				}

				encodingIds.Add(encodingNode.NodeId);

				var hasDescription = false;

				foreach (var descriptionNode in encodingNode.Children(OpcReferenceType.HasDescription)) {
					hasDescription = true;

					var descriptionNodeId = descriptionNode.NodeId;

					if (!this.describedTypes.ContainsKey(descriptionNodeId)) {
						this.describedTypes.Add(descriptionNodeId, typeNodeId);
					}
				}

				if (hasDescription) {
					this.typeNodesWithDescription.Add(typeNodeId);
				}
			}
		}

		/// <summary>
		/// Qualifies the browse name with the namespace the client resolves for the type id, so
		/// equal names in different namespaces stay distinct.
		/// </summary>
		private OpcName GetTypeName(OpcNodeId typeId, string name) {
			var client = node.Context.Client;
			var typeIdNs = typeId.Resolve(client).Namespace;

			return typeIdNs.GetName(name);
		}

		private OpcDataTypeDictionaryNodeInfo GetDictionaryNode(Func<OpcDataTypeDictionaryNodeInfo, bool> evaluator) {
			foreach (var dictNode in this.node.GetDictionaries()) {
				if (evaluator(dictNode)) {
					return dictNode;
				}
			}

			return null;
		}

		private OpcDataTypeDictionaryNodeInfo GetDictionaryNode(string dictionaryNameOrNamespace) {
			return this.GetDictionaryNode((node) => {
				var dictionaryExists = String.Equals(node.Name.Value, dictionaryNameOrNamespace, StringComparison.Ordinal);

				if (!dictionaryExists) {
					dictionaryExists = String.Equals(node.NamespaceUri, dictionaryNameOrNamespace, StringComparison.OrdinalIgnoreCase);
				}

				return dictionaryExists;
			});
		}


		/// <summary>
		/// Sends one batched read for all browsed types; with none browsed it returns without a
		/// server call.
		/// </summary>
		private void QueryTypeDefinitions() {
			if (this.typeNodes.Count == 0) {
				return;
			}

			var readNodes = new List<OpcReadNode>();

			foreach (var typeNode in this.typeNodes) {
				readNodes.Add(new OpcReadNode(typeNode.NodeId, OpcAttribute.DataTypeDefinition));
			}

			var results = ((IOpcReadNodesService)this.node.Context.Client)
				.ReadNodes(readNodes)
				.ToArray();

			// Result i belongs to typeNodes[i], which relies on ReadNodes returning results in
			// request order.
			for (var i = 0; i < results.Length; i++) {
				var typeNode = this.typeNodes[i];
				var typeNodeId = typeNode.NodeId;
				var typeNodeName = typeNode.Name.Value;
				var result = results[i];

				// A null value means the server gave no definition, and the type is left out of
				// definedTypes.
				if (result.Value != null) {
					this.definedTypes.Add(typeNodeId, (typeNodeName, result.Value));
				}
			}
		}

		private void QueryTypes() {
			// The browse always starts at the standard BaseDataType node.
			var typeIds = new[] {
				(OpcNodeId)Opc.Ua.DataTypeIds.BaseDataType
			};

			// Generation degree with these three references brings subtypes, encodings and
			// descriptions into a single browse; the options request the browse names and
			// reference types the later steps read.
			var typeNode = new OpcBrowseNode(typeIds[0], OpcBrowseNodeDegree.Generation, OpcReferenceType.HasSubtype, OpcReferenceType.HasEncoding, OpcReferenceType.HasDescription) {
				Options = OpcBrowseOptions.IncludeReferenceTypeId | OpcBrowseOptions.IncludeBrowseName
			};

			var baseDataTypeNode = this.node.Context.Client.BrowseNode(typeNode);

			// When the browse gives nothing, no types are recorded, but the definition read is
			// still attempted on the empty list.
			if (baseDataTypeNode != null) {
				this.QueryTypes(baseDataTypeNode, new HashSet<OpcNodeId>());
			}

			this.QueryTypeDefinitions();
		}

		private void QueryTypes(OpcNodeInfo typeNode, HashSet<OpcNodeId> visitedTypeIds) {
			// We only include subtypes, types supporting an encoding and types having a description.
			// Visited nodes represent the structure of a design data type. Node has to have subtype references, encoding or description references.

			// Skip for e.g. recursive definitions which would end up in infinte loops
			if (!visitedTypeIds.Add(typeNode.NodeId)) {
				// A node reached again through a second path is handled only once, which also
				// keeps typeNodes free of duplicates for the definition read.
				return;
			}

			// Default namespace is BaseDataType definitions which are not wanted
			if (!typeNode.NodeId.Namespace.IsDefault) {
				// Standard namespace types are not registered but their children are still walked,
				// so server-specific subtypes of them are found.
				var encodingIds = this.AddDataTypeNode(typeNode);
				this.AddDataTypeMetadataNodes(typeNode, encodingIds);

				this.typeNodes.Add(typeNode); // for type definition support meanwhile read from server
			}

			foreach (var node in typeNode.Children(OpcReferenceType.HasSubtype)) {
				// Add supertypes for definition determination
				var typeNodeId = node.NodeId;

				// The first parent wins if a type is reached from more than one supertype.
				if (!this.supertypes.ContainsKey(typeNodeId)) {
					this.supertypes.Add(typeNodeId, typeNode.NodeId);
				}

				this.QueryTypes(node, visitedTypeIds);
			}
		}

		/// <summary>
		/// If the browse registers no types, for example when only standard types exist, every
		/// later query browses again.
		/// </summary>
		private void QueryTypesOnDemand() {
			if (this.types.Count == 0) {
				this.QueryTypes();
			}
		}
	}
}
