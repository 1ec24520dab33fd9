/*
 * Collects data type dictionaries and data type nodes for a type system. LoadDictionaries yields
 * the known dictionaries first, then builds one from each source variable that matches no supplied
 * dictionary and has no well-known node id. The nested scanner yields stored nodes that carry a
 * definition, derive from Enumeration, or have no HasEncoding reference. Both are lazy iterators,
 * so their work runs only as callers enumerate them.
 */
using Opc.Ua;
using Opc.DaldaNix;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class DataTypeLoader : OpcDataTypeSystem
{
    private IEnumerable<OpcDataTypeDictionary> LoadDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries)
    {
        foreach (var dictionary in GetKnownDictionaries(dictionaries))
        {
            yield return dictionary;
        }

        var variables = _variableSource.GetDictionaryVariables(_dictionaryScope);

        foreach (var variable in variables)
        {
            var candidate = new DataTypeCandidate();
            candidate.Variable = variable;

            // A variable is skipped if any supplied dictionary matches it or its id is well known;
            // the supplied sequence is scanned again for each variable.
            if (dictionaries.Where(candidate.Matches).FirstOrDefault() != null
                || OpcDataTypeSystem.IsWellKnownNodeId((OpcNodeId)variable.NodeId))
            {
                continue;
            }

            yield return DictionaryFactory.Create(variable, this);
        }
    }

    private sealed partial class ReferenceTypeScanner
    {
        private IEnumerable<BaseTypeState> FromCurrentDataTypeSystem()
        {
            var systemContext = ContentResolver.Resolve<ISystemContext>(GetSystemContext());
            var references = new List<Opc.Ua.IReference>();

            foreach (var state in _nodes.Values)
            {
                if (state is Opc.Ua.DataTypeState dataTypeState && dataTypeState.Definition != null)
                {
                    yield return state;
                    continue;
                }
                if (state is Opc.Ua.v104.DataTypeState v104DataTypeState && v104DataTypeState.DataTypeDefinition != null)
                {
                    yield return state;
                    continue;
                }
                if (state.SuperTypeId == DataTypeIds.Enumeration)
                {
                    yield return state;
                    continue;
                }

                // The list is shared across nodes, so clearing it keeps earlier nodes' references
                // out of this check.
                references.Clear();
                state.GetReferences(systemContext, references);
                if (!references.Any(r => r.ReferenceTypeId == ReferenceTypeIds.HasEncoding))
                {
                    yield return state;
                }
            }
        }
    }
}
