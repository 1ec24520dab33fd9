/*
 * Lists the data types known to a dictionary. Its own definitions come first, then reflected types
 * that are enums or carry an encoding matching this dictionary, unless their qualified name is
 * already known.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using Opc.DaldaNix;

internal partial class OpcDataTypeInfoDictionary : OpcDataTypeDictionary
{
    private IEnumerable<OpcDataTypeInfo> EnumerateDataTypes(
        IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes)
    {
        foreach (OpcDataTypeInfo info in this.EnumerateDefinitions(knownTypes))
            yield return info;
        // Encoding type and namespace are read once, so the filter compares each encoding against
        // the same pair, and a type qualifies only when both match.
        var encodingType = this.EncodingType;
        var encodingNamespace = this.Namespace;
        foreach (Type type in this.GetDataTypes())
        {
            if (type.IsEnum || OpcTypeInfoStaticExtensions.GetEncodings(type).Any(e =>
                e.Type == encodingType && e.Namespace == encodingNamespace))
            {
                XmlQualifiedName qualifiedName = OpcDataTypeInfoTypeAware.GetQualifiedName(type, this);
                // A reflected type whose qualified name is already in knownTypes is skipped, so
                // that name is not yielded twice.
                if (!knownTypes.ContainsKey(qualifiedName))
                {
                    ReflectionDataTypeInfo typeInfo = ReflectionDataTypeInfo.Create(type);
                    yield return new OpcDataTypeInfoTypeAware(
                        typeInfo, this);
                }
            }
        }
    }
}
