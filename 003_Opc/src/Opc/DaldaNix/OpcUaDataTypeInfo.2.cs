/*
 * Adapts any OpcDataTypeInfo into an OpcUaDataTypeInfo by building an OPC UA binary-schema
 * TypeDescription from it. CreateContent chooses one builder by the source's kind. Opaque types,
 * enums among them, go through CreateOpaque and CreateEnum, structs go through CreateStruct and
 * CreateStructFields, and anything else becomes a bare TypeDescription. The shared name, XML name,
 * documentation and byte order are then copied on top. The finished description goes to the base
 * constructor, so the wrapper answers type queries from the built schema while keeping the
 * original in Source.
 */
namespace Opc.DaldaNix
{
  using Opc.Ua.Schema.Binary;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Provides an OPC UA type description.
  /// </summary>
  /// <preliminary/>
  internal partial class OpcUaDataTypeInfo
  {
    /// <summary>
    /// Only created by Wrap, for a type that is not already an OpcUaDataTypeInfo.
    /// </summary>
    private class WrappedTypeInfo : OpcUaDataTypeInfo
    {
      /// <summary>
      /// CreateContent is a static call inside the base initializer, so the description is complete
      /// before the base constructor reads its QName to set XmlName.
      /// </summary>
      public WrappedTypeInfo(OpcUaDataTypeDictionary typeDictionary, OpcDataTypeInfo source)
          : base(CreateContent(source), typeDictionary, source.TypeId, source.Name)
      {
        this.Source = source;
      }

      public OpcDataTypeInfo Source { get; }

      private static TypeDescription CreateContent(OpcDataTypeInfo source)
      {
        TypeDescription content = null;
        // IsOpaque is tested before IsStruct, so a source reporting both is described as opaque.
        if (source.IsOpaque)
        {
          content = CreateOpaque(source);
        }
        else if (source.IsStruct)
        {
          content = CreateStruct(source);
        }
        else
        {
          content = CreateGeneric(source);
        }

        content.Name = source.Name.Value;
        content.QName = source.XmlName;
        content.Documentation = (Documentation)source.Documentation;
        // When the source has no byte order, DefaultByteOrderSpecified is left untouched, and the
        // ByteOrder property then falls back to the base implementation.
        if (source.ByteOrder.HasValue)
        {
          content.DefaultByteOrder = (ByteOrder)source.ByteOrder.Value;
          content.DefaultByteOrderSpecified = true;
        }

        return content;
      }

      private static EnumeratedType CreateEnum(OpcDataTypeInfo source)
      {
        var fields = CreateEnumFields(source.GetFields());
        var content = new EnumeratedType
        {
          EnumeratedValue = fields,
        };
        return content;
      }

      private static EnumeratedValue[] CreateEnumFields(OpcDataFieldInfo[] fields)
      {
        // The first field's underlying type decides for every field; an empty array yields null
        // here, so no values are written.
        var fieldEnumType = fields.FirstOrDefault()?.FieldType?.UnderlyingType;
        // Values are only emitted for Int32 or Int32-backed enums; for an enum backed by Byte,
        // hasValue is false and each entry gets Value 0 with ValueSpecified false.
        var hasValue = fieldEnumType == typeof(Int32);
        if (!hasValue && fieldEnumType != null && fieldEnumType.IsEnum)
        {
          hasValue = Enum.GetUnderlyingType(fieldEnumType) == typeof(Int32);
        }

        // GetValue(null) reads the field with no instance, as for a static enum member.
        var result = fields
            .Select(field =>
            {
              var fieldValue = (int?)null;
              if (hasValue)

                fieldValue = Convert.ToInt32(field.GetValue(null));

              return (field, value: fieldValue);
            })
            .Select(source => new EnumeratedValue
            {
              Name = source.field.Name,
              Documentation = (Documentation)source.field.Documentation,
              Value = source.value.GetValueOrDefault(),
              ValueSpecified = source.value.HasValue,
            })
            .ToArray();

        return result;
      }

      private static TypeDescription CreateGeneric(OpcDataTypeInfo source)
      {
        return new TypeDescription();
      }

      private static OpaqueType CreateOpaque(OpcDataTypeInfo source)
      {
        OpaqueType content = null;
        // The enum check sits inside the opaque branch, because an EnumeratedType is assigned here
        // as an OpaqueType.
        if (source.IsEnum)
        {
          content = CreateEnum(source);
        }
        else
        {
          content = new OpaqueType();
        }

        // The bit size is cast to int, and LengthInBitsSpecified is only set when the source knows
        // its size.
        if (source.SizeInBits.HasValue)
        {
          content.LengthInBits = (int)source.SizeInBits.Value;
          content.LengthInBitsSpecified = true;
        }

        content.ByteOrderSignificant = false;
        return content;
      }

      private static StructuredType CreateStruct(OpcDataTypeInfo source)
      {
        var fields = CreateStructFields(source.GetFields());
        var attributes = source.CustomAttributes;
        var content = new StructuredType
        {
          BaseType = source.BaseType?.XmlName,
          Field = fields,
        };
        return content;
      }

      private static FieldType[] CreateStructFields(OpcDataFieldInfo[] fields)
      {
        // Each field is carried through a tuple chain. SourceType is only set when the declaring
        // type differs from the reflected type, i.e. for inherited fields. A length of 4 gives
        // Length 4 with LengthSpecified true, while no length gives 0 and false. Without a switch,
        // the conditions default to Bit, so operator and value stay unspecified.
        var result = fields
          .Select(field => (field, attributes: field.CustomAttributes))
          .Select(source => (source.field, declaringType: source.field.DeclaringType == source.field.ReflectedType ? null : source.field.DeclaringType))
          .Select(source => (source.field, source.declaringType, length: source.field.Length))
          .Select(source => (source.field, source.declaringType, source.length, memberSwitch: source.field.Switch))
          .Select(source => (source.field, source.declaringType, source.length, source.memberSwitch, conditions: source.memberSwitch?.Conditions ?? Opc.DaldaNix.OpcMemberSwitchConditions.Bit))
          .Select(source => (source.field, source.declaringType, source.length, source.memberSwitch, source.conditions, hasOperator: source.conditions.HasFlag(OpcMemberSwitchConditions.Operator)))
          .Select(source => (source.field, source.declaringType, source.length, source.memberSwitch, source.hasOperator, hasValue: source.conditions.HasFlag(OpcMemberSwitchConditions.Value)))
          .Select(source => new FieldType
          {
            Name = source.field.Name,
            Documentation = (Documentation)source.field.Documentation,
            TypeName = source.field.FieldType.XmlName,
            SourceType = source.declaringType?.XmlName,
            LengthField = source.field.LengthField?.Name,
            Length = (uint)(source.length?.Value ?? 0),
            LengthSpecified = (source.length?.Value ?? -1) != -1,
            IsLengthInBytes = false,
            SwitchField = source.field.SwitchField?.Name,
            SwitchOperand = (SwitchOperand)(source.memberSwitch?.Operator ?? OpcMemberSwitchOperator.Equals),
            SwitchOperandSpecified = source.hasOperator,
            SwitchValue = (uint)(source.memberSwitch?.Value ?? 0),
            SwitchValueSpecified = source.hasValue,
            Terminator = null,
          })
          .ToArray();

        return result;
      }
    }
  }
}
