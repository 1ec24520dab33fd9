/*
 * Loads OPC binary type dictionaries from resources embedded in this assembly. LoadDictionary
 * appends a fixed suffix to the dictionary name, OpenResourceStream finds the matching resource,
 * and its content is deserialized into a dictionary bound to this type system under a null node
 * id. When no resource matches or deserialization yields null, an empty named dictionary is
 * returned.
 */
using System;
using System.IO;
using System.Reflection;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    // Loads the OPC Binary Schema.
    internal sealed partial class BinaryDataTypeSystem : OpcDataTypeSystem
    {
        #region Static Methods

        /// <summary>
        /// Matches by suffix, ignoring case, so a prefix on the manifest name does not matter; the
        /// first match wins, and null means none matched.
        /// </summary>
        private static Stream OpenResourceStream(string name)
        {
            var assembly = typeof(BinaryDataTypeSystem).Assembly;

            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.EndsWith(name, StringComparison.OrdinalIgnoreCase))
                {
                    return assembly.GetManifestResourceStream(resourceName);
                }
            }

            return null;
        }

        #endregion

        public BinaryDataTypeSystem()
            : base(OpcNodeId.Null, ResourceStringCache.Lookup(414907374), OpcEncodingType.Binary)
        {
        }

        #region Methods

        private OpcDataTypeDictionary LoadDictionary(string name)
        {
            var nodeId = OpcNodeId.Null;
            var dictionaryName = new OpcName(name);
            var stream = BinaryDataTypeSystem.OpenResourceStream(name + ResourceStringCache.Lookup(414907289));

            // A missing resource is not an error; the caller still gets a dictionary with the
            // requested name.
            if (stream == null)
            {
                return OpcDataTypeDictionary.CreateNamed(this, nodeId, dictionaryName);
            }

            var typeDictionary = OpcUaDataTypeDictionary.Deserialize(stream);

            if (typeDictionary == null)
            {
                return OpcDataTypeDictionary.CreateNamed(this, nodeId, dictionaryName);
            }

            return new OpcUaDataTypeDictionary(typeDictionary, this, nodeId, dictionaryName);
        }

        #endregion
    }
}
