using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public abstract partial class OpcData
	{
		/// <summary>
		/// Provides information about OPC data fields.
		/// </summary>
		internal sealed class StructureField
		{
			private readonly IOpcDataFieldInfo _info;
			private readonly int _ordinal;
			private long? _length;
			private object _value;
			private bool _requiresDynamicType;
			private bool _isActive;
			private readonly bool _encodesMask;
			private readonly bool _isMaskSwitch;
			private readonly int _offset;
			private readonly System.Type _wireType;
			private System.Type _clrType;

			/// <summary>
			/// Initializes a new instance of the <see cref="StructureField"/> class.
			/// </summary>
			/// <param name="info">The information of the data field.</param>
			/// <param name="ordinal">The ordinal position inside the data type.</param>
			public StructureField(IOpcDataFieldInfo info, int ordinal)
			{
				_info = info;
				_ordinal = ordinal;
				this.SetActive(true);
				#region Resolve types
				//  1. Get the field adapter
				DataFieldInfoAdapter field = _info as DataFieldInfoAdapter;
				if (field == null) {
					if (_info is ResolvedFieldInfo resolvedInfo) {
						field = resolvedInfo.GetField();
					}
				}
				var infoFieldType = _info.FieldType;
				System.Type serializedType = null;
				System.Type actualType = null;
				if (field == null) {
					serializedType = infoFieldType.UnderlyingType;
					actualType = serializedType;
					// Optional value fields serialize as Nullable: int becomes int?, int[] becomes
					// int?[], and int[,] becomes int?[,].
					if (_info.IsOptional && (infoFieldType.IsArray ? infoFieldType.GetElementType().UnderlyingType.IsValueType : serializedType.IsValueType)) {
						//  Fix array types
						if (infoFieldType.IsArray) {
							serializedType = infoFieldType.GetElementType().UnderlyingType;
						}
						//  Fix optional types
						serializedType = typeof(Nullable<>).MakeGenericType(serializedType);
						//  Fix array types
						if (infoFieldType.IsArray) {
							var arrayRank = infoFieldType.GetArrayRank();
							if (arrayRank == 1) {
								serializedType = serializedType.MakeArrayType();
							}
							else {
								serializedType = serializedType.MakeArrayType(arrayRank);
							}
						}
					}

					_offset = -1;
				}
				else {
					serializedType = field.GetDataType();
					actualType = serializedType;
					// System types keep the CLR type from the field info; arrays of nullable
					// elements map to arrays of the non-nullable type.
					if (infoFieldType.IsSystemType) {
						actualType = infoFieldType.UnderlyingType;
					}
					else if (infoFieldType.IsArray) {
						var scalarType = infoFieldType.GetElementType().UnderlyingType;
						if (UaTypeConverter.IsNullableType(scalarType)) {
							scalarType = Nullable.GetUnderlyingType(scalarType);
							var arrayRank = infoFieldType.GetArrayRank();
							if (arrayRank == 1) {
								actualType = scalarType.MakeArrayType();
							}
							else {
								actualType = scalarType.MakeArrayType(arrayRank);
							}
						}
					}
					else if (UaTypeConverter.IsNullableType(serializedType)) {
						actualType = Nullable.GetUnderlyingType(serializedType);
					}

					//  Prepare fields
					_isMaskSwitch = field.IsSecondary();
					_encodesMask = field.IsFlagged();
					_offset = field.GetOffset();
				}
				_wireType = serializedType;
				this.SetClrType(actualType);
				#endregion

				#region Resolve OPC data types
				//  Use wrapper types for OPC data objects
				if (!infoFieldType.IsSystemType) {
					if (infoFieldType.IsArray) {
						var scalarType = serializedType.GetElementType();
						if (UaTypeConverter.IsComplexType(scalarType)) {
							// OpcDataObject fields get their concrete type later, from the factory
							// in ResolveDynamicType.
							_requiresDynamicType = (scalarType == typeof(OpcDataObject));
							scalarType = OpcData.ToWrapperType(scalarType);
							var arrayRank = infoFieldType.GetArrayRank();
							if (arrayRank == 1) {
								this.SetClrType(scalarType.MakeArrayType());
							}
							else {
								this.SetClrType(scalarType.MakeArrayType(arrayRank));
							}
						}
					}
					else if (UaTypeConverter.IsComplexType(actualType)) {
						_requiresDynamicType = (serializedType == typeof(OpcDataObject));
						this.SetClrType(OpcData.ToWrapperType(actualType));
					}
				}
				#endregion

				//  Create default values for mandatory fields
				if (!_info.IsOptional) {
					// Mandatory value fields start at their default value and fixed-length arrays
					// are preallocated; optional fields start as null.
					if (serializedType.IsValueType) {
						_value = Activator.CreateInstance(serializedType);
					}
					else {
						//  Create array instances for fixed length arrays
						//  -1 is scalar field
						long valueLength = GetLength();
						if (valueLength != -1 && infoFieldType.IsArray) {
							var valueType = serializedType.GetElementType();
							_value = Array.CreateInstance(valueType, new[] { valueLength });
						}
					}
				}
			}
			/// <summary>
			/// Gets a value indicating whether the field participates in encoding.
			/// </summary>
			public bool IsActive()
			{
				return _isActive;
			}

			private void SetActive(bool value)
			{
				_isActive = value;
			}
			/// <summary>
			/// Gets a value indicating whether the field has a value.
			/// </summary>
			public bool HasValue()
			{
				return this.GetFieldValue() != null;
			}
			/// <summary>
			/// Gets a value indicating whether the field is a single bit.
			/// </summary>
			public bool IsSingleBit()
			{
				var fieldValueLength = this._info.FieldType.SizeInBits;
				// This is true only when SizeInBits is exactly 1.
				return fieldValueLength.GetValueOrDefault() == 1L && fieldValueLength.HasValue;
			}
			/// <summary>
			/// Gets a value indicating whether the field is an array of bits.
			/// </summary>
			public bool IsBitArray()
			{
				var fieldType = this._info.FieldType;
				if (fieldType.IsArray) {
					var fieldValueLength = fieldType.GetElementType().SizeInBits;
					return fieldValueLength.GetValueOrDefault() == 1L && fieldValueLength.HasValue;
				}
				return false;
			}
			/// <summary>
			/// Gets a value indicating whether the field is part of the explicit encoding mask.
			/// </summary>
			public bool EncodesMask()
			{
				return _encodesMask;
			}
			/// <summary>
			/// Gets a value indicating whether the field is the encoding mask switch field.
			/// </summary>
			public bool IsMaskSwitch()
			{
				return _isMaskSwitch;
			}
			/// <summary>
			/// Gets a value indicating whether the field is optional.
			/// </summary>
			public bool IsOptional()
			{
				return this._info.IsOptional;
			}
			/// <summary>
			/// Gets the length of the field value in units if the field is an array, otherwise -1.
			/// </summary>
			public long GetLength()
			{
				// The computed length from ResolveFieldsFrom wins, then the declared length, then
				// the fixed Size of a byte[] field; -1 means scalar.
				long? size = _length;
				if (!size.HasValue) {
					var memberLength = _info.Length;
					if (memberLength == null) {
						//  1. Scalar or fixed size byte array
						if (this.GetWireType() == typeof(byte[])) {
							var arrayLength = _info.FieldType.Size;
							if (!arrayLength.HasValue) {
								return -1L;
							}
							else {
								return arrayLength.GetValueOrDefault();
							}
						}
						return -1L;
					}
					else {
						//  2. Array with attribute
						return memberLength.Value;
					}
				}
				else {
					//  2. Array with computed length
					return size.GetValueOrDefault();
				}
			}
			/// <summary>
			/// Gets the name of the length field.
			/// </summary>
			public string GetLengthFieldName()
			{
				return _info.Length?.Name;
			}
			/// <summary>
			/// Gets the name of the field.
			/// </summary>
			public string GetName()
			{
				return _info.Name;
			}
			/// <summary>
			/// Gets the offset of the field.
			/// </summary>
			public int GetMaskBitIndex()
			{
				return _offset;
			}
			/// <summary>
			/// Gets the bit number if this field decides whether it is valid.
			/// </summary>
			public int GetSwitchBit()
			{
				return _info.Switch?.Bit ?? -1;
			}
			/// <summary>
			/// Gets the name of the switch field determining whether this field should be encoded.
			/// </summary>
			public string GetSwitchName()
			{
				// A name is returned only when the switch is a field rather than a mask bit (Bit
				// == -1).
				if ((_info.Switch?.Bit ?? 0) == -1) {
					return _info.Switch.Name;
				}
				return null;
			}
			/// <summary>
			/// Creates a copy of this field holding the same value.
			/// </summary>
			public StructureField Copy()
			{
				return (StructureField)this.MemberwiseClone();
			}
			/// <summary>
			/// Gets the actual value of the field.
			/// </summary>
			public object GetFieldValue()
			{
				return _value;
			}
			/// <summary>
			/// Sets the actual value of the field.
			/// </summary>
			/// <param name="value">The value of the field.</param>
			public void SetFieldValue(object value)
			{
				var serializedType = this.GetWireType();
				var optional = false;
				var sourceValueType = ValueConversions.GetRuntimeType<object>(value);
				// A Nullable target accepts null directly; a null for a non-nullable target goes
				// on to the conversions below.
				if (UaTypeConverter.IsNullableType(serializedType)) {
					serializedType = Nullable.GetUnderlyingType(serializedType);
					//  Mark value as nullable
					optional = true;
				}
				//  Target is nullable...
				if (optional) {
					if (value == null) {
						//  Directly accept the null value
						_value = null;
						return;
					}
				}
				if (UaTypeConverter.IsComplexType(serializedType)) {
					// Complex targets reject values that are not assignable, not IConvertible, not
					// primitive and not arrays.
					if (value != null && !serializedType.IsAssignableFrom(sourceValueType) &&
						!UaTypeConverter.ImplementsInterface(serializedType, typeof(IConvertible)) &&
						!ValueConversions.IsPrimitiveType<object>(value) && !ValueConversions.IsArrayType<object>(value)) {
						throw new InvalidCastException(ResourceStringCache.Lookup(414777697) + UaTypeConverter.GetTypeDisplayName(sourceValueType) + ResourceStringCache.Lookup(414777649) + UaTypeConverter.GetTypeDisplayName(serializedType) + ResourceStringCache.Lookup(414777634));
					}
					//  Built-in types are stored as objects
					if (UaTypeConverter.IsBuiltInType(serializedType)) {
						_value = ValueConversions.AsObject<object>(value);
					}
					//  Custom structures
					else if (UaTypeConverter.IsCustomStructure(serializedType)) {
						if (ValueConversions.u<object>(value)) {
							//  Convert from source value
							_value = ValueConversions.AsObject<object>(value);
						}
						else {
							//  Convert to source value
							_value = ValueConversions.AsValue<object>(value);
						}
					}
					else {
						_value = value;
					}
				}
				//  Serialized enums will need conversion
				else if (serializedType.IsEnum) {
					// A different enum type throws; numbers are converted with Enum.ToObject.
					if (sourceValueType.IsEnum) {
						//  Target enum type does not match type to be set
						if (serializedType != sourceValueType) {
							throw new InvalidCastException(ResourceStringCache.Lookup(414777697) + UaTypeConverter.GetTypeDisplayName(sourceValueType) + ResourceStringCache.Lookup(414777649) + UaTypeConverter.GetTypeDisplayName(serializedType) + ResourceStringCache.Lookup(414777634));
						}
					}
					//  Convert the value to the enum
					_value = Enum.ToObject(serializedType, value);
				}
				else {
					//  Attempt to convert other values
					_value = Convert.ChangeType(value, serializedType);
				}
			}
			/// <summary>
			/// Gets the value of the field as a bit value.
			/// </summary>
			public Bit GetBit()
			{
				var value = this.GetFieldValue();
				if (value is Bit) {
					return (Bit)value;
				}
				// Any non-Bit value reads as a default Bit.
				return new Bit();
			}
			/// <summary>
			/// Gets the value of the field as a bit array.
			/// </summary>
			public Bit[] GetBits()
			{
				return this.GetFieldValue() as Bit[];
			}
			/// <summary>
			/// Gets the value of this field as a boolean value.
			/// </summary>
			public bool GetBool()
			{
				// A field that is not boolean reads as false.
				return this.IsBooleanType() && (bool)Convert.ChangeType(this.GetFieldValue(), typeof(bool));
			}
			/// <summary>
			/// Gets the value of this field as an numeric value.
			/// </summary>
			/// <returns>The numeric value of this field.</returns>
			public long GetLongValue()
			{
				if (this.IsNumericType()) {
					return (long)Convert.ChangeType(this.GetFieldValue(), typeof(long));
				}
				return 0L;
			}
			/// <summary>
			/// Gets the serialized type of the field.
			/// </summary>
			public System.Type GetWireType()
			{
				return _wireType;
			}
			/// <summary>
			/// Gets the actual type of the field.
			/// </summary>
			public System.Type GetClrType()
			{
				return _clrType;
			}
			private void SetClrType(System.Type type)
			{
				_clrType = type;
			}
			/// <summary>
			/// Determines whether the value is a bit value.
			/// </summary>
			private bool IsBitType()
			{
				return this.GetWireType() == typeof(Bit) || this.GetWireType() == typeof(Nullable<Bit>);
			}
			/// <summary>
			/// Determines whether the value is a boolean value.
			/// </summary>
			private bool IsBooleanType()
			{
				return this.GetWireType() == typeof(Boolean) || this.GetWireType() == typeof(Nullable<Boolean>);
			}
			/// <summary>
			/// Determines whether the value is a numeric value.
			/// </summary>
			private bool IsNumericType()
			{
				var type = this.GetWireType();
				var typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
				// The range Boolean to Int64 covers bool, char and the integers up to Int64;
				// UInt64 and floating-point types are excluded.
				return typeCode >= TypeCode.Boolean && typeCode <= TypeCode.Int64;
			}
			/// <summary>
			/// Returns the field with the specified name.
			/// </summary>
			public static StructureField FindField(StructureField[] fields, string name, Boolean ignoreCase)
			{
				return StructureField.FindFieldFrom(fields, name, 0, ignoreCase);
			}
			/// <summary>
			/// Returns the field with the specified name.
			/// </summary>
			public static StructureField FindFieldFrom(StructureField[] fields, string name, int startIndex, Boolean ignoreCase)
			{
				for (int index = startIndex; index < fields.Length; index++) {
					var field = fields[index];
					if (StructureField.MatchesName(field, name, ignoreCase)) {
						return field;
					}
				}
				return null;
			}
			/// <summary>
			/// Returns the last field with the specified name.
			/// </summary>
			public static StructureField FindFieldFromEnd(StructureField[] fields, string name, bool ignoreCase)
			{
				return StructureField.FindFieldBackwardFrom(fields, name, fields.Length - 1, ignoreCase);
			}
			/// <summary>
			/// Returns the last field with the specified name.
			/// </summary>
			public static StructureField FindFieldBackwardFrom(StructureField[] fields, string name, int startIndex, bool ignoreCase)
			{
				for (int index = startIndex; index >= 0; index--) {
					var field = fields[index];
					if (StructureField.MatchesName(field, name, ignoreCase)) {
						return field;
					}
				}
				return null;
			}
			/// <summary>
			/// Determines whether the field has the specified name.
			/// </summary>
			public static bool MatchesName(StructureField field, string name, bool ignoreCase)
			{
				return ignoreCase ? string.Equals(field._info.Name, name, StringComparison.OrdinalIgnoreCase) : string.Equals(field._info.Name, name, StringComparison.Ordinal);
			}
			/// <summary>
			/// Initializes the OPC data field.
			/// </summary>
			/// <param name="fields">The other fields of the OPC data.</param>
			public void ResolveFields(StructureField[] fields)
			{
				// This uses mask 0 and searches backward from the previous field.
				this.ResolveFieldsFrom(fields, 0, _ordinal - 1);
			}
			/// <summary>
			/// Initializes the OPC data field.
			/// </summary>
			/// <param name="fields">The other fields of the OPC data.</param>
			/// <param name="aggregatedEncodingMask">The encoding mask of this OPC data.</param>
			public void ResolveFieldsWithBits(StructureField[] fields, long aggregatedEncodingMask)
			{
				this.ResolveFieldsFrom(fields, aggregatedEncodingMask, _ordinal - 1);
			}
			/// <summary>
			/// Initializes the OPC data field.
			/// </summary>
			/// <param name="fields">The other fields of the OPC data.</param>
			/// <param name="aggregatedEncodingMask">The encoding mask of this OPC data.</param>
			/// <param name="currentFieldIndex">The index of the current field.</param>
			public void ResolveFieldsFrom(StructureField[] fields, long aggregatedEncodingMask, int currentFieldIndex)
			{
				//  1. Initialize the length field
				var fieldLength = _info.Length;
				if (fieldLength != null) {
					// Length -1 means the length is taken from the nearest earlier field with the
					// given name, including the current index. If no such field exists, the length
					// stays as it was.
					if (fieldLength.Value == -1) {
						StructureField lengthField = null;
						for (int index = currentFieldIndex; index >= 0; index--) {
							var field = fields[index];
							if (StructureField.MatchesName(field, fieldLength.Name, false)) {
								lengthField = field;
								break;
							}
						}
						if (lengthField != null) {
							this.SetLengthFrom(fieldLength, lengthField);
						}
					}
					else {
						this.SetFixedLength(fieldLength);
					}
				}
				//  2. Initialize the switch
				var encodingMask = _info.Switch;
				if (encodingMask != null) {
					// Bit -1 means the switch is a named field; any other value is a bit of the
					// mask.
					if (encodingMask.Bit == -1) {
						StructureField encodingMaskField = null;
						for (int index = currentFieldIndex; index >= 0; index--) {
							var field = fields[index];
							if (StructureField.MatchesName(field, encodingMask.Name, false)) {
								encodingMaskField = field;
								break;
							}
						}
						if (encodingMaskField != null) {
							this.SetSwitchFrom(encodingMask, encodingMaskField);
						}
					}
					else {
						this.SetSwitchFromMask(encodingMask, aggregatedEncodingMask);
					}
				}
			}
			/// <summary>
			/// Reads the value of this field from the specified object.
			/// </summary>
			/// <param name="dataObject">The object to read the value from.</param>
			/// <returns>The value read.</returns>
			public object ReadFrom(object dataObject)
			{
				//  Get value
				var value = _info.GetValue(dataObject);
				this.SetFieldValue(value);
				return value;
			}
			/// <summary>
			/// Resolves the dynamic type of this field using the context of the specified processor.
			/// </summary>
			/// <param name="encodingProcessor">The encoder or decoder to use.</param>
			public void ResolveDynamicType(IEncodingProcessor encodingProcessor)
			{
				//  Resolve the dynamic type to use
				if (_requiresDynamicType) {
					int dimensions = 0;

					var fieldType = _info.FieldType;
					if (fieldType.IsArray) {
						dimensions = fieldType.GetArrayRank();
						fieldType = fieldType.GetElementType();
					}

					var serializationContext = encodingProcessor.Context;
					OpcEncoding encoding;
					var encodingType = encodingProcessor.EncodingType;
					// The field stays unresolved when there is no context or the factory returns
					// null, and it is retried on the next call.
					if (serializationContext != null) {
						encoding = fieldType.Encoding;
						if (encoding != null) {
							var nodeId = ContainerUnwrapper.a<IOpcContainer<NodeId>>(encoding.Id)?.Content;
							var dynamicType = serializationContext.Factory.GetDynamicType(serializationContext, nodeId, encodingType);
							if (dynamicType != null) {
								if (dimensions == 1) {
									dynamicType = dynamicType.MakeArrayType();
								}
								else if (dimensions > 1) {
									dynamicType = dynamicType.MakeArrayType(dimensions);
								}
								this.SetClrType(dynamicType);
								this._requiresDynamicType = false;
							}
						}
					}
				}
			}
			/// <summary>
			/// Copies the value of the field to the specified object.
			/// </summary>
			/// <param name="target">The target to copy the value to.</param>
			public void ApplyTo(object target)
			{
				this.WriteTo(target, GetFieldValue());
			}
			/// <summary>
			/// Sets the value of the field in the specified object.
			/// </summary>
			/// <param name="target">The target containing the field.</param>
			/// <param name="value">The value of the field.</param>
			public void WriteTo(object target, object value)
			{
				_info.SetValue(target, value);
			}
			public override string ToString()
			{
				var type = this.GetWireType();
				if (UaTypeConverter.IsNullableType(type)) {
					type = Nullable.GetUnderlyingType(type);
					return string.Format(ResourceStringCache.Lookup(414777563), type, GetName());
				}
				return string.Format(ResourceStringCache.Lookup(415068578), type, GetName());
			}
			/// <summary>
			/// Initializes the OPC data field length to the specified fixed value.
			/// </summary>
			/// <param name="length">The length definition specifying how long the field should be.</param>
			private void SetFixedLength(OpcMemberLength length)
			{
				_length = length.Value;
				// A negative fixed length makes the field inactive.
				this.SetActive(this.GetLength() >= 0L);
			}
			/// <summary>
			/// Initializes the OPC data field length by using the value of the specified length field.
			/// </summary>
			/// <param name="length">The length definition specifying which field to use as length.</param>
			/// <param name="lengthValue">The field containing the length of the field.</param>
			private void SetLengthFrom(OpcMemberLength length, StructureField lengthValue)
			{
				// A non-numeric or null length field gives -1, which makes this field inactive. An
				// inactive length field gives 1. Negative values clamp to -1, and 0 keeps the
				// field active as an empty array.
				long valueLength = -1;
				if (lengthValue.IsNumericType()) {
					if (lengthValue.IsActive()) {
						if (lengthValue.HasValue()) {
							var fieldValueLength = lengthValue.GetLongValue();
							valueLength = Math.Max(fieldValueLength, -1L);
						}
					}
					else {
						valueLength = 1;
					}
				}
				_length = valueLength;
				this.SetActive(valueLength >= 0L);
			}
			/// <summary>
			/// Initializes the OPC data field by checking if the specified encoding mask enables us to decode.
			/// </summary>
			/// <param name="encodingMaskInfo">The information about how to determine whether field participates in encoding.</param>
			/// <param name="encodingMask">The encoding mask we switch by.</param>
			private void SetSwitchFromMask(OpcMemberSwitch encodingMaskInfo, long encodingMask)
			{
				bool encodingValid = encodingMaskInfo.Matches(encodingMask);
				this.SetActive(encodingValid);
			}
			/// <summary>
			/// Initializes the OPC data field by checking if the value of the specified switch field
			/// enables us to decode.
			/// </summary>
			/// <param name="encodingMaskInfo">The information about how to determine whether field participates in encoding.</param>
			/// <param name="switchValue">The field we switch by.</param>
			private void SetSwitchFrom(OpcMemberSwitch encodingMaskInfo, StructureField switchValue)
			{
				bool encodingValid = true;
				// A null switch field leaves this field active and an inactive switch deactivates
				// it. A Bit, a bool, or a numeric value matched against the switch then decides.
				if (switchValue.HasValue()) {
					encodingValid = switchValue.IsActive();
					if (encodingValid) {
						if (switchValue.IsBitType()) {
							encodingValid = (bool)switchValue.GetBit();
						}
						else if (switchValue.IsBooleanType()) {
							encodingValid = switchValue.GetBool();
						}
						else if (switchValue.IsNumericType()) {
							var bitValue = switchValue.GetLongValue();
							encodingValid = encodingMaskInfo.Matches(bitValue);
						}
					}
				}
				this.SetActive(encodingValid);
			}
		}
	}
}
