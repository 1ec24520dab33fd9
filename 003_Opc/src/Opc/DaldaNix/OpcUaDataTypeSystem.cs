/*
 * Builds the OPC UA binary data type system from embedded ".bsd" dictionary resources and the
 * SDK's predefined node set. RetrieveDictionariesCore is a lazy iterator. It yields the base
 * dictionaries first, then a dictionary loaded from a resource, a static dictionary placing
 * Structure and Number under BaseDataType, the dictionary of predefined data type nodes, and a
 * second resource dictionary. The predefined dictionary is built on first use and cached in a
 * field, so GetPredefinedType and retrieval share one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a data type system based on an OPC UA binary dictionary.
    /// </summary>
    internal class OpcUaDataTypeSystem
        : OpcDataTypeSystem
    {
        #region Data Members
        /// <summary>
        /// Cache filled by GetPredefinedDictionary; it stays null until the first call that needs
        /// it.
        /// </summary>
        private volatile OpcDataTypeDictionary predefinedDictionary;
        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUaDataTypeSystem"/> class.
        /// </summary>
        public OpcUaDataTypeSystem()
            : base(OpcNodeId.Null, (OpcName)"[Opc.Ua]", OpcEncodingType.Binary)
        {
        }

        #endregion

        #region Methods

        #region Static

        /// <summary>
        /// Returns the first manifest resource whose full name ends with the given name, compared
        /// case-insensitively, so a namespace-prefixed resource name still matches. Returns null
        /// when none matches. Because only the suffix is compared, any longer name ending in the
        /// same text would also match.
        /// </summary>
        private static Stream GetResourceStream(string resourceName)
        {
            var assembly = typeof(OpcUaDataTypeSystem).Assembly;

            foreach (string resource in assembly.GetManifestResourceNames())
            {
                if (resource.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                    return assembly.GetManifestResourceStream(resource);
            }

            return null;
        }

        #endregion

        #region Instance

        /// <summary>
        /// Resolves a type id against the predefined node dictionary, building that dictionary
        /// first if needed.
        /// </summary>
        internal OpcDataTypeInfo GetPredefinedType(OpcNodeId typeId)
        {
            var dictionary = GetPredefinedDictionary();
            return dictionary.GetType(typeId);
        }

        #endregion

        #region Protected

        protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
        {
            // Nothing here runs until the caller enumerates; the base dictionaries come out first,
            // then the four below in this fixed order.
            foreach (var knownDictionary in base.RetrieveDictionariesCore(knownDictionaries))
                yield return knownDictionary;

            yield return LoadDictionary("Opc.Ua.Types");
            yield return OpcDataTypeDictionary.CreateStatic(this, (OpcDataTypeInfo.BaseDataType, OpcDataTypeInfo.Structure, "Structure"),
                                                                  (OpcDataTypeInfo.BaseDataType, OpcDataTypeInfo.Number, "Number"));
            yield return GetPredefinedDictionary();
            yield return LoadDictionary("StandardTypes");
        }
        #endregion

        #region Private

        private OpcDataTypeDictionary GetPredefinedDictionary()
        {
            if (predefinedDictionary == null)
            {
                // Keeps only data type nodes in namespace 0 that have a supertype, so a root type
                // without a supertype is left out.
                var nodes = OpcUaPredefinedNodes.Nodes.OfType<BaseTypeState>()
                                                      .Where((node) => node.NodeClass == NodeClass.DataType && node.NodeId.NamespaceIndex == 0 && !NodeId.IsNull(node.SuperTypeId))
                                                      .ToArray();

                predefinedDictionary = OpcDataTypeDictionary.CreateNodes(this, nodes);
            }
            return predefinedDictionary;
        }

        private OpcDataTypeDictionary LoadDictionary(string resourceName)
        {
            var resourceId = OpcNodeId.Null;
            var resourceName2 = new OpcName(resourceName);
            var resourceStream = GetResourceStream(resourceName + ".bsd");

            // A missing resource and a deserializer result of null both yield an empty dictionary
            // with the same null id and name, so each name still produces one dictionary.
            if (resourceStream == null)
                return OpcDataTypeDictionary.CreateEmpty(this, resourceId, resourceName2);

            var typeDictionary = OpcUaDataTypeDictionary.Deserialize(resourceStream);

            if (typeDictionary == null)
                return OpcDataTypeDictionary.CreateEmpty(this, resourceId, resourceName2);

            return new OpcUaDataTypeDictionary(typeDictionary: typeDictionary,
                                               typeSystem: this,
                                               id: resourceId,
                                               name: resourceName2);
        }


        #endregion

        #endregion
    }
}
