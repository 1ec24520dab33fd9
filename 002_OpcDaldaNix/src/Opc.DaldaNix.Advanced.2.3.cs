/*
 * Produces field descriptions and type dictionaries for the data type system from three sources: a
 * binary-schema structured or enumerated type, the public fields and properties of a CLR type
 * found by reflection, and a base dictionary list extended with two more dictionaries. Each method
 * is a lazy iterator, so its work runs only as the caller enumerates it.
 */
using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;
using System;
using System.Collections.Generic;
using System.Reflection;

internal partial class StructuredDataTypeInfo : OpcDataTypeInfo, IOpcContainer<TypeDescription>, IOpcContainer
{
    #region メソッド

    /// <summary>
    /// Default fields always come first. After them come the fields of a StructuredType or the
    /// values of an EnumeratedType. Null entries are skipped. Any other kind of source yields only
    /// the defaults.
    /// </summary>
    public IEnumerable<OpcDataFieldInfo> EnumerateFieldInfos()
    {
        foreach (var defaultFieldInfo in this.GetDefaultFieldInfos())
            yield return defaultFieldInfo;

        if (this.Source is StructuredType structuredType)
        {
            if (structuredType.Field != null)
            {
                foreach (var field in structuredType.Field)
                {
                    if (field == null)
                    {
                        continue;
                    }
                    yield return this.CreateInfo(field);

                }
            }
        }
        else if (this.Source is EnumeratedType enumeratedType &&
                 enumeratedType.EnumeratedValue != null)
        {
            foreach (var value in enumeratedType.EnumeratedValue)
            {
                if (value == null)
                {
                    continue;
                }
                yield return this.CreateInfo(value);

            }
        }
    }

    #endregion
}

/// <summary>
///   フィールド情報を定義します。
/// </summary>
internal partial class MemberDataTypeInfo : IOpcDataTypeInfo
{
    #region メソッド

    private static IEnumerable<DataFieldInfoBuilder.MemberInfoWrapper> GetFields(Type dataType)
    {
        var members = dataType.GetMembers(
                BindingFlags.Instance
                | BindingFlags.Public
                | BindingFlags.GetField
                | BindingFlags.SetField
                | BindingFlags.GetProperty
                | BindingFlags.SetProperty);
        // Running bit position. Each member is wrapped with the current value. A switch at or
        // above it moves it past that bit. For example, with bit 0 and a switch on bit 3, that
        // member gets 0 and the next member gets 4.
        var bit = 0;

        foreach (var member in members)
        {
            // GetMembers also returns methods, events and nested types, so only fields and
            // properties are kept.
            if (!(member is FieldInfo || member is PropertyInfo))
                continue;

            var field = new DataFieldInfoBuilder.MemberInfoWrapper(member, bit);
            var switchData = field.GetSwitch();

            if (switchData != null && bit <= switchData.Bit)
                bit = switchData.Bit + 1;

            yield return field;
        }
    }

    #endregion
}

internal sealed partial class DataTypeDictionarySystem : OpcDataTypeSystem
{
    #region メソッド

    /// <summary>
    /// The base dictionaries are yielded first, and the two extra dictionaries always follow them
    /// in this order.
    /// </summary>
    private IEnumerable<OpcDataTypeDictionary> GetDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries)
    {
        foreach (var typeDictionary in this.GetBaseDictionaries(dictionaries))
            yield return typeDictionary;

        yield return this.CreateDictionary(StringResolver.GetString(1130571176));
        yield return this.CreateDictionary(StringResolver.GetString(1130571076));
    }

    #endregion
}
