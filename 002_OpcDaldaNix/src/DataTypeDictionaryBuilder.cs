/*
 * Builds the list of data types for this dictionary. Built-in types come first, followed by enums
 * and types with an encoding that matches this dictionary's encoding type and namespace. The
 * dataTypes map, keyed by qualified name, decides which of these are new.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Opc.DaldaNix;

internal partial class DataTypeDictionaryBuilder : OpcDataTypeDictionary
{
    protected override IEnumerable<OpcDataTypeInfo> GetDataTypes(IDictionary<XmlQualifiedName, OpcDataTypeInfo> dataTypes)
    {
        // The built-in types get the map too, and are yielded before any discovered type.
        foreach (var dataType in this.DataTypesBuiltIn(dataTypes))
        {
            yield return dataType;
        }

        var encodingType = this.EncodingType;
        var encodingTypeNamespace = this.Namespace;

        // The filter runs lazily inside the iterator, so types are only tested as the caller pulls
        // results.
        var types = this.GetTypes()
            .Where(t =>
            {
                // Enums are accepted whatever encodings they declare.
                if (t.IsEnum)
                {
                    return true;
                }

                var encodings = OpcTypeCache.Encodings(t);
                for (int i = 0; i < encodings.Length; i++)
                {
                    var encoding = encodings[i];
                    // A type qualifies only if both encoding type and namespace match; a match on
                    // the type alone is rejected.
                    if (encoding.Type == encodingType && encoding.Namespace == encodingTypeNamespace)
                    {
                        return true;
                    }
                }

                return false;
            });

        foreach (var type in types)
        {
            var name = OpcTypeDataType.QualifiedName(type, this);
            // Names already in the map are skipped, so a type that is known there is not yielded a
            // second time.
            if (dataTypes.ContainsKey(name))
            {
                continue;
            }

            var node = OpcType.OpcNodeDef(type);
            yield return new OpcTypeDataType(node, this);
        }
    }
}
