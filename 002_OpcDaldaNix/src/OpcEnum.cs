using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Defines a enumerated type.
    /// </summary>
    public class OpcEnum : IOpcDataTypeBuilder
    {
        #region Fields

        /// <summary>
        /// Holds the normalized fields from CreateFields, each with a final value.
        /// </summary>
        private readonly IEnumerable<OpcEnumField> fields;

        #endregion

        #region Constructors

        private OpcEnum(OpcEnumType type, OpcNodeId id, OpcName name, IEnumerable<OpcEnumField> fields)
        {
            name.ThrowIfNull(nameof(name));
            fields.ThrowIfNull(nameof(fields), true);

            // None is treated as Values, so Type is never None.
            Type = type == OpcEnumType.None ? OpcEnumType.Values : type;
            Id = id;
            Name = name;
            // Field values are fixed here, once, so later reads never change the numbering.
            this.fields = CreateFields(fields);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the id of this enumeration type.
        /// </summary>
        public OpcNodeId Id { get; }

        /// <summary>
        /// Gets the name of this enumeration type.
        /// </summary>
        public OpcName Name { get; }

        /// <summary>
        /// Gets the type of the enumeration, i.e. whether the fields define a textual or a
        /// numerical representation.
        /// </summary>
        public OpcEnumType Type { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Defines a enumerated string type, i.e. a type where the enum has no value and the
        /// underlying type is string.
        /// </summary>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineStrings(OpcName name, params OpcEnumField[] fields)
        {
            return new OpcEnum(OpcEnumType.Strings, OpcNodeId.Null, name, fields);
        }

        /// <summary>
        /// Defines a enumerated string type, i.e. a type where the enum has no value and the
        /// underlying type is string.
        /// </summary>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineStrings(OpcName name, IEnumerable<OpcEnumField> fields)
        {
            return new OpcEnum(OpcEnumType.Strings, OpcNodeId.Null, name, fields);
        }

        /// <summary>
        /// Defines a enumerated numeric type.
        /// </summary>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineValues(OpcName name, params OpcEnumField[] fields)
        {
            return new OpcEnum(OpcEnumType.Values, OpcNodeId.Null, name, fields);
        }

        /// <summary>
        /// Defines a enumerated numeric type.
        /// </summary>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineValues(OpcName name, IEnumerable<OpcEnumField> fields)
        {
            return new OpcEnum(OpcEnumType.Values, OpcNodeId.Null, name, fields);
        }

        /// <summary>
        /// Defines a enumerated string type, i.e. a type where the enum has no value and the
        /// underlying type is string.
        /// </summary>
        /// <param name="id">The id of the enum type to define.</param>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineStrings(OpcNodeId id, OpcName name, params OpcEnumField[] fields)
        {
            return new OpcEnum(OpcEnumType.Strings, id, name, fields);
        }

        /// <summary>
        /// Defines a enumerated string type, i.e. a type where the enum has no value and the
        /// underlying type is string.
        /// </summary>
        /// <param name="id">The id of the enum type to define.</param>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineStrings(OpcNodeId id, OpcName name, IEnumerable<OpcEnumField> fields)
        {
            return new OpcEnum(OpcEnumType.Strings, id, name, fields);
        }

        /// <summary>
        /// Defines a enumerated numeric type.
        /// </summary>
        /// <param name="id">The id of the enum type to define.</param>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineValues(OpcNodeId id, OpcName name, params OpcEnumField[] fields)
        {
            return new OpcEnum(OpcEnumType.Values, id, name, fields);
        }

        /// <summary>
        /// Defines a enumerated numeric type.
        /// </summary>
        /// <param name="id">The id of the enum type to define.</param>
        /// <param name="name">The name of the enum type to define.</param>
        /// <param name="fields">The enum fields to define.</param>
        /// <returns>
        /// An <see cref="OpcEnum"/> instance that represents the specified enum type.
        /// </returns>
        public static OpcEnum DefineValues(OpcNodeId id, OpcName name, IEnumerable<OpcEnumField> fields)
        {
            return new OpcEnum(OpcEnumType.Values, id, name, fields);
        }

        /// <summary>
        /// Returns all values from an enumeration.
        /// </summary>
        /// <typeparam name="T">The type of enumeration.</typeparam>
        /// <returns>
        /// The array of value from the enumeration of type <see cref="OpcEnum"/>.
        /// </returns>
        public static OpcEnumValue[] GetValues<T>()
        {
            return GetValues(typeof(T));
        }

        /// <summary>
        /// Returns all values from an enumeration.
        /// </summary>
        /// <param name="enumType">The type of enumeration.</param>
        /// <returns>
        /// The array of value from the enumeration of type <see cref="OpcEnum"/>.
        /// </returns>
        public static OpcEnumValue[] GetValues(Type enumType)
        {
            enumType.ThrowIfNull(nameof(enumType));

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Type is not an enumeration type.");
            }

            // Only CLR enum types are accepted.
            return OpcDataTypes.GetEnumValues(enumType).Select(value => new OpcEnumValue(value)).ToArray();
        }

        /// <summary>
        /// Creates an instance of <see cref="IOpcDataTypeInfo"/> for the
        /// enum.
        /// </summary>
        /// <param name="context">
        /// The context of the session.
        /// </param>
        /// <param name="typeId">
        /// The id for the enum to create.
        /// </param>
        /// <returns>
        /// The data type info that provides information about the enum.
        /// </returns>
        public IOpcDataTypeInfo CreateTypeInfo(OpcContext context, OpcNodeId typeId)
        {
            // The resulting type carries no encodings and auto encoding mask. Its members are
            // produced through the callback only when requested.
            context.ThrowIfNull(nameof(context));
            typeId.ThrowIfNull(nameof(typeId));

            return new OpcDynamicDataType(OpcDataTypeSystem.EnumType, typeId, Name, OpcEncoding.Empty(), OpcEncodingMask.DefaultAuto, type =>
            {
                return CreateMembers(type);
            })
            {
                // Marks the dynamic type as an enum of this definition's kind, with Enum as its
                // CLR underlying type.
                IsEnum = true,
                EnumType = Type,
                UnderlyingType = typeof(Enum),
            };
        }

        /// <summary>
        /// Retrieves the names of the fields.
        /// </summary>
        /// <returns>
        /// An array of the field names.
        /// </returns>
        public string[] GetNames()
        {
            return fields.Select(field => field.Name).ToArray();
        }

        /// <summary>
        /// Retrieves the enum fields.
        /// </summary>
        /// <returns>
        /// An array of the enum fields.
        /// </returns>
        public OpcEnumField[] GetFields()
        {
            return fields.ToArray();
        }

        /// <summary>
        /// Retrieves the enum field values.
        /// </summary>
        /// <returns>
        /// An array of the enum field values.
        /// </returns>
        public long[] GetValues()
        {
            return fields.Select(field => field.Value).ToArray();
        }

        /// <summary>
        /// A field without an explicit value takes the previous value plus one, starting at 0. For
        /// example, A, B=5, C gives A=0, B=5, C=6.
        /// </summary>
        private static OpcEnumField[] CreateFields(IEnumerable<OpcEnumField> fields)
        {
            var value = 0L;
            var values = new List<OpcEnumField>();

            foreach (var field in fields)
            {
                if (field.HasValue)
                {
                    // An explicit value resets the counter. Values are not checked for uniqueness,
                    // so A=1, B, C=1 gives 1, 2, 1.
                    value = field.Value;
                }

                values.Add(new OpcEnumField(field.Name, value++, field.Description));
            }

            return values.ToArray();
        }

        /// <summary>
        /// Each field becomes a value-carrying member whose declaring and reflected type are both
        /// the dynamic type.
        /// </summary>
        private IEnumerable<OpcDynamicDataTypeMember> CreateMembers(OpcDynamicDataType type)
        {
            var fieldType = OpcDataTypeSystem.EnumFieldType;

            foreach (var field in fields)
            {
                yield return new OpcDynamicDataTypeMember(type, type, fieldType, field.Name)
                {
                    Description = field.Description,
                    SupportsValue = true,
                    Value = field.Value
                };
            }
        }

        #endregion
    }
}
