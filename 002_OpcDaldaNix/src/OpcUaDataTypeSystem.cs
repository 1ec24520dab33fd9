/*
 * Supplies the built-in OPC UA data type system, which uses binary encoding, together with the
 * dictionaries it contributes. RetrieveDictionariesCore streams four sources in order: the base
 * class's dictionaries, one loaded from an embedded XML resource, a small static dictionary for
 * Structure and Number, and a dictionary built from the predefined information model nodes. That
 * last dictionary is built on first use and kept in predefinedDictionary. GetPredefinedType reads
 * the same cached dictionary.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    internal class OpcUaDataTypeSystem : OpcDataTypeSystem
    {
        /// <summary>
        /// Cache filled by GetPredefinedDictionary; volatile so that a dictionary stored by one
        /// thread is seen by the others.
        /// </summary>
        private volatile OpcDataTypeDictionary predefinedDictionary;

        public OpcUaDataTypeSystem()
            : base(OpcNodeId.Null, "Opc.Ua", OpcEncodingType.Binary)
        {
        }

        /// <summary>
        /// Returns the first manifest resource whose name ends with resourceName, ignoring case, so
        /// any namespace prefix on the embedded name is accepted. For example,
        /// "Opc.Ua.Types.bsd.xml" matches a resource named with any prefix before that suffix.
        /// Returns null when no name matches.
        /// </summary>
        private static Stream GetResourceStream(string resourceName)
        {
            var assembly = typeof(OpcUaDataTypeSystem).Assembly;

            foreach (var name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                    return assembly.GetManifestResourceStream(name);
            }

            return default;
        }

        internal OpcDataTypeInfo GetPredefinedType(OpcNodeId typeId)
            => this.GetPredefinedDictionary().GetType(typeId);

        /// <summary>
        /// Being an iterator, nothing here runs until the sequence is enumerated. Each enumeration
        /// calls LoadDictionary and CreateStatic again, while the predefined dictionary comes from
        /// the cache after the first time.
        /// </summary>
        protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
        {
            // Iterate through all known dictionaries.
            foreach (var dictionary in base.RetrieveDictionariesCore(knownDictionaries))
                yield return dictionary;

            // Open or create dictionary for built-in data types.
            yield return this.LoadDictionary("Opc.Ua.Types.bsd");

            // Open or create dictionary for built-in data types supported by C# SDK.
            yield return OpcDataTypeDictionary.CreateStatic(this,
                (Opc.Ua.DataTypeIds.BaseDataType, Opc.Ua.DataTypeIds.Structure, "Structure"),
                (Opc.Ua.DataTypeIds.BaseDataType, Opc.Ua.DataTypeIds.Number, "Number"));

            // Open or create dictionary for predefined data types from OPC UA Information Model.
            yield return this.GetPredefinedDictionary();
        }

        /// <summary>
        /// Keeps only DataType nodes in namespace 0 that have a supertype, so any type with a null
        /// SuperTypeId is left out of the dictionary.
        /// </summary>
        private OpcDataTypeDictionary GetPredefinedDictionary()
        {
            if (this.predefinedDictionary == null)
            {
                var types = OpcUaPredefinedNodes.Nodes
                    .OfType<BaseTypeState>()
                    .Where(node => node.NodeClass == NodeClass.DataType && node.NodeId.NamespaceIndex == 0 && !Opc.Ua.NodeId.IsNull(node.SuperTypeId))
                    .ToArray();

                this.predefinedDictionary = OpcDataTypeDictionary.CreateNodes(this, types);
            }

            return this.predefinedDictionary;
        }

        private OpcDataTypeDictionary LoadDictionary(string resourceName)
        {
            // Dictionaries loaded from resources carry no node id; only the resource name
            // identifies them.
            var dictionaryId = OpcNodeId.Null;
            var dictionaryName = new OpcName(resourceName);

            var resourceStream = GetResourceStream(resourceName + ".xml");

            // A missing resource and a null deserialization result both fall back to a plain named
            // dictionary with the same null id and name.
            if (resourceStream == null)
                return OpcDataTypeDictionary.CreateNamed(this, dictionaryId, dictionaryName);

            var typeDictionary = OpcUaDataTypeDictionary.Deserialize(resourceStream);

            if (typeDictionary == null)
                return OpcDataTypeDictionary.CreateNamed(this, dictionaryId, dictionaryName);

            return new OpcUaDataTypeDictionary(typeDictionary, this, dictionaryId, dictionaryName);
        }
    }
}
