/*
 * Yields node types: built-in ones first, then type nodes loaded from a binary resource. Data and
 * reference types are excluded from the loaded ones, and so is anything that is not a type state.
 */
using System.Collections.Generic;
using Opc.Ua;
using Opc.DaldaNix;

internal sealed partial class NodeTypeCatalog : OpcNodeTypeSystem
{
    protected override IEnumerable<OpcNodeTypeInfo> GetNodeTypes(OpcContext context)
    {
        foreach (var nodeType in this.NodeTypesBuiltIn(context))
        {
            yield return nodeType;
        }

        var systemContext = ContentResolver.Get<ISystemContext>(OpcContext.Empty);
        var collection = new NodeStateCollection();

        // updateTables: false leaves the system context's namespace and server tables unchanged
        // while the resource is loaded.
        collection.LoadFromBinaryResource(systemContext, ResourceStrings.Get(232131466), typeof(ArgumentCollection).Assembly, updateTables: false);
        for (int i = 0; i < collection.Count; i++)
        {
            var state = collection[i];
            // Data and reference types are excluded here even though they are type states.
            if (state is DataTypeState || state is ReferenceTypeState)
            {
                continue;
            }

            if (!(state is BaseTypeState))
            {
                continue;
            }

            // The lambda resolves child ids against this same collection; an id that is missing or
            // that is not an instance state gives null.
            var type = this.NewNode((BaseTypeState)state, id => collection.Find(s => id == s.NodeId) as BaseInstanceState);
            // When NewNode returns null, the state is skipped and enumeration does not stop.
            if (type == null)
            {
                continue;
            }

            yield return type;
        }
    }
}
