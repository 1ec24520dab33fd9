/*
 * Builds a type dictionary whose types come from the browsed type system instead of a schema
 * document. RetrieveTypesCore first yields whatever the base class produces. It then yields one
 * type info per defined type, chosen by the kind of definition object, and finally an alias for
 * each undefined type. Each defined type gets encodings built from its encoding ids, using this
 * dictionary's namespace and encoding type.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.Ua.v104;

namespace Opc.DaldaNix.Client
{
    internal class OpcBrowsedDataTypeDefinitions : OpcDataTypeDictionary
    {
        #region Constructors

        /// <summary>
        /// Private, so instances come only through Create; passes OpcNodeId.Null and OpcName.Null
        /// as the dictionary's id and name.
        /// </summary>
        private OpcBrowsedDataTypeDefinitions(OpcBrowsedDataTypeSystem typeSystem)
            : base(typeSystem, OpcNodeId.Null, OpcName.Null)
        {
        }

        #endregion Constructors

        #region Methods

        public static OpcDataTypeDictionary Create(OpcBrowsedDataTypeSystem typeSystem)
        {
            return new OpcBrowsedDataTypeDefinitions(typeSystem);
        }

        /// <summary>
        /// Chooses the info class by the runtime type of definition: a v104 DataTypeDefinition or
        /// an Opc.Ua.UADataTypeDefinition. Anything else, including null (which matches no type
        /// pattern), throws ArgumentException.
        /// </summary>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcNodeId typeId, OpcName name, object definition, IEnumerable<OpcEncoding> encodings)
        {
            switch (definition)
            {
                case DataTypeDefinition content:
                    {
                        return new OpcDataTypeDefinitionInfo(content, this, typeId, name, encodings);
                    }

                case Opc.Ua.UADataTypeDefinition content:
                    {
                        return new OpcUaDataTypeDefinitionInfo(content, this, typeId, name, encodings);
                    }

                default:
                    throw new System.ArgumentException($"Unknown data type definition supplied.");
            }
        }

        /// <summary>
        /// Iterator: nothing runs, and the type system is not queried, until the result is
        /// enumerated.
        /// </summary>
        protected internal override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<System.Xml.XmlQualifiedName, OpcDataTypeInfo> knownTypes)
        {
            foreach (var item in base.RetrieveTypesCore(knownTypes))
            {
                yield return item;
            }

            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;
            var definedTypes = typeSystem.GetDefinedTypeData();

            foreach (var item in definedTypes)
            {
                // Item4 carries the encoding ids; Item1, Item2 and Item3 are handed on as type id,
                // name and definition.
                var encodings = GetEncodings(item.Item4);
                yield return GetTypeCore(item.Item1, item.Item2, item.Item3, encodings);
            }

            var undefinedTypes = typeSystem.GetUndefinedTypeData();

            foreach (var item in undefinedTypes)
            {
                // The alias's XML qualified name is built from the value and namespace value of
                // the type's name.
                yield return OpcDataTypeInfo.CreateAlias(item.Item3, this, item.Item1, item.Item2, null, new System.Xml.XmlQualifiedName(item.Item2.Value, item.Item2.Namespace.Value));
            }
        }

        private IEnumerable<OpcEncoding> GetEncodings(IEnumerable<OpcNodeId> encodingIds)
        {
            var encodingNamespace = this.Namespace;
            var encodingType = this.EncodingType;

            // Select is lazy, so new OpcEncoding objects are created each time the result is
            // enumerated.
            return encodingIds.Select(encodingId =>
            {
                return new OpcEncoding(encodingId, encodingNamespace, encodingType);
            });
        }

        #endregion Methods
    }
}
