/*
 * Builds OPC UA data type dictionaries from several sources and exposes their types and fields
 * through deferred iterators, so no work runs until a caller enumerates the results. The
 * assembly-based system scans non-system assemblies and groups their registrable types into one
 * dictionary per namespace. Enums are grouped by their data type id, and other types by each
 * encoding that matches this system's encoding type. The binary system adds two dictionaries that
 * are loaded by name. The binary dictionary and type info read their types, fields and enum values
 * from schema content. Each override yields the base results first and then its own additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;

internal sealed partial class AssemblyDataTypeSystem : OpcDataTypeSystem
{
    #region Protected Methods

    /// <summary>
    /// Returns the type dictionaries of the base system followed by the dictionaries built from the
    /// data types declared in the scanned assemblies.
    /// </summary>
    /// <param name="dictionaries">The type dictionaries already known.</param>
    /// <returns>
    /// An enumeration of the type dictionaries retrieved.
    /// </returns>
    protected override IEnumerable<OpcDataTypeDictionary> RetrieveDictionaries(IList<OpcDataTypeDictionary> dictionaries)
    {
        // The base dictionaries are yielded before any built from assemblies, so callers see them
        // first.
        foreach (OpcDataTypeDictionary dictionary in base.RetrieveDictionaries(dictionaries))
        {
            yield return dictionary;
        }

        IEnumerable<TypeDictionaryContext> contexts;
        // OfType is deferred, so each FirstOrDefault below scans the current contents of the
        // caller's list.
        contexts = dictionaries.OfType<TypeDictionaryContext>();

        foreach (var (assembly, entries) in this.EnumerateAssemblyDictionaries())
        {
            foreach (var (name, id, ns, types) in entries)
            {
                bool isNewContext;
                TypeDictionaryContext context;

                isNewContext = false;
                // A context is reused only when the assembly, name and namespace all match. For a
                // reused context, the types are appended to that existing object.
                context = contexts.FirstOrDefault(
                    item => item.Assembly == assembly && item.Name == name && item.Namespace == ns);

                if (context == null)
                {
                    isNewContext = true;
                    context = new TypeDictionaryContext(assembly, this, id, name, ns);
                    context.SetCachingCompleted(true);
                }

                foreach (Type type in types)
                {
                    DataTypeInfoAdapter typeInfo;
                    // Each reflected type is turned into a data type by
                    // ReflectedDataType.CreateDataType and wrapped so it belongs to this context.
                    typeInfo = new DataTypeInfoAdapter(ReflectedDataType.CreateDataType(type), context);

                    ((OpcDataTypeDictionary)context).AddType(typeInfo);
                }

                // Only newly created contexts are yielded. A reused context is already in the
                // caller's list and has just received more types.
                if (isNewContext)
                {
                    yield return context;
                }
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns an enumeration of assemblies along with the type dictionaries declared by their data
    /// types that match with the encoding type of this system.
    /// </summary>
    /// <returns>
    /// An enumeration of assemblies and their type dictionaries.
    /// </returns>
    private IEnumerable<(Assembly reference, (OpcName name, OpcNodeId id, OpcNamespace type, Type[] values)[] dictionaries)> EnumerateAssemblyDictionaries()
    {
        // The encoding type is read once and compared against every encoding of every scanned
        // type.
        var encodingType = this.EncodingType;

        foreach (Assembly assembly in AssemblyScanner.GetNonSystemAssemblies(this.GetDomain()))
        {
            Dictionary<OpcNamespace, OpcNamespace> namespaceIdentifiers;
            Dictionary<OpcNamespace, string> namespaceNames;
            Dictionary<OpcNamespace, List<Type>> namespaceValues;

            namespaceIdentifiers = new Dictionary<OpcNamespace, OpcNamespace>();
            namespaceNames = new Dictionary<OpcNamespace, string>();
            namespaceValues = new Dictionary<OpcNamespace, List<Type>>();

            // The registrable types of the assembly are materialized into an array before the
            // three maps are filled.
            foreach (Type type in AssemblyTypeLister.GetTypes(assembly, OpcData.IsRegistrableType).ToArray())
            {
                string typeNamespace;
                typeNamespace = type.Namespace;

                // An enum is grouped by the expanded namespace that GetDataTypeIdWithNamespace
                // returns, and its encodings are never examined.
                if (type.IsEnum)
                {
                    OpcNodeId typeId;
                    OpcNamespace typeNamespaceExpandedName;
                    typeId = UaTypeConverter.GetDataTypeIdWithNamespace(type, out typeNamespaceExpandedName);
                    // The first type that reaches an expanded namespace fixes that namespace's
                    // identifier namespace. Later types never overwrite it.
                    if (!namespaceIdentifiers.ContainsKey(typeNamespaceExpandedName))
                    {
                        namespaceIdentifiers.Add(typeNamespaceExpandedName, typeId.Namespace);
                    }

                    if (namespaceNames.TryGetValue(typeNamespaceExpandedName, out string namespaceName))
                    {
                        // The shortest CLR namespace is kept as the dictionary's name. For
                        // example, "A.B.C" followed by "A.B" ends as "A.B" (3 < 5). On equal
                        // lengths the first one seen is kept.
                        if (typeNamespace.Length < namespaceName.Length)
                        {
                            namespaceNames[typeNamespaceExpandedName] = typeNamespace;
                        }
                    }
                    else
                    {
                        namespaceNames.Add(typeNamespaceExpandedName, typeNamespace);
                    }

                    if (namespaceValues.TryGetValue(typeNamespaceExpandedName, out List<Type> namespaceTypes))
                    {
                        namespaceTypes.Add(type);
                    }
                    else
                    {
                        namespaceValues.Add(typeNamespaceExpandedName, new List<Type>() { type });
                    }
                }
                else
                {
                    IEnumerable<OpcEncoding> encodings;
                    encodings = UaTypeConverter.GetEncodings(type);
                    // A non-enum type is added to the group of every encoding whose Type equals
                    // the system's encoding type. Encodings of other types are ignored.
                    foreach (OpcEncoding encoding in encodings)
                    {
                        OpcNamespace ns;
                        ns = encoding.Namespace;

                        if (encoding.Type == encodingType)
                        {
                            if (!namespaceIdentifiers.ContainsKey(ns))
                            {
                                namespaceIdentifiers.Add(ns, encoding.Id.Namespace);
                            }

                            if (namespaceNames.TryGetValue(ns, out string namespaceName))
                            {
                                // This applies the same shortest-namespace rule as for enums.
                                // Enums and encodings that share an expanded namespace compete for
                                // the same name.
                                if (typeNamespace.Length < namespaceName.Length)
                                {
                                    namespaceNames[ns] = typeNamespace;
                                }
                            }
                            else
                            {
                                namespaceNames.Add(ns, typeNamespace);
                            }

                            if (namespaceValues.TryGetValue(ns, out List<Type> namespaceTypes))
                            {
                                namespaceTypes.Add(type);
                            }
                            else
                            {
                                namespaceValues.Add(ns, new List<Type>() { type });
                            }
                        }
                    }
                }
            }

            // The three maps are always filled together, so these counts are zero only when no
            // type matched. Such an assembly yields nothing.
            if (namespaceNames.Count != 0 && namespaceValues.Count != 0)
            {
                // One tuple is produced per expanded namespace. Both the OpcName and the OpcNodeId
                // are built from the chosen CLR namespace string and the recorded identifier
                // namespace. The types are copied into an array.
                var dictionaries =
                    from p in namespaceNames
                    let idNamespace = namespaceIdentifiers[p.Key]
                    let name = new OpcName(p.Value, idNamespace)
                    let id = new OpcNodeId(p.Value, idNamespace)
                    let ns = p.Key
                    let values = namespaceValues[ns].ToArray()
                    select (name, id, ns, values);

                // ToArray runs the query now, while this assembly's maps are still complete. The
                // maps are replaced on the next iteration.
                yield return (assembly, dictionaries.ToArray());
            }
        }
    }

    #endregion
}


internal sealed partial class BinaryDataTypeSystem : OpcDataTypeSystem
{
    #region Protected Methods

    /// <summary>
    /// Returns the type dictionaries of the base system followed by the standard binary type
    /// dictionaries.
    /// </summary>
    /// <param name="dictionaries">The type dictionaries already known.</param>
    /// <returns>
    /// An enumeration of the type dictionaries retrieved.
    /// </returns>
    protected override IEnumerable<OpcDataTypeDictionary> RetrieveDictionaries(IList<OpcDataTypeDictionary> dictionaries)
    {
        // The base dictionaries come first, then the two loaded below.
        foreach (OpcDataTypeDictionary dictionary in base.RetrieveDictionaries(dictionaries))
        {
            yield return dictionary;
        }

        // The two dictionaries are loaded in this order from names kept in the resource string
        // cache, and they are loaded again each time the sequence is enumerated.
        yield return this.LoadDictionary(ResourceStringCache.Lookup(414907351));
        yield return this.LoadDictionary(ResourceStringCache.Lookup(414907387));
    }

    #endregion
}


internal partial class BinaryDataTypeDictionary : OpcDataTypeDictionary, IOpcContainer<TypeDictionary>
{
    /// <summary>
    /// Yields the base type infos, then one type info per non-null item of the schema content. A
    /// null Items collection adds nothing beyond the base results.
    /// </summary>
    protected override IEnumerable<OpcDataTypeInfo> GetTypeInfos(IList<OpcDataTypeInfo> typeInfos)
    {
        foreach (OpcDataTypeInfo item in base.GetTypeInfos(typeInfos))
        {
            yield return item;
        }

        var types = this.Content.Items;
        if (types != null)
        {
            foreach (var type in types)
            {
                if (type != null)
                {
                    // GetTypeInfo turns each schema type description into the type info that is
                    // yielded.
                    yield return GetTypeInfo(type);
                }
            }
        }
    }
}

internal partial class BinaryDataTypeInfo : OpcDataTypeInfo, IOpcContainer<TypeDescription>
{
    /// <summary>
    /// Yields the base field infos, then the fields of a structured type or the values of an
    /// enumerated type, with null entries skipped.
    /// </summary>
    protected override IEnumerable<OpcDataFieldInfo> GetFieldInfos()
    {
        foreach (OpcDataFieldInfo item in base.GetFieldInfos())
        {
            yield return item;
        }

        // A structured type contributes its Field entries. Only when the content is not structured
        // is it tried as an enumerated type. Any other content adds nothing beyond the base
        // fields.
        var structuredType = this.Content as StructuredType;
        if (structuredType != null)
        {
            var typeFields = structuredType.Field;
            if (typeFields != null)
            {
                foreach (var typeField in typeFields)
                {
                    if (typeField != null)
                    {
                        yield return GetFieldInfo(typeField);
                    }
                }
            }
        }
        else
        {
            var enumeratedType = this.Content as EnumeratedType;
            if (enumeratedType != null)
            {
                // The enumerated values are returned as field infos through the same GetFieldInfo
                // entry point that structured fields use.
                var typeField = enumeratedType.EnumeratedValue;
                if (typeField != null)
                {
                    foreach (var typeValue in typeField)
                    {
                        if (typeValue != null)
                        {
                            yield return GetFieldInfo(typeValue);
                        }
                    }
                }
            }
        }
    }
}
