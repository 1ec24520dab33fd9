/*
 * Builds browsed data-type info that also carries a wrapped definition, taken from the first entry
 * of definitions that is a v104 DataTypeDefinition or a UADataTypeDefinition.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix.Client
{
    internal class OpcBrowsedDataTypeDefinitionInfo
        : OpcBrowsedDataTypeInfo
    {
        /// <summary>
        /// Holds an OpcDataTypeDefinitionInfo or an OpcUaDataTypeDefinitionInfo, and stays null
        /// when no entry matches.
        /// </summary>
        private readonly OpcDataTypeInfo dataTypeDefinition;

        public OpcBrowsedDataTypeDefinitionInfo(TypeDescription content, OpcBrowsedDataTypeDictionary typeDictionary, IEnumerable<OpcNodeId> typeIds, OpcName name, IEnumerable<OpcEncoding> encodings, IEnumerable<Object> definitions)
            : base(content, typeDictionary, typeIds, name, encodings)
        {
            foreach (Object definition in definitions)
            {
                if (definition is Opc.Ua.v104.DataTypeDefinition dataTypeDefinition)
                    this.dataTypeDefinition = new OpcDataTypeDefinitionInfo(dataTypeDefinition, (OpcDataTypeDictionary)typeDictionary, this.TypeId, name, encodings);
                else if (definition is UADataTypeDefinition uaDataTypeDefinition)
                    this.dataTypeDefinition = new OpcUaDataTypeDefinitionInfo(uaDataTypeDefinition, (OpcDataTypeDictionary)typeDictionary, this.TypeId, name, encodings);

                // Stops at the first match, so later definitions are ignored; entries of other
                // types are skipped.
                if (this.dataTypeDefinition != null)
                    break;
            }
        }
    }
}
