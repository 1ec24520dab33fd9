using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeDictionary
    {
        #region Internal Static Methods

        /// <summary>
        /// Creates a dictionary of the data types specified, each by the id of its base type, its
        /// id and its name.
        /// </summary>
        internal static OpcDataTypeDictionary CreateStatic(OpcDataTypeSystem typeSystem, params (NodeId BaseTypeId, NodeId TypeId, string Name)[] types)
        {
            var dictionary = new StaticTypeDictionary(typeSystem);

            foreach (var type in types)
            {
                dictionary.AddType(new StaticTypeInfo(dictionary, type.BaseTypeId, type.TypeId, type.Name));
            }

            return dictionary;
        }

        /// <summary>
        /// Creates a dictionary of the data types the type nodes specified declare.
        /// </summary>
        internal static OpcDataTypeDictionary CreateNodes(OpcDataTypeSystem typeSystem, IEnumerable<BaseTypeState> nodes)
        {
            var dictionary = new StaticTypeDictionary(typeSystem);

            foreach (var node in nodes)
            {
                dictionary.AddType(new StaticTypeInfo(dictionary, node.SuperTypeId, node.NodeId, node.BrowseName?.Name));
            }

            return dictionary;
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// A dictionary that holds the types added to it.
        /// </summary>
        private sealed class StaticTypeDictionary : OpcDataTypeDictionary
        {
            public StaticTypeDictionary(OpcDataTypeSystem typeSystem)
                : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }
        }

        /// <summary>
        /// A data type known by its id, its name and the id of its base type, which the type
        /// system of the dictionary resolves.
        /// </summary>
        private sealed class StaticTypeInfo : OpcDataTypeInfo
        {
            private readonly NodeId baseTypeId;

            public StaticTypeInfo(OpcDataTypeDictionary typeDictionary, NodeId baseTypeId, NodeId typeId, string name)
                : base(typeDictionary, new OpcNodeId(typeId), new OpcName(name))
            {
                this.baseTypeId = baseTypeId;
            }

            public override OpcDataTypeInfo BaseType =>
                Opc.Ua.NodeId.IsNull(this.baseTypeId) ? null : this.TypeDictionary.TypeSystem.GetType(new OpcNodeId(this.baseTypeId));
        }

        #endregion
    }
}
