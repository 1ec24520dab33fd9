/*
 * Exposes the data types found in the user assemblies of an AppDomain as an OPC data type system
 * for one encoding type, discovering its dictionaries by reflection. GetDictionaryData scans each
 * assembly and groups its data types by the OPC namespace they map to. Each GetDictionaryCore
 * overload first asks the base cache, then, when dynamic type registration is on and caching has
 * not completed, falls back to that scan. Matching groups become OpcAssemblyDataTypeDictionary
 * instances registered through AddDictionary. RetrieveDictionariesCore yields the base
 * dictionaries, then the assembly dictionaries not already known, filling known and new ones alike
 * with their types.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Data type system bound to one AppDomain; instances are built through Create, so the node id
    /// and name always derive from the domain and the encoding type.
    /// </summary>
    internal class OpcAppDomainDataTypeSystem : OpcReflectedDataTypeSystem
    {
        /// <summary>
        /// The domain must not be null here, even though GetName and GetNodeId accept a null
        /// domain.
        /// </summary>
        private OpcAppDomainDataTypeSystem(AppDomain domain, OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType)
            : base(nodeId, name, encodingType)
        {
            Assert.NotNull(domain, nameof(domain));

            this.Domain = domain;
        }

        /// <summary>
        /// Source of the assemblies that GetDictionaryData scans on every lookup that falls through
        /// to reflection.
        /// </summary>
        public AppDomain Domain { get; }

        /// <summary>
        /// Computes the identity from the same domain and encoding, so two systems for one domain
        /// differ only by encoding type.
        /// </summary>
        public static OpcAppDomainDataTypeSystem Create(AppDomain domain, OpcEncodingType encodingType)
        {
            var nodeId = GetNodeId(domain, encodingType);
            var name = GetName(domain, encodingType);

            return new OpcAppDomainDataTypeSystem(domain, nodeId, name, encodingType);
        }

        /// <summary>
        /// Wraps the pair in brackets: a FriendlyName of Host and an encoding rendered as E give
        /// "[Host.E]", and a null domain gives "[.E]".
        /// </summary>
        public static string GetName(AppDomain domain, OpcEncodingType encodingType)
        {
            var domainName = domain?.FriendlyName ?? string.Empty;
            var dictionaryName = $"[{domainName}.{encodingType}]";

            return dictionaryName;
        }

        /// <summary>
        /// Same text as GetName without the brackets, so the example above yields the node id
        /// "Host.E".
        /// </summary>
        public static OpcNodeId GetNodeId(AppDomain domain, OpcEncodingType encodingType)
        {
            var domainName = domain?.FriendlyName ?? string.Empty;
            var dictionaryNodeId = new OpcNodeId($"{domainName}.{encodingType}");

            return dictionaryNodeId;
        }

        /// <summary>
        /// Looks a dictionary up by a string that may be either a dictionary name or a namespace
        /// value.
        /// </summary>
        protected override OpcDataTypeDictionary GetDictionaryCore(string dictionaryNameOrNamespace)
        {
            OpcDataTypeDictionary dictionary = null;

            var encodingType = this.EncodingType;

            // The base lookup runs only when something has been cached; otherwise the scan below
            // is the only source.
            if (this.HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryNameOrNamespace);
            }

            // Reflection is a fallback: it runs only if dynamic registration is enabled, the cache
            // missed and caching is not marked complete.
            if (OpcAutomatism.UseDynamicTypeRegistration && dictionary == null && !this.HasCachingCompleted)
            {
                foreach (var item in this.GetDictionaryData())
                {
                    var assembly = item.Item1;

                    foreach (var data in item.Item2)
                    {
                        var name = data.Item1;
                        var nodeId = data.Item2;
                        var @namespace = data.Item3;

                        // A group matches when its name equals the argument or its namespace value
                        // does, so one string can hit groups by either key.
                        if (name == dictionaryNameOrNamespace || dictionaryNameOrNamespace == @namespace.Value)
                        {
                            var reflectedDictionary = new OpcAssemblyDataTypeDictionary(assembly, this, nodeId, name, @namespace);

                            // Every matching group of the assembly is registered, but the first
                            // one found is the one returned.
                            if (dictionary == null)
                            {
                                dictionary = reflectedDictionary;
                            }

                            this.AddDictionary(reflectedDictionary);
                        }
                    }

                    // Scanning stops after the first assembly that produced a match; later
                    // assemblies are neither scanned further nor registered.
                    if (dictionary != null)
                    {
                        break;
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Same flow as the string overload, but a group matches only when its OpcName equals the
        /// argument.
        /// </summary>
        protected override OpcDataTypeDictionary GetDictionaryCore(OpcName dictionaryName)
        {
            OpcDataTypeDictionary dictionary = null;

            var encodingType = this.EncodingType;

            if (this.HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryName);
            }

            if (OpcAutomatism.UseDynamicTypeRegistration && dictionary == null && !this.HasCachingCompleted)
            {
                foreach (var item in this.GetDictionaryData())
                {
                    var assembly = item.Item1;

                    foreach (var data in item.Item2)
                    {
                        var name = data.Item1;
                        var nodeId = data.Item2;
                        var @namespace = data.Item3;

                        if (dictionaryName == name)
                        {
                            var reflectedDictionary = new OpcAssemblyDataTypeDictionary(assembly, this, nodeId, name, @namespace);

                            if (dictionary == null)
                            {
                                dictionary = reflectedDictionary;
                            }

                            this.AddDictionary(reflectedDictionary);
                        }
                    }

                    if (dictionary != null)
                    {
                        break;
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Same flow, matching on the group's namespace; only the first matching group is built and
        /// registered.
        /// </summary>
        protected override OpcDataTypeDictionary GetDictionaryCore(OpcNamespace dictionaryNamespace)
        {
            OpcDataTypeDictionary dictionary = null;

            var encodingType = this.EncodingType;

            if (this.HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryNamespace);
            }

            if (OpcAutomatism.UseDynamicTypeRegistration && dictionary == null && !this.HasCachingCompleted)
            {
                foreach (var item in this.GetDictionaryData())
                {
                    var assembly = item.Item1;

                    foreach (var data in item.Item2)
                    {
                        var name = data.Item1;
                        var nodeId = data.Item2;
                        var @namespace = data.Item3;

                        if (dictionaryNamespace == @namespace)
                        {
                            dictionary = new OpcAssemblyDataTypeDictionary(assembly, this, nodeId, name, @namespace);

                            this.AddDictionary(dictionary);

                            // Leaves the inner loop at once, so further groups of this assembly
                            // with the same namespace are not registered here.
                            break;
                        }
                    }

                    if (dictionary != null)
                    {
                        break;
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Looks a dictionary up by node id, which is only known after a dictionary is built.
        /// </summary>
        protected override OpcDataTypeDictionary GetDictionaryCore(OpcNodeId dictionaryNodeId)
        {
            OpcDataTypeDictionary dictionary = null;

            var encodingType = this.EncodingType;

            if (this.HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryNodeId);
            }

            if (OpcAutomatism.UseDynamicTypeRegistration && dictionary == null && !this.HasCachingCompleted)
            {
                foreach (var item in this.GetDictionaryData())
                {
                    var assembly = item.Item1;

                    foreach (var data in item.Item2)
                    {
                        var name = data.Item1;
                        var nodeId = data.Item2;
                        var @namespace = data.Item3;

                        // Builds and registers a dictionary for every group of each scanned
                        // assembly, so all assemblies up to and including the matching one end up
                        // registered, not only the match.
                        var reflectedDictionary = new OpcAssemblyDataTypeDictionary(assembly, this, nodeId, name, @namespace);

                        if (dictionary == null && reflectedDictionary.NodeId == dictionaryNodeId)
                        {
                            dictionary = reflectedDictionary;
                        }

                        this.AddDictionary(reflectedDictionary);
                    }

                    if (dictionary != null)
                    {
                        break;
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Lazy iterator: nothing below runs until the caller enumerates, and the base dictionaries
        /// are always produced before any assembly dictionaries.
        /// </summary>
        protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
        {
            foreach (var item in base.RetrieveDictionariesCore(knownDictionaries))
            {
                yield return item;
            }

            if (OpcAutomatism.UseDynamicTypeRegistration)
            {
                // Only assembly dictionaries among the known ones can be reused for a group.
                var assemblyDictionaries = knownDictionaries.OfType<OpcAssemblyDataTypeDictionary>();

                foreach (var item in this.GetDictionaryData())
                {
                    var assembly = item.Item1;

                    foreach (var data in item.Item2)
                    {
                        var name = data.Item1;
                        var nodeId = data.Item2;
                        var @namespace = data.Item3;
                        var types = data.Item4;

                        var found = false;
                        // A known dictionary is reused when assembly, name and namespace all equal
                        // those of the group.
                        var assemblyDictionary = assemblyDictionaries.Where(reflectedDictionary => reflectedDictionary.Assembly == assembly && reflectedDictionary.Name == name && reflectedDictionary.Namespace == @namespace).FirstOrDefault();

                        // The flag is set only when a dictionary is created here, so the flag
                        // marks a new dictionary rather than a lookup hit.
                        if (assemblyDictionary == null)
                        {
                            found = true;
                            assemblyDictionary = new OpcAssemblyDataTypeDictionary(assembly, this, nodeId, name, @namespace);
                            // A freshly built dictionary receives its complete type list below, so
                            // it is marked as fully cached.
                            assemblyDictionary.HasCachingCompleted = true;
                        }

                        // Types are added whether the dictionary is new or was already known.
                        foreach (var type in types)
                        {
                            var item3 = new OpcReflectedDataTypeInfo(OpcReflectedDataType.Define(type), assemblyDictionary);

                            assemblyDictionary.AddType(item3);
                        }

                        // Only newly created dictionaries are yielded; reused known ones were
                        // updated in place.
                        if (found)
                        {
                            yield return assemblyDictionary;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per assembly, yields groups of data types keyed by OPC namespace, each with its
        /// dictionary name, node id and the types in it.
        /// </summary>
        private IEnumerable<(Assembly assembly, (OpcName name, OpcNodeId nodeId, OpcNamespace @namespace, Type[] types)[] data)> GetDictionaryData()
        {
            var encodingType = this.EncodingType;
            // Each call rescans the assemblies; none of this scan is cached here.
            var assemblies = this.Domain.GetUserAssemblies(false);

            for (var assemblyIndex = 0; assemblyIndex < assemblies.Length; assemblyIndex++)
            {
                var assembly = assemblies[assemblyIndex];
                // All three maps share the OPC namespace key: the first maps it to the namespace
                // of the type id, the second to the shortest CLR namespace seen, the third to the
                // member types.
                var namespaces = new Dictionary<OpcNamespace, OpcNamespace>();
                var names = new Dictionary<OpcNamespace, string>();
                var types = new Dictionary<OpcNamespace, List<Type>>();
                var sysTypes = assembly.TraverseTypes(OpcData.IsDataType).ToArray();

                for (var typeIndex = 0; typeIndex < sysTypes.Length; typeIndex++)
                {
                    var type = sysTypes[typeIndex];
                    var typeNamespace = type.Namespace;

                    // Enums are grouped by the namespace from their data type id regardless of
                    // this system's encoding type.
                    if (type.IsEnum)
                    {
                        var dataTypeId = type.GetDataTypeId(out var currentNamespace);

                        if (!namespaces.ContainsKey(currentNamespace))
                        {
                            // The first type seen for a key fixes the id namespace; later types do
                            // not replace it.
                            namespaces.Add(currentNamespace, dataTypeId.Namespace);
                        }

                        if (names.TryGetValue(currentNamespace, out var dictionaryNamespace))
                        {
                            // Keeps the shortest CLR namespace: "A.B.C" (length 5) then "A.B"
                            // (length 3) leaves "A.B"; on equal length the first one stays.
                            if (typeNamespace.Length < dictionaryNamespace.Length)
                            {
                                names[currentNamespace] = typeNamespace;
                            }
                        }
                        else
                        {
                            names.Add(currentNamespace, typeNamespace);
                        }

                        if (types.TryGetValue(currentNamespace, out var typeList))
                        {
                            typeList.Add(type);
                        }
                        else
                        {
                            types.Add(currentNamespace, new List<Type> { type });
                        }
                    }
                    else
                    {
                        // Other data types join one group per encoding whose type equals this
                        // system's encoding type, so a type with several such encodings can appear
                        // in several groups.
                        var encodings = type.GetEncodings();

                        foreach (var encoding in encodings)
                        {
                            var encodingNamespace = encoding.Namespace;

                            if (encoding.Type == encodingType)
                            {
                                if (!namespaces.ContainsKey(encodingNamespace))
                                {
                                    namespaces.Add(encodingNamespace, encoding.Id.Namespace);
                                }

                                if (names.TryGetValue(encodingNamespace, out var dictionaryNamespace))
                                {
                                    if (typeNamespace.Length < dictionaryNamespace.Length)
                                    {
                                        names[encodingNamespace] = typeNamespace;
                                    }
                                }
                                else
                                {
                                    names.Add(encodingNamespace, typeNamespace);
                                }

                                if (types.TryGetValue(encodingNamespace, out var typeList))
                                {
                                    typeList.Add(type);
                                }
                                else
                                {
                                    types.Add(encodingNamespace, new List<Type> { type });
                                }
                            }
                        }
                    }
                }

                // Assemblies without a single qualifying data type produce no entry at all.
                if (names.Count == 0 || types.Count == 0)
                {
                    continue;
                }

                // Turns each group into its tuple: name and node id come from the id namespace
                // applied to the shortest CLR namespace, and the key namespace and type array are
                // carried along.
                var groups =
                    (
                        from item1 in names
                        let item2 = namespaces[item1.Key]
                        let item3 = item2.GetName(item1.Value)
                        let item4 = item2.GetId(item1.Value)
                        let item5 = item1.Key
                        let item6 = types[item1.Key].ToArray()
                        select (item3, item4, item5, item6)
                    ).ToArray();
                var assemblyGroup = (assembly, groups);

                yield return assemblyGroup;
            }
        }
    }
}
