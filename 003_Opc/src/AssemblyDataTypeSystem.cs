using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Opc.DaldaNix;

/// <summary>
/// Represents an OPC data type system built from the types of the loaded assemblies.
/// </summary>
internal sealed partial class AssemblyDataTypeSystem : OpcDataTypeSystem
{
    #region Methods

    /// <summary>
    /// Returns the known dictionaries followed by the dictionaries created for the encoded types
    /// of the loaded assemblies.
    /// </summary>
    /// <param name="dictionaries">The dictionaries which already exist.</param>
    /// <returns>The data type dictionaries of this data type system.</returns>
    internal IEnumerable<OpcDataTypeDictionary> GetDataTypeDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries)
    {
        // Known dictionaries are yielded first, so a caller consuming the sequence sees existing
        // entries before any dictionary created below.
        foreach (var knownDictionary in this.GetKnownDictionaries(dictionaries))
        {
            yield return knownDictionary;
        }

        // Only assembly-backed dictionaries can be reused, because matching needs their Assembly,
        // Name and Namespace.
        var assemblyDictionaries = dictionaries.OfType<AssemblyDataTypeDictionary>();

        foreach (var stackTypes in this.GetStackTypeEncodings())
        {
            var assembly = stackTypes.Item1;
            var encodings = stackTypes.Item2;

            foreach (var pair in encodings)
            {
                var encodingAlias     = pair.Item1;
                var encodingId        = pair.Item2;
                var encodingNamespace = pair.Item3;
                var encodingTypes     = pair.Item4;
                var isNewDictionary   = false;

                // Try to find the dictionary of the same assembly.
                var dictionary = assemblyDictionaries.FirstOrDefault(
                        c => c.Assembly == assembly && c.Name == encodingAlias && c.Namespace == encodingNamespace);

                // An existing dictionary is extended in place and not yielded again; only a newly
                // created one is yielded, so no dictionary is returned twice.
                if (dictionary == null)
                {
                    isNewDictionary = true;
                    dictionary = new AssemblyDataTypeDictionary(assembly, this, encodingId, encodingAlias, encodingNamespace);
                    dictionary.MarkAsStandardType(true);
                }

                foreach (var encodingType in encodingTypes)
                {
                    // Types are added even to a reused dictionary, so running this twice over the
                    // same dictionaries adds the same types again.
                    var convertedType = new FieldedDataTypeInfo(DataTypeInfo.GetOrCreateTypeInfo(encodingType), dictionary);
                    dictionary.AddKnownType(convertedType);
                }

                // Yielded after its types are added, so a consumer never receives a new dictionary
                // that is still empty.
                if (isNewDictionary)
                    yield return dictionary;
            }
        }
    }

    /// <summary>
    /// Returns the stack type encodings and node identifiers for each reflected assembly.
    /// </summary>
    /// <returns>
    /// A enumerable collection of node identifiers grouped by the assemblies in which they appear.
    /// </returns>
    private IEnumerable<(Assembly, (OpcName, OpcNodeId, OpcNamespace, Type[])[])> GetStackTypeEncodings()
    {
        var encodingType = this.EncodingType;

        foreach (var assembly in AssemblyExtensions.GetNonSystemAssemblies(this.GetDomain()))
        {
            // Only types accepted by OpcData.IsDataType are grouped; assemblies without any fall
            // through to the empty check below.
            var types = AssemblyTypeExtensions.GetFilteredTypes(assembly, OpcData.IsDataType)
                .ToArray();

            // All three maps are keyed by the encoding namespace, so every namespace added to the
            // alias map also has an identifier and a type list for the query below.
            var namespaceToIdentifier = new Dictionary<OpcNamespace, OpcNamespace>();
            var namespaceToAlias      = new Dictionary<OpcNamespace, string>();
            var namespaceToTypes      = new Dictionary<OpcNamespace, List<Type>>();

            foreach (var type in types)
            {
                var typeNamespace = type.Namespace;

                if (type.GetTypeInfo().IsEnum)
                {
                    // Resolve the node identifier for encoding of the enumeration.
                    var encodingIdentifier = TypeHierarchy.GetNodeId(type, out var encodingNamespace);
                    // The first type seen for a namespace fixes its identifier namespace; later
                    // types never overwrite it.
                    if (!namespaceToIdentifier.ContainsKey(encodingNamespace))
                    {
                        namespaceToIdentifier.Add(encodingNamespace, encodingIdentifier.Namespace);
                    }

                    // The alias becomes the shortest CLR namespace among the types, e.g. "A.B"
                    // wins over "A.B.C"; on equal length the earlier type keeps it.
                    if (namespaceToAlias.TryGetValue(encodingNamespace, out var typeAlias))
                    {
                        // Replace the alias of the namespace with shortest string.
                        if (typeNamespace.Length < typeAlias.Length)
                            namespaceToAlias[encodingNamespace] = typeNamespace;
                    }
                    else
                    {
                        namespaceToAlias.Add(encodingNamespace, typeNamespace);
                    }

                    if (namespaceToTypes.TryGetValue(encodingNamespace, out var encodedTypes))
                    {
                        encodedTypes.Add(type);
                    }
                    else
                    {
                        namespaceToTypes.Add(encodingNamespace, new List<Type>()
                        {
                            type
                        });
                    }
                }
                else
                {
                    // Get the encodings defined on the type.
                    var typeEncodings = TypeHierarchy.GetEncodings(type);
                    foreach (var encoding in typeEncodings)
                    {
                        // The namespace of the node identifier.
                        var encodingNamespace = encoding.Namespace;
                        // Skipped before any map is touched, so a namespace whose encodings all
                        // have another type never appears in the maps.
                        if (encoding.Type != encodingType)
                            continue;

                        if (!namespaceToIdentifier.ContainsKey(encodingNamespace))
                        {
                            namespaceToIdentifier.Add(encodingNamespace, encoding.Id.Namespace);
                        }

                        if (namespaceToAlias.TryGetValue(encodingNamespace, out var typeAlias))
                        {
                            // Replace the alias of the namespace with shortest string.
                            if (typeNamespace.Length < typeAlias.Length)
                                namespaceToAlias[encodingNamespace] = typeNamespace;
                        }
                        else
                        {
                            namespaceToAlias.Add(encodingNamespace, typeNamespace);
                        }

                        if (namespaceToTypes.TryGetValue(encodingNamespace, out var encodedTypes))
                        {
                            encodedTypes.Add(type);
                        }
                        else
                        {
                            namespaceToTypes.Add(encodingNamespace, new List<Type>()
                            {
                                type
                            });
                        }
                    }
                }
            }


            // Check if there are any node identifiers to export.
            if (namespaceToAlias.Count == 0 || namespaceToTypes.Count == 0)
                continue;

            // Create the encoding identifiers for each namespace.
            var encodings = (from alias in namespaceToAlias
                             let identifierNamespace = namespaceToIdentifier[alias.Key]
                             let encodingAlias = new OpcName(alias.Value)
                             let encodingId = new OpcNodeId(alias.Value, identifierNamespace)
                             let encodingNamespace = alias.Key
                             let encodingTypes = namespaceToTypes[encodingNamespace].ToArray()
                             select (encodingAlias, encodingId, encodingNamespace, encodingTypes)).ToArray();

            // One entry per assembly, holding one encoding per distinct namespace with at least
            // one type.
            yield return (assembly, encodings);
        }
    }

    #endregion Methods
}
