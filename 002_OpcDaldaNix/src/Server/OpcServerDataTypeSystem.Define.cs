/*
 * Define places the given type nodes into a single type system of their own. That system has a
 * null node id and name and uses binary encoding. Its dictionaries are those of the base class
 * followed by one DefinedDataTypeDictionary over the same nodes. That dictionary returns the base
 * class types first, then one type info per node in the order given. Each info is built from the
 * node's definition, or as an alias of its supertype.
 */
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix.Server
{
    using Opc.DaldaNix;

    internal partial class OpcServerDataTypeSystem
    {
        #region Private Methods

        /// <summary>
        /// Defines the data types that no schema describes (see GetTypeNodesIndependent) in a type
        /// system of their own: a type with a definition is described by it, any other type stands
        /// for its supertype.
        /// </summary>
        private static IEnumerable<OpcDataTypeSystem> Define(OpcContext context, IEnumerable<BaseTypeState> typeNodes)
        {
            // Define is an iterator, so typeNodes is copied to an array only on the first
            // enumeration, and the sequence always holds exactly one type system.
            yield return new DefinedDataTypeSystem(typeNodes.ToArray());
        }

        #endregion

        #region Nested Types

        private sealed class DefinedDataTypeSystem : OpcDataTypeSystem
        {
            private readonly BaseTypeState[] typeNodes;

            public DefinedDataTypeSystem(BaseTypeState[] typeNodes)
                : base(OpcNodeId.Null, OpcName.Null, OpcEncodingType.Binary, Of(OpcEncodingType.Binary))
            {
                this.typeNodes = typeNodes;
            }

            protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
            {
                foreach (var dataTypeDictionary in base.RetrieveDictionariesCore(knownDictionaries))
                {
                    yield return dataTypeDictionary;
                }

                // The defined dictionary comes after any base dictionaries and shares this
                // system's node array.
                yield return new DefinedDataTypeDictionary(this, this.typeNodes);
            }
        }

        private sealed class DefinedDataTypeDictionary : OpcDataTypeDictionary
        {
            private readonly BaseTypeState[] typeNodes;

            public DefinedDataTypeDictionary(OpcDataTypeSystem typeSystem, BaseTypeState[] typeNodes)
                : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
                this.typeNodes = typeNodes;
            }

            protected internal override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes)
            {
                foreach (var typeInfo in base.RetrieveTypesCore(knownTypes))
                {
                    yield return typeInfo;
                }

                foreach (var typeNode in this.typeNodes)
                {
                    OpcNodeId typeId = typeNode.NodeId;
                    OpcName name = typeNode.BrowseName;

                    // A stack DataTypeState with a Definition is tried first, then a v104
                    // DataTypeState with a DataTypeDefinition. A node of another kind, or one with
                    // no definition, falls through to an alias.
                    if (typeNode is DataTypeState dataTypeState && dataTypeState.Definition != null)
                    {
                        // Infos built from a definition get an empty encoding array, not null.
                        yield return new OpcUaDataTypeDefinitionInfo(dataTypeState.Definition, this, typeId, name, Array.Empty<OpcEncoding>());
                    }
                    else if (typeNode is Opc.Ua.v104.DataTypeState dataTypeState104 && dataTypeState104.DataTypeDefinition != null)
                    {
                        yield return new OpcDataTypeDefinitionInfo(dataTypeState104.DataTypeDefinition, this, typeId, name, Array.Empty<OpcEncoding>());
                    }
                    else
                    {
                        // The alias pairs this node's id and browse name with its supertype id,
                        // and carries no encodings or XML name.
                        yield return OpcDataTypeInfo.CreateAlias(typeNode.SuperTypeId, this, typeId, name, encodings: null, xmlName: null);
                    }
                }
            }
        }

        #endregion
    }
}
