using System;
using System.Collections.Generic;
using Opc.Ua.Schema.Binary;
using Opc.Ua.v104;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Contains information about the browsed definition of an OPC data type.
    /// </summary>
    internal class OpcBrowsedDataTypeDefinitionInfo : OpcBrowsedDataTypeInfo
    {
        /// <summary>
        ///     Stores the definition of the data type.
        /// </summary>
        private readonly OpcDataTypeInfo dataTypeDefinition;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcBrowsedDataTypeDefinitionInfo"/> class.
        /// </summary>
        /// <param name="content">
        ///     The <see cref="TypeDescription"/> that contains the type description for the data type.
        /// </param>
        /// <param name="typeDictionary">
        ///     The <see cref="OpcBrowsedDataTypeDictionary"/> that contains the type dictionary that owns the
        ///     descrribed data type.
        /// </param>
        /// <param name="typeIds">
        ///     An <see cref="IEnumerable{T}"/> that contains the node ids of the data type.
        /// </param>
        /// <param name="name">
        ///     The <see cref="OpcName"/> that contains the name of the data type.
        /// </param>
        /// <param name="encodings">
        ///     An <see cref="IEnumerable{T}"/> of <see cref="OpcEncoding"/> that describes the encodings supported by
        ///     the data type.
        /// </param>
        /// <param name="definitions">
        ///     An <see cref="IEnumerable{T}"/> that contains additional type definitions.
        /// </param>
        public OpcBrowsedDataTypeDefinitionInfo(
            TypeDescription content,
            OpcBrowsedDataTypeDictionary typeDictionary,
            IEnumerable<OpcNodeId> typeIds,
            OpcName name,
            IEnumerable<OpcEncoding> encodings,
            IEnumerable<Object> definitions)
        :
            base(content, typeDictionary, typeIds, name, encodings)
        {
            // The first definition of either supported kind wins, and other objects are ignored.
            // An empty sequence, or one with no match, leaves the definition null.
            foreach (var definition in definitions)
            {
                if (definition is DataTypeDefinition opcDefinition)
                {
                    // The cast throws InvalidCastException unless the given dictionary is an
                    // OpcDataTypeDictionary.
                    var opcTypeDictionary = (OpcDataTypeDictionary)typeDictionary;
                    // TypeId is already set here because the base constructor runs before this
                    // body.
                    dataTypeDefinition = new OpcDataTypeDefinitionInfo(opcDefinition, opcTypeDictionary, this.TypeId, name, encodings);
                }
                else if (definition is Opc.Ua.UADataTypeDefinition uaDefinition)
                {
                    var uaTypeDictionary = (OpcDataTypeDictionary)typeDictionary;
                    dataTypeDefinition = new OpcUaDataTypeDefinitionInfo(uaDefinition, uaTypeDictionary, this.TypeId, name, encodings);
                }

                // Stops after the first match, so later definitions are never examined.
                if (dataTypeDefinition != null)
                    break;
            }
        }
    }
}
