/*
 * Builds a nameless type dictionary, with a null node id and name, whose types come from the
 * browsed type system rather than from a dictionary document. RetrieveTypesCore first passes
 * through the base results. It then turns each defined type's definition object into a type info
 * through GetTypeCore, with encodings built from its encoding ids. Last, it emits each undefined
 * type as an alias of its supertype. Because that method is an iterator, the type system is
 * queried only when the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a collection of data type definitions browsed from a remote OPC UA namespace.
    /// </summary>
    internal class OpcBrowsedDataTypeDefinitions : OpcDataTypeDictionary
    {

        // CONSTRUCTORS

        private OpcBrowsedDataTypeDefinitions(OpcBrowsedDataTypeSystem typeSystem)
            : base(typeSystem, OpcNodeId.Null, OpcName.Null)
        {
        }


        // METHODS

        public static OpcDataTypeDictionary Create(OpcBrowsedDataTypeSystem typeSystem)
        {
            return new OpcBrowsedDataTypeDefinitions(typeSystem);
        }

        protected virtual OpcDataTypeInfo GetTypeCore(OpcNodeId typeId, OpcName name, object definition, IEnumerable<OpcEncoding> encodings)
        {
            // Two definition shapes are accepted, each mapped to its own info class.
            if (definition is Opc.Ua.v104.DataTypeDefinition description)
            {
                return new OpcDataTypeDefinitionInfo(description, this, typeId, name, encodings);
            }

            if (definition is UADataTypeDefinition structure)
            {
                return new OpcUaDataTypeDefinitionInfo(structure, this, typeId, name, encodings);
            }

            // Any other object, including null, ends the enumeration in RetrieveTypesCore with
            // this exception, since that method calls here for every defined type.
            throw new ArgumentException($"Unsupported type definition '{definition}'.");
        }

        protected internal override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes)
        {
            foreach (var typeInfo in base.RetrieveTypesCore(knownTypes))
            {
                yield return typeInfo;
            }

            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;

            var definedTypes = typeSystem.GetDefinedTypeData();
            foreach (var typeData in definedTypes)
            {
                var encodings = this.GetEncodings(typeData.EncodingIds);
                yield return this.GetTypeCore(typeData.Id, typeData.Name, typeData.Definition, encodings);
            }

            var undefinedTypes = typeSystem.GetUndefinedTypeData();
            foreach (var typeData in undefinedTypes)
            {
                // Types without a definition become aliases of their supertype with no encodings,
                // and the XML qualified name is made from the type's name and its namespace value.
                yield return OpcDataTypeInfo.CreateAlias(typeData.SupertypeId, this, typeData.Id, typeData.Name, encodings: null, new XmlQualifiedName(typeData.Name.Value, typeData.Name.Namespace.Value));
            }
        }


        // HELPERS

        private IEnumerable<OpcEncoding> GetEncodings(IEnumerable<OpcNodeId> encodingIds)
        {
            var encodingNamespace = this.Namespace;
            var encodingType = this.EncodingType;
            // Every encoding shares this dictionary's namespace and encoding type; only the node
            // id differs.
            return encodingIds.Select(encodingId => new OpcEncoding(encodingId, encodingNamespace, encodingType));
        }
    }
}
