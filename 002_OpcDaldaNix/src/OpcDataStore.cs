using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public abstract partial class OpcData
	{
		/// <summary>
		/// Defines a dynamic data store holding the field values of an OPC data object.
		/// </summary>
		internal sealed class DynamicStructure : DynamicObject, IOpcContainer<IEncodeable>, IOpcContainer, IOpcDataStore, IEncodeable
		{
			/// <summary>
			/// Holds one container per field in declaration order; each ordinal equals its index,
			/// which the backward searches in ResolveFieldsFrom rely on.
			/// </summary>
			private readonly StructureField[] _fieldContainers;
			private readonly IOpcDataTypeInfo _dataType;

			/// <summary>
			/// Initializes a new instance of the <see cref="DynamicStructure"/> class.
			/// </summary>
			/// <param name="typeInfo">The information about the data type of the data.</param>
			public DynamicStructure(IOpcDataTypeInfo typeInfo)
			{
				ArgumentGuard.a(typeInfo, "typeInfo", false);
				this._dataType = typeInfo;

				var fields = typeInfo.GetFields();
				this._fieldContainers = new StructureField[fields.Length];
				for (int index = 0; index < fields.Length; index++) {
					this._fieldContainers[index] = new StructureField(fields[index], index);
				}
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="DynamicStructure"/> class that holds the given fields.
			/// </summary>
			private DynamicStructure(IOpcDataTypeInfo typeInfo, StructureField[] fieldContainers)
			{
				this._dataType = typeInfo;
				this._fieldContainers = fieldContainers;
			}

			/// <summary>
			/// Provides the object that actually stores the data.
			/// </summary>
			IEncodeable IOpcContainer<IEncodeable>.Content {
				get { return this; }
			}
			/// <summary>
			/// Provides the object that actually stores the data.
			/// </summary>
			object IOpcContainer.Content {
				get { return this; }
			}
			/// <summary>
			/// Gets the binary encoding identifier for the structure.
			/// </summary>
			ExpandedNodeId IEncodeable.BinaryEncodingId {
				get {
					return OpcEncoding.Binary(this.GetTypeInfo2().Encodings)?.Id?.GetExpandedNodeId();
				}
			}
			/// <summary>
			/// Gets the default type identifier for the structure.
			/// </summary>
			ExpandedNodeId IEncodeable.TypeId {
				get { return this.GetTypeInfo2().TypeId?.GetExpandedNodeId(); }
			}
			/// <summary>
			/// Gets the XML encoding identifier for the structure.
			/// </summary>
			ExpandedNodeId IEncodeable.XmlEncodingId {
				get {
					return OpcEncoding.Xml(this.GetTypeInfo2().Encodings)?.Id?.GetExpandedNodeId();
				}
			}
			/// <summary>
			/// Gets the structure data type information.
			/// </summary>
			/// <returns>The structure data type information.</returns>
			public IOpcDataTypeInfo GetTypeInfo2()
			{
				return this._dataType;
			}
			/// <summary>
			/// Copies the property values from an object into this instance.
			/// </summary>
			/// <param name="dataObject">The object to copy the property from.</param>
			public void LoadFrom(object dataObject)
			{
				ArgumentGuard.a(dataObject, "dataObject", false);
				var dataType = dataObject?.GetType();
				var sourceDataType = this.GetTypeInfo2().UnderlyingType;
				// Values are copied only when the object is of the underlying type or a subclass
				// of it; otherwise nothing happens.
				if (dataType != null && sourceDataType.IsAssignableFrom(dataType)) {
					for (int index = 0; index < this._fieldContainers.Length; index++) {
						this._fieldContainers[index].ReadFrom(dataObject);
					}
				}
			}
			/// <summary>
			/// Copies the property values from this instance into the specified object.
			/// </summary>
			/// <param name="dataObject">The object to copy the property into.</param>
			public void SaveTo(object dataObject)
			{
				ArgumentGuard.a(dataObject, "dataObject", false);
				var dataType = dataObject?.GetType();
				var sourceDataType = this.GetTypeInfo2().UnderlyingType;
				if (dataType != null && sourceDataType.IsAssignableFrom(dataType)) {
					for (int index = 0; index < this._fieldContainers.Length; index++) {
						this._fieldContainers[index].ApplyTo(dataObject);
					}
				}
			}
			/// <summary>
			/// Initializes the structure by computing and updating the encoding mask values and field lengths.
			/// </summary>
			public void ApplyEncodingMask()
			{
				// Fields before startBitIndex hold the mask itself and are not resolved against
				// it.
				long? fieldEncodingMask = this.ComputeEncodingMask(out var startBitIndex);
				for (int index = startBitIndex; index < this._fieldContainers.Length; index++) {
					this._fieldContainers[index].ResolveFieldsFrom(this._fieldContainers, fieldEncodingMask.GetValueOrDefault(), index);
				}
			}
			/// <summary>
			/// Gets the value of the member attribute with the specified name.
			/// </summary>
			public T Get<T>([CallerMemberName] string propertyName = "")
			{
				StructureField fieldContainer;
				if (this.TryGetField(propertyName, out fieldContainer)) {
					var fieldValue = fieldContainer.GetFieldValue();
					// A type mismatch yields default(T) rather than throwing.
					if (fieldValue is T) {
						return (T)fieldValue;
					}
				}
				return default(T);
			}
			/// <summary>
			/// Gets a collection containing the dynamic member names.
			/// </summary>
			/// <returns>A collection containing the dynamic member names.</returns>
			public override IEnumerable<string> GetDynamicMemberNames()
			{
				return this.GetTypeInfo2().GetFields().Select(field => field.Name);
			}
			/// <summary>
			/// Indicates whether a specified object is equal to the current object.
			/// </summary>
			/// <param name="obj">an object to compare with this object.</param>
			/// <returns><c>true</c> if the current object is equal to the <paramref name="obj"/> parameter;  otherwise, <c>false</c>.</returns>
			bool IEncodeable.IsEqual(IEncodeable obj)
			{
				if (obj is DynamicStructure other) {
					// Fields are matched by name. Two IEncodeable values compare with IsEqual and
					// two other values with object.Equals; one of each counts as unequal.
					if (this._fieldContainers.Length != other._fieldContainers.Length)
						return false;
					foreach (var sourceField in this._fieldContainers) {
						bool fieldValueEquals = false;
						if (other.TryGetField(sourceField.GetName(), out var targetField)) {
							var sourceFieldValue = sourceField.GetFieldValue() as IEncodeable;
							var targetFieldValue = targetField.GetFieldValue() as IEncodeable;
							if (sourceFieldValue == null && targetFieldValue == null) {
								fieldValueEquals = object.Equals(sourceField.GetFieldValue(), targetField.GetFieldValue());
							}
							else if (sourceFieldValue != null && targetFieldValue != null) {
								fieldValueEquals = sourceFieldValue.IsEqual(targetFieldValue);
							}
						}
						if (!fieldValueEquals)
							return false;
					}

					return true;
				}
				// Any other encodeable falls back to object.Equals.
				return this.Equals(obj);
			}
			/// <summary>
			/// Sets the value of the member attribute with the specified name.
			/// </summary>
			public void Set<T>([CallerMemberName] string propertyName = "", T value = default)
			{
				StructureField fieldContainer;
				if (this.TryGetField(propertyName, out fieldContainer)) {
					fieldContainer.SetFieldValue(value);
				}
			}
			/// <summary>
			/// Creates a store of the same data type holding copies of this store's fields.
			/// </summary>
			public DynamicStructure Copy()
			{
				return new DynamicStructure(this._dataType, this._fieldContainers.Select(field => field.Copy()).ToArray());
			}
			/// <summary>
			/// Gets an iterator that enumerates all field containers using the specified selector.
			/// </summary>
			public IEnumerable<T> SelectFields<T>(Func<StructureField, T> action)
			{
				for (int index = 0; index < this._fieldContainers.Length; index++) {
					yield return action(this._fieldContainers[index]);
				}
			}
			/// <summary>
			/// Gets the field container with the specified name.
			/// </summary>
			/// <param name="fieldName">The name of the field container to return.</param>
			/// <param name="fieldContainer">The returned field container.</param>
			/// <returns><c>true</c> if the field could be retrieved; otherwise <c>false</c>.</returns>
			public bool TryGetField(string fieldName, out StructureField fieldContainer)
			{
				return this.TryFindField(fieldName, false, out fieldContainer);
			}
			/// <summary>
			/// Gets the field container with the specified name.
			/// </summary>
			/// <param name="fieldName">The name of the field container to return.</param>
			/// <param name="ignoreCase">A value indicating whether to ignore the case of the name.</param>
			/// <param name="fieldContainer">The returned field container.</param>
			/// <returns><c>true</c> if the field could be retrieved; otherwise <c>false</c>.</returns>
			public bool TryFindField(string fieldName, bool ignoreCase, out StructureField fieldContainer)
			{
				fieldContainer = StructureField.FindField(this._fieldContainers, fieldName, ignoreCase);
				return fieldContainer != null;
			}
			/// <summary>
			/// Tries to get the specified dynamic member.
			/// </summary>
			/// <param name="binder">Provides information about the dynamic member to get.</param>
			/// <param name="result">Returns the value of the dynamic member.</param>
			public override bool TryGetMember(GetMemberBinder binder, out object result)
			{
				StructureField fieldContainer;
				if (this.TryFindField(binder.Name, binder.IgnoreCase, out fieldContainer)) {
					result = fieldContainer.GetFieldValue();
					return true;
				}
				// An unknown member throws MissingMemberException instead of returning false.
				throw new MissingMemberException(string.Format(ResourceStringCache.Lookup(414777729), binder.Name, this.GetTypeInfo2().Name));
			}
			/// <summary>
			/// Sets the specified dynamic member.
			/// </summary>
			/// <param name="binder">Provides information about the dynamic member to set.</param>
			/// <param name="value">The value to set the dynamic member to.</param>
			public override bool TrySetMember(SetMemberBinder binder, object value)
			{
				StructureField fieldContainer;
				if (this.TryFindField(binder.Name, binder.IgnoreCase, out fieldContainer)) {
					fieldContainer.SetFieldValue(value);
					return true;
				}
				throw new MissingMemberException(string.Format(ResourceStringCache.Lookup(414777729), binder.Name, this.GetTypeInfo2().Name));
			}
			/// <summary>
			/// Gets the namespace used for encoding.
			/// </summary>
			/// <returns>The namespace used for encoding.</returns>
			private string GetEncodingNamespace(IEncodingProcessor encodingProcessor)
			{
				var encodingType = this.GetTypeInfo2();
				// The namespace comes from the encoding for the processor's encoding type, then
				// from the type id's namespace, then from the CLR namespace.
				var encodingNamespace = ArrayHelpers.FirstElementOrDefault(OpcEncoding.Of((OpcEncodingType)encodingProcessor.EncodingType, encodingType.Encodings))?.Namespace?.Value;
				if (encodingNamespace == null) {
					var dataTypeNamespace = encodingType.TypeId?.Namespace?.Value;
					if (dataTypeNamespace == null) {
						return encodingType.UnderlyingType?.Namespace;
					}
					else return dataTypeNamespace;
				}
				return encodingNamespace;
			}
			void IEncodeable.Decode(IDecoder decoder)
			{
				ArgumentGuard.a(decoder, "decoder", false);

				var encodingNamespace = this.GetEncodingNamespace(decoder);
				// Push and Pop are paired through finally, so a failed decode leaves the namespace
				// stack as it found it.
				decoder.PushNamespace(encodingNamespace);

				try {
					this.DecodeFields(decoder);
				}
				finally {
					decoder.PopNamespace();
				}
			}
			/// <summary>
			/// Decodes the aggregated bit fields.
			/// </summary>
			private static void DecodeAggregatedBits(IDecoder decoder, long fieldEncodingMask, List<StructureField> aggregatedFields)
			{
				ulong decodeFieldBitByte = 0;
				int shiftBitOffset = 0;
				Bit[] bits = null;
				int stringFieldShiftArrayIndex = 0;

				// Here fieldEncodingMask is the number of aggregated bits, rounded up to whole
				// bytes but never below the 4 bytes that FlushMaskBits writes; for example 11 bits
				// give 4 bytes.
				int aggregatedFieldsByteCount = Math.Max(sizeof(uint), (int)Math.Ceiling((double)fieldEncodingMask / 8));
				int currentAggregatedFieldsByteCount = aggregatedFieldsByteCount;
				for (int fieldByteIndex = 0; fieldByteIndex < aggregatedFieldsByteCount; fieldByteIndex++) {
					decodeFieldBitByte = 0;
					shiftBitOffset = 0;
					// The chunk width follows the remaining byte count: a multiple of 8 reads a
					// UInt64, of 4 a UInt32, of 2 a UInt16, and anything else a single byte. Two
					// bytes, for example, are read as one UInt16.
					if ((currentAggregatedFieldsByteCount % 8) == 0) {
						decodeFieldBitByte = decoder.ReadUInt64(String.Empty);
						shiftBitOffset = 8;
					}
					else if ((currentAggregatedFieldsByteCount % 4) == 0) {
						decodeFieldBitByte = decoder.ReadUInt32(String.Empty);
						shiftBitOffset = 4;
					}
					else if ((currentAggregatedFieldsByteCount % 2) == 0) {
						decodeFieldBitByte = decoder.ReadUInt16(String.Empty);
						shiftBitOffset = 2;
					}
					else {
						decodeFieldBitByte = decoder.ReadByte(String.Empty);
						shiftBitOffset = 1;
					}

					currentAggregatedFieldsByteCount -= shiftBitOffset;
					fieldByteIndex += shiftBitOffset;
					// iterate through decoded bytes and assign the bits to the aggregated fields
					for (int shiftMaskIndex = 0; shiftMaskIndex < (shiftBitOffset * 8); shiftMaskIndex++) {
						// Bits are consumed from the least significant bit up and go to the head
						// field. A single bit takes one bit; a bit array collects bits until it
						// reaches its length and is then removed.
						ulong mask = (1UL << shiftMaskIndex);
						Bit encodingMaskRawValue = (Bit)((decodeFieldBitByte & mask) == mask);
						var fieldContainer = aggregatedFields[0];
						if (fieldContainer.IsSingleBit()) {
							fieldContainer.SetFieldValue(encodingMaskRawValue);
							aggregatedFields.RemoveAt(0);
						}
						else if (fieldContainer.IsBitArray()) {
							if (bits == null) {
								bits = new Bit[fieldContainer.GetLength()];
							}
							bits[stringFieldShiftArrayIndex] = encodingMaskRawValue;
							if ((++stringFieldShiftArrayIndex) == bits.Length) {
								fieldContainer.SetFieldValue(bits);
								bits = null;
								stringFieldShiftArrayIndex = 0;
								aggregatedFields.RemoveAt(0);
							}
						}
						// Once every field is filled, the remaining bits of the chunk are ignored.
						if (aggregatedFields.Count == 0) {
							break;
						}
					}
					if (aggregatedFields.Count == 0) {
						break;
					}
				}
			}
			/// <summary>
			/// Aggregates bit fields and decodes them once a non-bit field follows.
			/// </summary>
			private static long AggregateBitField(IDecoder decoder, StructureField fieldContainer, long aggregatedSetBitValue, List<StructureField> aggregatedFields)
			{
				// Returns the running bit count. A positive result means bits are still being
				// collected and the caller skips the field; the first non-bit field flushes them.
				if (fieldContainer.IsSingleBit()) {
					aggregatedFields.Add(fieldContainer);
					aggregatedSetBitValue++;
				}
				else if (fieldContainer.IsBitArray()) {
					aggregatedFields.Add(fieldContainer);
					aggregatedSetBitValue += fieldContainer.GetLength();
				}
				else {
					//  Flush the preceding bit value fields (if any)
					if (aggregatedSetBitValue > 0) {
						OpcData.DynamicStructure.DecodeAggregatedBits(decoder, aggregatedSetBitValue, aggregatedFields);
						aggregatedSetBitValue = 0;
					}
				}

				//  Return the number of aggregated bits
				return aggregatedSetBitValue;
			}
			/// <summary>
			/// Skips the bytes up to the specified field offset.
			/// </summary>
			private static void SkipToOffset(IDecoder decoder, StructureField fieldContainer, int fieldOffset)
			{
				int blockLength = global::DecoderExtensions.GetStreamPosition(decoder);
				// The offset is absolute in the stream. For example, a field at offset 14 with the
				// position at 12 skips 2 bytes.
				int length = fieldOffset - blockLength;
				global::DecoderExtensions.ReadArray(decoder, fieldContainer.GetName(), typeof(Byte), typeof(Byte), length);
			}
			/// <summary>
			/// Gets the encoding mask of binary encoded OPC data.
			/// </summary>
			/// <param name="decoder">The decoder used to read the encoding mask.</param>
			/// <param name="startBitIndex">Return an adjusted start bit index to skip escaped bit positions.</param>
			/// <returns>The encoding mask of the OPC data.</returns>
			private long DecodeEncodingMask(IDecoder decoder, out int startBitIndex)
			{
				startBitIndex = 0;
				long encodingMaskRawValue = 0;
				var encodingMaskKind = this.GetTypeInfo2().EncodingMask?.Kind;
				//  Aggregation of fields used to compute the encoding mask
				StructureField encodingMaskField = null;
				List<StructureField> encodingFields = new List<StructureField>();
				//  Compute the encoding mask value
				bool encodingMaskRequired = false;
				// Sequential takes the mask from the first switch field, which the field loop then
				// skips. Explicit takes it from all bit fields, and startBitIndex becomes their
				// count. Auto needs a mask when any field has a switch bit.
				switch (encodingMaskKind) {
					case OpcEncodingMaskKind.Sequential: {
							var sequentialEncodingmaskField = this._fieldContainers.FirstOrDefault(field => field.IsMaskSwitch());
							if (sequentialEncodingmaskField != null) {
								encodingMaskField = sequentialEncodingmaskField;
								encodingMaskRequired = true;
								startBitIndex = 1;
							}
							break;
						}
					case OpcEncodingMaskKind.Explicit: {
							encodingFields.AddRange(this._fieldContainers.Where(field => field.IsSingleBit() || field.IsBitArray()));
							startBitIndex = encodingFields.Count;
							encodingMaskRequired = startBitIndex != 0;
							break;
						}
					case OpcEncodingMaskKind.Auto: {
							encodingMaskRequired = this._fieldContainers.Any(field => field.GetSwitchBit() != -1);
							break;
						}
				}
				//  Read the encoding mask value
				if (encodingMaskRequired) {
					int encodingMaskByteSize = 0;
					if (this.GetTypeInfo2() is ReflectedDataType info) {
						encodingMaskByteSize = info.GetByteSize();
					}
					else {
						encodingMaskByteSize = this.GetTypeInfo2().EncodingMask.Size;
					}
					//  Set Default in case no size is set
					if (encodingMaskByteSize == -1) {
						encodingMaskByteSize = 4;
					}
					// Sizes map as follows: 1 byte, 2 bytes, 3 to 4 as Int32, 5 to 8 as Int64. A
					// larger size reads nothing and leaves the mask at 0.
					if (encodingMaskByteSize == 1) {
						encodingMaskRawValue = decoder.ReadByte(ResourceStringCache.Lookup(414777664));
					}
					else if (encodingMaskByteSize == 2) {
						encodingMaskRawValue = encodingMaskField?.GetClrType() == typeof(short) ? decoder.ReadInt16(ResourceStringCache.Lookup(414777664)) : decoder.ReadUInt16(ResourceStringCache.Lookup(414777664));
					}
					else if (encodingMaskByteSize <= 4) {
						encodingMaskRawValue = encodingMaskField?.GetClrType() == typeof(int) ? decoder.ReadInt32(ResourceStringCache.Lookup(414777664)) : decoder.ReadUInt32(ResourceStringCache.Lookup(414777664));
					}
					else if (encodingMaskByteSize <= 8) {
						encodingMaskRawValue = decoder.ReadInt64(ResourceStringCache.Lookup(414777664));
					}
					//  Assign encoding mask values
					if (encodingMaskField != null) {
						var encodingMaskType = encodingMaskField.GetClrType();
						// Convert.ChangeType throws when the mask does not fit the CLR type of the
						// switch field.
						encodingMaskField.SetFieldValue(Convert.ChangeType(encodingMaskRawValue, encodingMaskType));
					}
					else if (encodingFields.Count != 0) {
						int shift = 0;
						for (int fieldIndex = 0; fieldIndex < encodingFields.Count; fieldIndex++) {
							var field = encodingFields[fieldIndex];
							if (field.IsSingleBit()) {
								// Bits are assigned in field order starting at bit 0 and continue
								// across fields. For a single bit A followed by a 3-bit array B, A
								// gets bit 0 and B gets bits 1 to 3.
								int mask = 1 << (shift++);
								Bit encodingMaskFieldValue = (Bit)((encodingMaskRawValue & mask) == mask);
								field.SetFieldValue(encodingMaskFieldValue);
							}
							else if (field.IsBitArray()) {
								// The bits are written into the field's existing array.
								Bit[] encodingFieldValues = field.GetBits();
								for (int index = 0; index < field.GetLength(); index++) {
									int mask = 1 << (shift++);
									Bit encodingMaskFieldValue = (Bit)((encodingMaskRawValue & mask) == mask);
									encodingFieldValues[index] = encodingMaskFieldValue;
								}
							}
						}
					}
				}
				return encodingMaskRawValue;
			}
			/// <summary>
			/// Decodes the content of this OPC data instance.
			/// </summary>
			private void DecodeFields(IDecoder decoder)
			{
				// Bit aggregation and offset skipping apply to binary streams only.
				bool ensureFieldLength = global::DecoderExtensions.IsBinaryEncoding(decoder);
				// The start position of the structure is the base for field offsets; -1 means
				// unknown and disables offsets.
				int contentLength = global::DecoderExtensions.GetStreamPosition(decoder);

				//  Number of aggregated bits
				long fieldOffset = 0;
				List<StructureField> aggregatedFields = new List<StructureField>(this._fieldContainers.Length);
				var encodingMask = this.DecodeEncodingMask(decoder, out int startIndex);
				for (int fieldIndex = startIndex; fieldIndex < this._fieldContainers.Length; fieldIndex++) {
					StructureField fieldContainer = this._fieldContainers[fieldIndex];
					try {
						//  Aggregate bit fields
						if (ensureFieldLength) {
							// Bit fields are deferred until a non-bit field triggers the flush.
							fieldOffset = OpcData.DynamicStructure.AggregateBitField(decoder, fieldContainer, fieldOffset, aggregatedFields);
							if (fieldOffset > 0)
								continue;
						}
						// Field 0 has no predecessor that could supply a length or a switch, so it
						// is resolved only to apply its own mask switch bit.
						if (fieldIndex > 0 || fieldContainer.GetSwitchBit() != -1) {
							fieldContainer.ResolveFieldsFrom(this._fieldContainers, encodingMask, fieldIndex);
						}
						if (fieldContainer.IsActive()) {
							// A field with an offset first advances the stream to that offset in
							// this branch; its value is then read.
							if (ensureFieldLength && contentLength != -1 && fieldContainer.GetMaskBitIndex() != -1) {
								OpcData.DynamicStructure.SkipToOffset(decoder, fieldContainer, contentLength + fieldContainer.GetMaskBitIndex());
								this.DecodeField(decoder, fieldContainer);
							}
							else {
								this.DecodeField(decoder, fieldContainer);
							}
						}
					}
					catch (Exception exception) {
						// The failure is reported with the field's name and type, then rethrown.
						decoder.Fail(fieldContainer.GetName(), fieldContainer.GetClrType(), null, null, null, null, null, null, exception);
						throw;
					}
				}
				if (ensureFieldLength && fieldOffset > 0) {
					OpcData.DynamicStructure.DecodeAggregatedBits(decoder, fieldOffset, aggregatedFields);
				}
			}
			/// <summary>
			/// Decodes a field value.
			/// </summary>
			private void DecodeField(IDecoder decoder, StructureField fieldContainer)
			{
				fieldContainer.ResolveDynamicType(decoder);
				var fieldLength = fieldContainer.GetLength();
				var fieldTypeSerialized = fieldContainer.GetWireType();
				var fieldTypeActual = fieldContainer.GetClrType();
				//  -1: Scalar
				if (fieldLength == -1) {
					var fieldValue = global::DecoderExtensions.ReadObject(decoder, fieldContainer.GetName(), fieldTypeActual);
					fieldContainer.SetFieldValue(fieldValue);
				}
				else {
					var maxArrayLength = decoder.Context?.MaxArrayLength ?? 0;
					// The array limit comes from the context; 0 means there is no limit.
					if (maxArrayLength > 0 && fieldLength > maxArrayLength) {
						throw new ServiceResultException(StatusCodes.BadEncodingLimitsExceeded, string.Format("The length {0} of the array field '{1}' exceeds the maximum array length of {2}.", fieldLength, fieldContainer.GetName(), maxArrayLength));
					}
					fieldTypeSerialized = UaTypeConverter.UnwrapElementType(fieldTypeSerialized);
					fieldTypeActual = UaTypeConverter.UnwrapElementType(fieldTypeActual);
					fieldContainer.SetFieldValue(global::DecoderExtensions.ReadArray(decoder, fieldContainer.GetName(), fieldTypeActual, fieldTypeSerialized, fieldLength));
				}
			}
			void IEncodeable.Encode(IEncoder encoder)
			{
				ArgumentGuard.a(encoder, "encoder", false);

				var encodingNamespace = this.GetEncodingNamespace(encoder);
				encoder.PushNamespace(encodingNamespace);

				try {
					this.EncodeFields(encoder);
				}
				finally {
					encoder.PopNamespace();
				}
			}
			/// <summary>
			/// Writes the aggregated bit values.
			/// </summary>
			private static void FlushMaskBits(IEncoder encoder, List<Bit> aggregatedMaskFieldValues)
			{
				//  Flush loose bit values, too
				if (aggregatedMaskFieldValues.Count < 32) {
					// The list is padded with Low up to the 4 bytes that DecodeAggregatedBits
					// reads at least; longer lists are padded up to whole bytes.
					aggregatedMaskFieldValues.AddRange(Enumerable.Repeat((Bit)Bit.Low, 32 - aggregatedMaskFieldValues.Count));
				}
				else if ((aggregatedMaskFieldValues.Count % 8) != 0) {
					aggregatedMaskFieldValues.AddRange(Enumerable.Repeat((Bit)Bit.Low, 8 - (aggregatedMaskFieldValues.Count % 8)));
				}

				// Each byte holds eight bits starting at its least significant bit, in the
				// order in which they are decoded.
				for (int byteIndex = 0; byteIndex < aggregatedMaskFieldValues.Count / 8; byteIndex++) {
					byte maskValue = 0;
					for (int bitIndex = 0; bitIndex < 8; bitIndex++) {
						if ((bool)aggregatedMaskFieldValues[byteIndex * 8 + bitIndex]) {
							maskValue |= (byte)(1 << bitIndex);
						}
					}
					encoder.WriteByte(ResourceStringCache.Lookup(414777664), maskValue);
				}

				//  Clear aggregated values
				aggregatedMaskFieldValues.Clear();
			}
			/// <summary>
			/// Aggregates bit field values and writes them once a non-bit field follows.
			/// </summary>
			private static void AggregateMaskBits(IEncoder encoder, StructureField fieldContainer, List<Bit> aggregatedMaskFieldValues)
			{
				//  Aggregate encoding fields
				if (fieldContainer.IsSingleBit()) {
					var encodingMaskValue = fieldContainer.GetBit();
					aggregatedMaskFieldValues.Add(encodingMaskValue);
					return;
				}
				else if (fieldContainer.IsBitArray()) {
					var encodingMaskValues = fieldContainer.GetBits();
					aggregatedMaskFieldValues.AddRange(encodingMaskValues);
					return;
				}
				else if (aggregatedMaskFieldValues.Count > 0) {
					// The first non-bit field flushes the collected bits and is then encoded
					// itself.
					OpcData.DynamicStructure.FlushMaskBits(encoder, aggregatedMaskFieldValues);
				}
			}
			/// <summary>
			/// Writes padding bytes up to the specified field offset.
			/// </summary>
			private static void WritePadding(IEncoder encoder, StructureField fieldContainer, int fieldOffset)
			{
				int blockLength = EncoderExtensions.GetPosition(encoder);
				// The padding length is the offset minus the position. For an offset of 8 at
				// position 5, 3 zero bytes are written; a negative length throws.
				var padding = new byte[fieldOffset - blockLength];
				encoder.WriteByteArray(fieldContainer.GetName(), padding);
			}
			/// <summary>
			/// Gets the encoding mask of this OPC data.
			/// </summary>
			/// <returns>The encoding mask or <c>null</c> if none is required.</returns>
			private long? GetEncodingMask()
			{
				return this.ComputeEncodingMask(out _);
			}
			/// <summary>
			/// Computes the encoding mask of this OPC data.
			/// </summary>
			/// <returns>The encoding mask or <c>null</c> if none is required.</returns>
			private long? ComputeEncodingMask(out int startBitIndex)
			{
				startBitIndex = 0;
				long encodingMask = 0;
				bool encodingMaskRequired = false;
				var encodingMaskMember = this.GetTypeInfo2();
				switch (encodingMaskMember.EncodingMask?.Kind) {
					case OpcEncodingMaskKind.Sequential: {
							var encodingBreakField = this._fieldContainers.FirstOrDefault(field => field.IsMaskSwitch());
							if (encodingBreakField != null) {
								// The mask is the numeric value of the switch field; a non-numeric
								// field gives 0.
								encodingMask = encodingBreakField.GetLongValue();
								encodingMaskRequired = true;
								startBitIndex = 1;
							}
							break;
						}
					case OpcEncodingMaskKind.Explicit: {
							int shift = 0;
							for (int fieldIndex = 0; fieldIndex < this._fieldContainers.Length; fieldIndex++) {
								var field = this._fieldContainers[fieldIndex];
								// The scan stops at the first field that is not a mask field;
								// startBitIndex counts the mask fields before it.
								if (!field.EncodesMask())
									break;
								if (field.IsSingleBit()) {
									if ((bool)field.GetBit()) {
										encodingMask |= 1L << shift;
									}
									shift++;
									encodingMaskRequired = true;
								}
								else if (field.IsBitArray()) {
									var fieldValues = field.GetBits();
									foreach (var fieldValue in fieldValues) {
										if ((bool)fieldValue) {
											encodingMask |= 1L << shift;
										}
										shift++;
										encodingMaskRequired = true;
									}
								}
								startBitIndex++;
							}
							break;
						}
					case OpcEncodingMaskKind.Auto: {
							for (int index = 0; index < this._fieldContainers.Length; index++) {
								var field = this._fieldContainers[index];
								if (!field.IsOptional())
									continue;
								// Only optional fields take part, and a bit is set when the field
								// holds a value. For switch bits 0 and 2 where only the second
								// field has a value, the mask is 4.
								int bitNumber = field.GetSwitchBit();
								if (bitNumber != -1) {
									if (field.HasValue()) {
										encodingMask |= 1L << bitNumber;
									}
									encodingMaskRequired = true;
								}
							}
							break;
						}
				}
				if (encodingMaskRequired) {
					return encodingMask;
				}
				return null;
			}
			/// <summary>
			/// Writes the encoding mask of this OPC data.
			/// </summary>
			/// <param name="encoder">The encoder used to write the encoding mask.</param>
			/// <returns>The encoding mask of the OPC data.</returns>
			private long EncodeEncodingMask(IEncoder encoder, out int startBitIndex)
			{
				long? encodingMask = this.ComputeEncodingMask(out startBitIndex);
				// The mask is written only when one is required; otherwise 0 is returned.
				if (encodingMask != null) {
					int encodingMaskByteSize = 0;
					if (this.GetTypeInfo2() is ReflectedDataType info) {
						encodingMaskByteSize = info.GetByteSize();
					}
					else {
						encodingMaskByteSize = this.GetTypeInfo2().EncodingMask.Size;
					}
					//  Set Default in case no size is set
					if (encodingMaskByteSize == -1) {
						encodingMaskByteSize = 4;
					}
					if (encodingMaskByteSize == 1) {
						// Casts truncate the mask to the configured width.
						encoder.WriteByte(ResourceStringCache.Lookup(414777664), (byte)encodingMask.Value);
					}
					else if (encodingMaskByteSize == 2) {
						encoder.WriteInt16(ResourceStringCache.Lookup(414777664), (short)encodingMask.Value);
					}
					else if (encodingMaskByteSize <= 4) {
						encoder.WriteInt32(ResourceStringCache.Lookup(414777664), (int)encodingMask.Value);
					}
					else if (encodingMaskByteSize <= 8) {
						encoder.WriteInt64(ResourceStringCache.Lookup(414777664), encodingMask.Value);
					}
				}
				return encodingMask.GetValueOrDefault();
			}
			/// <summary>
			/// Encodes the content of this OPC data instance.
			/// </summary>
			private void EncodeFields(IEncoder encoder)
			{
				bool ensureFieldLength = EncoderExtensions.IsBinary(encoder);
				int contentLength = EncoderExtensions.GetPosition(encoder);

				List<Bit> aggregatedMaskFieldValues = new List<Bit>();

				//  Encode encoding mask
				int startIndex;
				long encodingMask = this.EncodeEncodingMask(encoder, out startIndex);

				for (int fieldIndex = startIndex; fieldIndex < this._fieldContainers.Length; fieldIndex++) {
					StructureField fieldContainer = this._fieldContainers[fieldIndex];
					try {
						//  Aggregate bit fields
						if (ensureFieldLength) {
							OpcData.DynamicStructure.AggregateMaskBits(encoder, fieldContainer, aggregatedMaskFieldValues);
							// Bit fields are deferred the same way as in DecodeFields.
							if (aggregatedMaskFieldValues.Count > 0)
								continue;
						}
						if (fieldIndex > 0 || fieldContainer.GetSwitchBit() != -1) {
							fieldContainer.ResolveFieldsFrom(this._fieldContainers, encodingMask, fieldIndex);
						}
						if (fieldContainer.IsActive()) {
							if (ensureFieldLength && contentLength != -1 && fieldContainer.GetMaskBitIndex() != -1) {
								OpcData.DynamicStructure.WritePadding(encoder, fieldContainer, contentLength + fieldContainer.GetMaskBitIndex());
								this.EncodeField(encoder, fieldContainer);
							}
							else {
								this.EncodeField(encoder, fieldContainer);
							}
						}
					}
					catch (Exception exception) {
						encoder.Fail(fieldContainer.GetName(), fieldContainer.GetClrType(), null, null, null, null, null, null, exception);
						throw;
					}
				}
				if (ensureFieldLength && aggregatedMaskFieldValues.Count > 0) {
					OpcData.DynamicStructure.FlushMaskBits(encoder, aggregatedMaskFieldValues);
				}
			}
			/// <summary>
			/// Encodes a field value.
			/// </summary>
			private void EncodeField(IEncoder encoder, StructureField fieldContainer)
			{
				fieldContainer.ResolveDynamicType(encoder);
				var length = fieldContainer.GetLength();
				var encodingType = fieldContainer.GetWireType();
				var actualType = fieldContainer.GetClrType();
				var value = fieldContainer.GetFieldValue();
				// Built-in types are unwrapped from Variant unless the field itself is typed as
				// Variant.
				if (UaTypeConverter.IsBuiltInType(encodingType)) {
					value = ValueConversions.AsValue<object>(value);
					if (value is Variant) {
						var variantValue = (Variant)value;
						if (actualType != typeof(Variant)) {
							value = variantValue.Value;
						}
					}
				}
				//  -1: Scalar
				if (length == -1L) {
					global::EncoderExtensions.WriteObject(encoder, fieldContainer.GetName(), value, actualType);
				}
				else {
					encodingType = UaTypeConverter.UnwrapElementType(encodingType);
					actualType = UaTypeConverter.UnwrapElementType(actualType);
					global::EncoderExtensions.WriteArrayElements(encoder, fieldContainer.GetName(), value, actualType, encodingType, length);
				}
			}
		}
	}
}
