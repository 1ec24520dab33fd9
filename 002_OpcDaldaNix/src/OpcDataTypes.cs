/*
 * Maps between CLR types, values, OpcDataType members and OPC UA data type node ids, and derives
 * the value rank, array dimensions, default value and enum strings or values that a variable
 * needs. GetNodeId(Type) resolves ids through converters. GetDataType and GetUnderlyingType
 * compare ids against the static aliases declared first, so an alias missing from one mapping does
 * not round-trip. Enum metadata is built from EnumEntry objects that CreateEnumEntries produces.
 * GroupEnumEntries merges members that share a value for the strings form, and ResolveFlagNames
 * fills missing descriptions from flag combinations for the values form.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Opc.Ua;

    public static partial class OpcDataTypes
    {
        /// <summary>
        /// Aliases of the Opc.Ua DataTypeIds held as OpcNodeId; the mapping methods below compare
        /// against these, so this set bounds what GetDataType and GetNodeId(OpcDataType) can
        /// recognise.
        /// </summary>
        public static readonly OpcNodeId Boolean = DataTypeIds.Boolean;
        public static readonly OpcNodeId SByte = DataTypeIds.SByte;
        public static readonly OpcNodeId Byte = DataTypeIds.Byte;
        public static readonly OpcNodeId Int16 = DataTypeIds.Int16;
        public static readonly OpcNodeId UInt16 = DataTypeIds.UInt16;
        public static readonly OpcNodeId Int32 = DataTypeIds.Int32;
        public static readonly OpcNodeId UInt32 = DataTypeIds.UInt32;
        public static readonly OpcNodeId Int64 = DataTypeIds.Int64;
        public static readonly OpcNodeId UInt64 = DataTypeIds.UInt64;
        public static readonly OpcNodeId Float = DataTypeIds.Float;
        public static readonly OpcNodeId Double = DataTypeIds.Double;
        public static readonly OpcNodeId String = DataTypeIds.String;
        public static readonly OpcNodeId DateTime = DataTypeIds.DateTime;
        public static readonly OpcNodeId Guid = DataTypeIds.Guid;
        public static readonly OpcNodeId ByteString = DataTypeIds.ByteString;
        public static readonly OpcNodeId XmlElement = DataTypeIds.XmlElement;
        public static readonly OpcNodeId NodeId = DataTypeIds.NodeId;
        public static readonly OpcNodeId ExpandedNodeId = DataTypeIds.ExpandedNodeId;
        /// <summary>
        /// Named Status but bound to StatusCode; GetDataType maps it to OpcDataType.Status and
        /// GetUnderlyingType to OpcStatus.
        /// </summary>
        public static readonly OpcNodeId Status = DataTypeIds.StatusCode;
        public static readonly OpcNodeId QualifiedName = DataTypeIds.QualifiedName;
        public static readonly OpcNodeId LocalizedText = DataTypeIds.LocalizedText;
        /// <summary>
        /// Named Value but bound to the DataValue id, the same id the variable node's write
        /// override checks before wrapping values in OpcValue.
        /// </summary>
        public static readonly OpcNodeId Value = DataTypeIds.DataValue;
        public static readonly OpcNodeId DiagnosticInfo = DataTypeIds.DiagnosticInfo;
        public static readonly OpcNodeId Number = DataTypeIds.Number;
        public static readonly OpcNodeId Integer = DataTypeIds.Integer;
        public static readonly OpcNodeId UInteger = DataTypeIds.UInteger;
        public static readonly OpcNodeId Enumeration = DataTypeIds.Enumeration;
        /// <summary>
        /// These two have no OpcDataType counterpart here, so GetDataType returns Object for them
        /// and GetUnderlyingType falls through to the reflected-type lookup.
        /// </summary>
        public static readonly OpcNodeId EngineeringUnitInfo = DataTypeIds.EUInformation;
        public static readonly OpcNodeId ValueRange = DataTypeIds.Range;

        #region Node ID

        public static OpcNodeId GetNodeId<T>() => OpcDataTypes.GetNodeId(typeof(T));

        /// <summary>
        /// A by-ref wrapper is removed before the array element, so ref Int32[] resolves like
        /// Int32; only one array level is removed, so Int32[][] is looked up as Int32[].
        /// </summary>
        public static OpcNodeId GetNodeId(Type type)
        {
            if (type == null) return OpcNodeId.Null;
            if (type.IsByRef) type = type.GetElementType();
            if (type.IsArray) type = type.GetElementType();

            // Object maps to BaseDataType instead of going through the converters below.
            if (type == typeof(Object))
            {
                return DataTypeIds.BaseDataType;
            }

            // Byte and ByteString are answered before the converter chain; since the array element
            // was stripped above, Byte[] also yields the Byte id, not ByteString.
            if (type == typeof(Byte))
            {
                return OpcDataTypes.Byte;
            }

            if (type == typeof(ByteString))
            {
                return OpcDataTypes.ByteString;
            }

            // The converter's own table is tried first, then ids cached for reflected data types,
            // and finally the stack's id for the type's UA counterpart; the first non-null result
            // wins.
            return (UaTypeConverter.GetDataTypeId(type) ??
                    (ReflectedDataType.GetCachedNodeId(type) ??
                     Opc.Ua.TypeInfo.GetDataTypeId(UaTypeConverter.ToUaType(type))));
        }

        /// <summary>
        /// Uses the runtime type, so a boxed Int32 yields the Int32 id; null yields OpcNodeId.Null.
        /// </summary>
        public static OpcNodeId GetNodeId(Object value)
        {
            var type = default(Type);

            if (value != null)
            {
                type = value.GetType();
            }

            if (type == null) return OpcNodeId.Null;

            return OpcDataTypes.GetNodeId(type);
        }

        /// <summary>
        /// Members with no alias here, such as Object and Null, fall through to OpcNodeId.Null.
        /// </summary>
        public static OpcNodeId GetNodeId(OpcDataType type)
        {
            if (type == OpcDataType.Boolean) return OpcDataTypes.Boolean;

            if (type == OpcDataType.Byte) return OpcDataTypes.Byte;

            if (type == OpcDataType.ByteString) return OpcDataTypes.ByteString;

            if (type == OpcDataType.Value) return OpcDataTypes.Value;

            if (type == OpcDataType.DateTime) return OpcDataTypes.DateTime;

            if (type == OpcDataType.DiagnosticInfo) return OpcDataTypes.DiagnosticInfo;

            if (type == OpcDataType.Double) return OpcDataTypes.Double;

            if (type == OpcDataType.Enumeration) return OpcDataTypes.Enumeration;

            if (type == OpcDataType.ExpandedNodeId) return OpcDataTypes.ExpandedNodeId;

            if (type == OpcDataType.Float) return OpcDataTypes.Float;

            if (type == OpcDataType.Guid) return OpcDataTypes.Guid;

            if (type == OpcDataType.Int16) return OpcDataTypes.Int16;

            if (type == OpcDataType.Int32) return OpcDataTypes.Int32;

            if (type == OpcDataType.Int64) return OpcDataTypes.Int64;

            if (type == OpcDataType.Integer) return OpcDataTypes.Integer;

            if (type == OpcDataType.LocalizedText) return OpcDataTypes.LocalizedText;

            if (type == OpcDataType.NodeId) return OpcDataTypes.NodeId;

            if (type == OpcDataType.Number) return OpcDataTypes.Number;

            if (type == OpcDataType.QualifiedName) return OpcDataTypes.QualifiedName;

            if (type == OpcDataType.SByte) return OpcDataTypes.SByte;

            if (type == OpcDataType.Status) return OpcDataTypes.Status;

            if (type == OpcDataType.String) return OpcDataTypes.String;

            if (type == OpcDataType.UInt16) return OpcDataTypes.UInt16;

            if (type == OpcDataType.UInt32) return OpcDataTypes.UInt32;

            if (type == OpcDataType.UInt64) return OpcDataTypes.UInt64;

            if (type == OpcDataType.UInteger) return OpcDataTypes.UInteger;

            if (type == OpcDataType.XmlElement) return OpcDataTypes.XmlElement;

            return OpcNodeId.Null;

        }

        #endregion

        #region Node Info

        internal static LocalizedText[] GetEnumStrings<T>() => OpcDataTypes.GetEnumStrings(typeof(T));

        /// <summary>
        /// Members sharing a numeric value merge into one space-joined name and negative values are
        /// dropped: for A = 0, B = 1, C = 1, D = -1 the result is "A", "B C" (names in the order
        /// the entries are produced), ordered by value.
        /// </summary>
        internal static LocalizedText[] GetEnumStrings(Type o) =>
            OpcDataTypes.GroupEnumEntries(OpcDataTypes.CreateEnumEntries(o)).
                Where(x => x.GetNumericValue() >= 0).
                Select(x => new LocalizedText(x.GetName())).
                ToArray();

        internal static EnumValueType[] GetEnumValues<T>() => OpcDataTypes.GetEnumValues(typeof(T));

        /// <summary>
        /// One EnumValueType per entry without merging duplicates; missing descriptions are filled
        /// by ResolveFlagNames and the value goes through Convert.ToInt64.
        /// </summary>
        internal static EnumValueType[] GetEnumValues(Type o) =>
            OpcDataTypes.ResolveFlagNames(OpcDataTypes.CreateEnumEntries(o)).
                Select(x =>
                    new EnumValueType()
                    {
                        DisplayName = new LocalizedText(x.GetName()),
                        Description = (LocalizedText)x.GetDescription(),
                        Value = x.GetNumericValue()
                    }).
                ToArray();

        /// <summary>
        /// Gives each entry lacking a description the names of the other non-zero entries whose
        /// bits all lie within its value. With Read = 1, Write = 2, ReadWrite = 3, ReadWrite gets
        /// "Read | Write", while Read keeps a null description because neither other value fits in
        /// 1. The array is materialised once so the descriptions set here are the ones returned.
        /// </summary>
        private static IEnumerable<EnumEntry> ResolveFlagNames(IEnumerable<EnumEntry> o)
        {
            var n = default(String);
            var array = o.ToArray();

            foreach (var definition in array)
            {
                // Entries that already carry a description keep it.
                if (definition.GetDescription() != null) continue;

                n = definition.GetDescription();

                var flags = definition.GetNumericValue();

                // A zero-valued entry has no bits to name, so its description stays null.
                if (flags == 0) continue;

                foreach (var candidate in array)
                {
                    if (ReferenceEquals(candidate, definition)) continue;

                    var value = candidate.GetNumericValue();

                    // Zero-valued candidates would pass the subset test for any flags, so they are
                    // excluded; a candidate with exactly the same value, such as an alias, also
                    // matches.
                    if (value == 0 || (flags & value) != value) continue;

                    // The first match starts the text; later ones are appended with " | " in array
                    // order.
                    if (n == null)
                    {
                        n = candidate.GetName();

                        continue;
                    }

                    n += " | " + candidate.GetName();
                }

                // Entries with no matching candidate are set to null.
                definition.SetDescription(n);
            }

            return array;
        }

        /// <summary>
        /// Creates the entries of the enumeration's members, chosen by the member origins that its
        /// <see cref="OpcEnumAttribute"/> names (sequential when it names none).
        /// </summary>
        private static IEnumerable<EnumEntry> CreateEnumEntries(Type enumType) =>
            OpcDataTypes.GetFields(enumType, enumType.GetAttribute<OpcEnumAttribute>()?.Members ?? OpcEnumMemberOrigins.Sequential);

        /// <summary>
        /// Sorts by numeric value, then groups by the boxed value so equal members merge into one
        /// entry whose name and description are the members' texts joined with spaces; groups come
        /// out in ascending value order.
        /// </summary>
        private static IEnumerable<EnumEntry> GroupEnumEntries(IEnumerable<EnumEntry> defintions) =>
            from d in defintions
            orderby d.GetNumericValue()
            group d by d.GetValueObject() into g
            let name = string.Join(" ", from d in g select d.GetName())
            let description = string.Join(" ", from d in g select d.GetDescription())
            let value = g.Key
            select new EnumEntry(name, description, value);

        /// <summary>
        /// One enum member; the description is the only mutable part so ResolveFlagNames can fill
        /// it after creation.
        /// </summary>
        public sealed class EnumEntry
        {
            private String description;
            private readonly String name;
            private readonly Object value;

            public EnumEntry(String name, String description, Object value)
            {
                this.name = name;
                this.SetDescription(description);
                this.value = value;
            }

            public String GetDescription() => this.description;

            public void SetDescription(String value) => this.description = value;

            public String GetName() => this.name;

            public Object GetValueObject() => this.value;

            /// <summary>
            /// An unsigned value above Int64.MaxValue makes Convert.ToInt64 throw
            /// OverflowException.
            /// </summary>
            public Int64 GetNumericValue() => Convert.ToInt64(this.GetValueObject());
        }

        #endregion

        #region Data Type

        public static OpcDataType GetDataType<T>() => OpcDataTypes.GetDataType(typeof(T));

        /// <summary>
        /// Resolves the node id with GetNodeId, looks up the stack's built-in type for it and casts
        /// that numerically to OpcDataType; a null type gives Null.
        /// </summary>
        public static OpcDataType GetDataType(Type type)
        {
            if (type == null) return OpcDataType.Null;

            return (OpcDataType)Opc.Ua.TypeInfo.GetBuiltInType(((IOpcContainer<Opc.Ua.NodeId>)OpcDataTypes.GetNodeId(type))?.Content);
        }

        /// <summary>
        /// Null or empty ids give Null; a non-null id that matches no alias, such as
        /// EngineeringUnitInfo or a custom structure, gives Object.
        /// </summary>
        public static OpcDataType GetDataType(OpcNodeId nodeId)
        {
            if (OpcNodeId.IsNullOrEmpty(nodeId)) return OpcDataType.Null;

            if (nodeId == OpcDataTypes.Boolean) return OpcDataType.Boolean;

            if (nodeId == OpcDataTypes.Byte) return OpcDataType.Byte;

            if (nodeId == OpcDataTypes.ByteString) return OpcDataType.ByteString;

            if (nodeId == OpcDataTypes.Value) return OpcDataType.Value;

            if (nodeId == OpcDataTypes.DateTime) return OpcDataType.DateTime;

            if (nodeId == OpcDataTypes.DiagnosticInfo) return OpcDataType.DiagnosticInfo;

            if (nodeId == OpcDataTypes.Double) return OpcDataType.Double;

            if (nodeId == OpcDataTypes.Enumeration) return OpcDataType.Enumeration;

            if (nodeId == OpcDataTypes.ExpandedNodeId) return OpcDataType.ExpandedNodeId;

            if (nodeId == OpcDataTypes.Float) return OpcDataType.Float;

            if (nodeId == OpcDataTypes.Guid) return OpcDataType.Guid;

            if (nodeId == OpcDataTypes.Int16) return OpcDataType.Int16;

            if (nodeId == OpcDataTypes.Int32) return OpcDataType.Int32;

            if (nodeId == OpcDataTypes.Int64) return OpcDataType.Int64;

            if (nodeId == OpcDataTypes.Integer) return OpcDataType.Integer;

            if (nodeId == OpcDataTypes.LocalizedText) return OpcDataType.LocalizedText;

            if (nodeId == OpcDataTypes.NodeId) return OpcDataType.NodeId;

            if (nodeId == OpcDataTypes.Number) return OpcDataType.Number;

            if (nodeId == OpcDataTypes.QualifiedName) return OpcDataType.QualifiedName;

            if (nodeId == OpcDataTypes.SByte) return OpcDataType.SByte;

            if (nodeId == OpcDataTypes.Status) return OpcDataType.Status;

            if (nodeId == OpcDataTypes.String) return OpcDataType.String;

            if (nodeId == OpcDataTypes.UInt16) return OpcDataType.UInt16;

            if (nodeId == OpcDataTypes.UInt32) return OpcDataType.UInt32;

            if (nodeId == OpcDataTypes.UInt64) return OpcDataType.UInt64;

            if (nodeId == OpcDataTypes.UInteger) return OpcDataType.UInteger;

            if (nodeId == OpcDataTypes.XmlElement) return OpcDataType.XmlElement;

            if (!nodeId.IsNull) return OpcDataType.Object;

            return OpcDataType.Null;
        }

        #endregion

        #region Underlying Data Type

        /// <summary>
        /// Members with no alias (Object, Null) become OpcNodeId.Null and so return null.
        /// </summary>
        public static Type GetUnderlyingType(OpcDataType type) =>
            OpcDataTypes.GetUnderlyingType(OpcDataTypes.GetNodeId(type));

        /// <summary>
        /// Abstract ids resolve to concrete types: Integer to Int64, UInteger to UInt64, Number to
        /// Double, Enumeration to Enum, and ExpandedNodeId shares OpcNodeId with NodeId. Other ids
        /// are looked up among reflected data types and otherwise give Object; null or empty ids
        /// give null.
        /// </summary>
        public static Type GetUnderlyingType(OpcNodeId nodeId)
        {
            if (OpcNodeId.IsNullOrEmpty(nodeId)) return null;

            // Boolean
            if (nodeId == OpcDataTypes.Boolean)
            {
                return typeof(Boolean);
            }

            // Byte
            if (nodeId == OpcDataTypes.Byte)
            {
                return typeof(Byte);
            }
            
            // Byte[]
            if (nodeId == OpcDataTypes.ByteString)
            {
                return typeof(ByteString);
            }
            
            if (nodeId == OpcDataTypes.Value)
            {
                return typeof(OpcValue);
            }
            
            // DateTime
            if (nodeId == OpcDataTypes.DateTime)
            {
                return typeof(DateTime);
            }
            
            // Double
            if (nodeId == OpcDataTypes.Double)
            {
                return typeof(Double);
            }
            
            // Enumeration
            if (nodeId == OpcDataTypes.Enumeration)
            {
                return typeof(Enum);
            }

            // ExpandedNodeId
            if (nodeId == OpcDataTypes.ExpandedNodeId)
            {
                return typeof(OpcNodeId);
            }
            
            // Float
            if (nodeId == OpcDataTypes.Float)
            {
                return typeof(Single);
            }
            
            // Guid
            if (nodeId == OpcDataTypes.Guid)
            {
                return typeof(Guid);
            }
            
            // Int16
            if (nodeId == OpcDataTypes.Int16)
            {
                return typeof(Int16);
            }
            
            // Int32
            if (nodeId == OpcDataTypes.Int32)
            {
                return typeof(Int32);
            }
            
            // Int64 / Integer
            if (nodeId == OpcDataTypes.Int64 || nodeId == OpcDataTypes.Integer)
            {
                return typeof(Int64);
            }
            
            // LocalizedText
            if (nodeId == OpcDataTypes.LocalizedText)
            {
                return typeof(OpcText);
            }
            
            // NodeId
            if (nodeId == OpcDataTypes.NodeId)
            {
                return typeof(OpcNodeId);
            }
            
            // Number
            if (nodeId == OpcDataTypes.Number)
            {
                return typeof(Double);
            }
            
            // QualifiedName
            if (nodeId == OpcDataTypes.QualifiedName)
            {
                return typeof(OpcName);
            }
            
            // SByte
            if (nodeId == OpcDataTypes.SByte)
            {
                return typeof(SByte);
            }
            
            // Status
            if (nodeId == OpcDataTypes.Status)
            {
                return typeof(OpcStatus);
            }
            
            // String
            if (nodeId == OpcDataTypes.String)
            {
                return typeof(String);
            }
            
            // UInt16
            if (nodeId == OpcDataTypes.UInt16)
            {
                return typeof(UInt16);
            }
            
            // UInt32
            if (nodeId == OpcDataTypes.UInt32)
            {
                return typeof(UInt32);
            }
            
            // UInt64 / UInteger
            if (nodeId == OpcDataTypes.UInt64 || nodeId == OpcDataTypes.UInteger)
            {
                return typeof(UInt64);
            }
            
            // XmlElement
            if (nodeId == OpcDataTypes.XmlElement)
            {
                return typeof(System.Xml.XmlElement);
            }

            var info = ReflectedDataType.FindByNodeId(nodeId);

            return info?.UnderlyingType ?? typeof(Object);
        }

        #endregion

        #region Array Type

        /// <summary>
        /// default(T) is null for reference types, so array types take the type-only branch; for
        /// value types the default instance is inspected.
        /// </summary>
        public static OpcArrayDimensions GetArrayDimensions<T>() =>
            OpcDataTypes.GetArrayDimensions<T>(default(T));

        /// <summary>
        /// An array instance gives its real lengths, e.g. new Int32[2, 3] gives {2, 3}. Otherwise
        /// only the rank is known from the type: a null Int32[,] gives a zero-filled {0, 0}, and a
        /// non-array gives the default OpcArrayDimensions.
        /// </summary>
        public static OpcArrayDimensions GetArrayDimensions<T>(T value)
        {
            var result = default(OpcArrayDimensions);

            if (value is Array array)
            {
                var dimensions = new UInt32[array.Rank];

                for (var i = 0; i < dimensions.Length; i++)
                {
                    dimensions[i] = (UInt32)array.GetLength(i);
                }

                result = new OpcArrayDimensions(dimensions);

                return result;
            }

            var type = value?.GetType();

            if (type == null) type = typeof(T);

            if (type.IsByRef) type = type.GetElementType();

            if (type.IsArray) result = new OpcArrayDimensions(new UInt32[type.GetArrayRank()]);

            return result;
        }

        public static OpcArrayDimensions GetArrayDimensions(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            var result = default(OpcArrayDimensions);

            if (type.IsByRef) type = type.GetElementType();

            if (type.IsArray) result = new OpcArrayDimensions(new UInt32[type.GetArrayRank()]);

            return result;
        }

        /// <summary>
        /// When a value is given, the type is only null-checked and the value's runtime type
        /// decides the result.
        /// </summary>
        public static OpcArrayDimensions GetArrayDimensions(Type type, Object value)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            if (value == null) return OpcDataTypes.GetArrayDimensions(type);

            return OpcDataTypes.GetArrayDimensions<Object>(value);
        }

        #endregion

        #region Default Type

        public static T GetDefaultValue<T>() => OpcDataTypes.GetDefaultValue(default(T));

        /// <summary>
        /// Asks the stack for the default of T's data type id at the rank derived from the value. A
        /// default that is a T goes through ValueConversions.AsObject. The converted form is
        /// returned if it is still a T, or if it is null and T is a reference type; otherwise the
        /// unconverted default is kept. A default that is not a T yields default(T).
        /// </summary>
        public static T GetDefaultValue<T>(T value)
        {
            var dataTypeId = OpcDataTypes.GetNodeId(typeof(T));
            var valueRank = OpcDataTypes.GetValueRank(value);

            var defaultValue = Opc.Ua.TypeInfo.GetDefaultValue(((IOpcContainer<Opc.Ua.NodeId>)dataTypeId)?.Content, valueRank);

            if (defaultValue is T)
            {
                var typedValue = (T)defaultValue;
                var convertValue = ValueConversions.AsObject(typedValue);

                if (convertValue == null && !typeof(T).IsValueType) return (T)convertValue;

                if (convertValue is T) return (T)convertValue;

                return typedValue;
            }

            return default(T);
        }

        #endregion

        #region Value Rank

        public static Int32 GetValueRank<T>() => OpcDataTypes.GetValueRank(typeof(T));

        /// <summary>
        /// A non-null value decides the rank; T only matters when the value is null.
        /// </summary>
        public static Int32 GetValueRank<T>(T value) => OpcDataTypes.GetValueRank(typeof(T), value);

        public static Int32 GetValueRank(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            return OpcDataTypes.GetValueRank(type, null);
        }

        /// <summary>
        /// Byte[] counts as one-dimensional and ByteString as scalar, checked before the stack's
        /// generic rules; ByteString[] is one-dimensional. A null value falls back to the declared
        /// type.
        /// </summary>
        public static Int32 GetValueRank(Type type, Object value)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            var rank = ValueRanks.Scalar;

            if (value == null)
            {
                if (type.IsByRef) type = type.GetElementType();

                if (type == typeof(Byte[]))
                {
                    rank = ValueRanks.OneDimension;
                }
                else if (type == typeof(ByteString))
                {
                    rank = ValueRanks.Scalar;
                }
                else if (type == typeof(ByteString[]))
                {
                    rank = ValueRanks.OneDimension;
                }
                else
                {
                    rank = Opc.Ua.TypeInfo.GetValueRank(UaTypeConverter.ToUaType(type));
                }
            }
            else if (value is Byte[])
            {
                rank = ValueRanks.OneDimension;
            }
            else if (value is ByteString)
            {
                rank = ValueRanks.Scalar;
            }
            else if (value is ByteString[])
            {
                rank = ValueRanks.OneDimension;
            }
            else
            {
                // The value is converted by ValueConversions.AsValue first, so the stack ranks the
                // converted form.
                rank = Opc.Ua.TypeInfo.GetValueRank(ValueConversions.AsValue<Object>(value));
            }

            return rank;
        }

        #endregion
    }
}
