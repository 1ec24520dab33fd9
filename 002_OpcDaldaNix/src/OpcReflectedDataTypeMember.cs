/*
 * Describes one field of a reflected data type and reads or writes its value on an instance. The
 * outer class pairs a Slim, which holds per-member reflection data read lazily from attributes,
 * with the reflected, declaring and field types and a mapper. Slim builds getter and setter
 * delegates on first use and converts members typed as IOpcData<T> to and from their Value. The
 * outer GetValue and SetValue also unwrap or wrap values through the field type's ValueProperty,
 * element by element for arrays. Name, description, length, offset, switch and type are computed
 * on first access and cached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataTypeMember : IOpcDataFieldInfo
    {
        /// <summary>
        /// Shared source of the member's name, attribute data, switch and accessors; the outer
        /// properties forward to it.
        /// </summary>
        private readonly Slim slim;

        public OpcReflectedDataTypeMember(Slim slim, OpcReflectedDataType reflectedType, OpcReflectedDataType declaringType, IOpcDataTypeInfo fieldType, IOpcDataTypeMapper mapper)
        {
            Debug.Requires(slim, nameof(slim));

            this.slim = slim;

            this.ReflectedType = reflectedType;
            this.DeclaringType = declaringType;
            this.FieldType = fieldType;
            this.Mapper = mapper;
        }

        public OpcReflectedDataType DeclaringType { get; }

        IOpcDataTypeInfo IOpcDataFieldInfo.DeclaringType => this.DeclaringType;

        public string Description => this.slim.Description;

        public IOpcDataTypeInfo FieldType { get; }

        public bool IsEncodingBit => this.slim.IsEncodingBit;

        public bool IsEncodingMask => this.slim.IsEncodingMask;

        public bool IsOptional => this.slim.IsOptional;

        public OpcMemberLength Length => this.slim.Length;

        public IOpcDataTypeMapper Mapper { get; }

        public string Name => this.slim.Name;

        public int Offset => this.slim.Offset;

        public OpcReflectedDataType ReflectedType { get; }

        IOpcDataTypeInfo IOpcDataFieldInfo.ReflectedType => this.ReflectedType;

        public OpcMemberSwitch Switch => this.slim.Switch;

        public Type Type => this.slim.Type;

        /// <summary>
        /// Reads the raw member value through Slim. When the field type has a ValueProperty, that
        /// property's value is returned instead. For arrays, a new object array is built with each
        /// element unwrapped and null elements kept as null.
        /// </summary>
        public object GetValue(object instance)
        {
            var dataType = this.FieldType as OpcReflectedDataType;
            var dataValue = this.slim.GetValue(instance);
            var dataProperty = dataType?.ValueProperty;

            if (dataProperty != null)
            {
                if (dataValue is Array array)
                {
                    dataValue = array.Cast<object>()
                        .Select(element => element == null ? null : dataProperty.GetValue(element))
                        .ToArray();
                }
                else if (dataValue != null)
                {
                    dataValue = dataProperty.GetValue(dataValue);
                }
            }

            return dataValue;
        }

        public void SetValue(object instance, object value)
        {
            var dataType = this.FieldType as OpcReflectedDataType;
            var dataProperty = dataType?.ValueProperty;

            if (dataProperty != null)
            {
                // The current array is reused when its length equals the incoming one; otherwise a
                // new array of UnderlyingType is created. Each slot gets a fresh instance with its
                // ValueProperty set. If value is not an array, the current array is written back
                // unchanged.
                if (dataType.IsArray)
                {
                    var array = this.slim.GetValue(instance) as Array;

                    if (value is Array otherArray)
                    {
                        var underlyingType = dataType.UnderlyingType;

                        if (array == null || array.Length != otherArray.Length)
                        {
                            array = Array.CreateInstance(underlyingType, otherArray.Length);
                        }

                        for (var i = 0; i < otherArray.Length; i++)
                        {
                            var element = Activator.CreateInstance(underlyingType);

                            dataProperty.SetValue(element, otherArray.GetValue(i));
                            array.SetValue(element, i);
                        }
                    }

                    value = array;
                }
                else
                {
                    // The existing wrapper object is updated in place. Only when the member is
                    // null is a new one created with Activator.CreateInstance, which for a class
                    // requires a public parameterless constructor.
                    var dataValue = this.slim.GetValue(instance);

                    if (dataValue == null)
                    {
                        dataValue = Activator.CreateInstance(dataType.UnderlyingType);
                    }

                    dataProperty.SetValue(dataValue, value);

                    value = dataValue;
                }
            }

            this.slim.SetValue(instance, value);
        }

        /// <summary>
        /// Formats the member as a declaration: a member Count of type int? gives "System.Int32?
        /// Count;". Without an underlying type, the field type's own ToString is used.
        /// </summary>
        public override string ToString()
        {
            var typeOfMember = this.FieldType.UnderlyingType;

            if (typeOfMember == null)
            {
                return $"{this.FieldType} {this.Name};";
            }

            if (typeOfMember.IsNullable())
            {
                typeOfMember = Nullable.GetUnderlyingType(typeOfMember);
                return $"{typeOfMember}? {this.Name};";
            }
            else
            {
                return $"{typeOfMember} {this.Name};";
            }
        }

        /// <summary>
        /// Reflection data for one field or property. switchValue and switchBit are -1 unless a
        /// constructor supplies them.
        /// </summary>
        public class Slim
        {
            private readonly int switchBit;
            private readonly int switchValue;

            private string description;
            private int offset;
            private OpcMemberLength memberLength;
            private OpcMemberSwitch memberSwitch;
            private string name;
            private Type type;

            private Func<object, object> getter;
            private Action<object, object> setter;

            public Slim(MemberInfo member)
            {
                Debug.Requires(member, nameof(member));

                this.Member = member;

                this.switchBit = -1;
                this.switchValue = -1;
            }

            public Slim(MemberInfo member, int switchValue) : this(member)
            {
                this.switchValue = switchValue;
            }

            public Slim(MemberInfo member, int switchValue, int switchBit) : this(member, switchValue)
            {
                this.switchBit = switchBit;
            }

            public Type DeclaringType => this.Member.DeclaringType;

            public string Description
            {
                get
                {
                    // The OpcDataTypeMemberAttribute description wins over a DescriptionAttribute.
                    // When neither is present, the null result is not cached and the lookup
                    // repeats.
                    if (this.description == null)
                    {
                        var member = this.Member;
                        this.description = member.GetCustomAttribute<OpcDataTypeMemberAttribute>()?.Description;

                        if (this.description == null)
                        {
                            this.description = member.GetCustomAttribute<DescriptionAttribute>()?.Description;
                        }
                    }

                    return this.description;
                }
            }

            public OpcMemberLength Length
            {
                get
                {
                    // A member without the length attribute stays null and is looked up again on
                    // each access.
                    if (this.memberLength == null)
                    {
                        this.memberLength = this.Member.GetCustomAttribute<OpcDataTypeMemberLengthAttribute>()?.GetLength();
                    }

                    return this.memberLength;
                }
            }

            public bool IsEncodingBit { get; set; }

            public bool IsEncodingMask { get; set; }

            /// <summary>
            /// A member counts as optional exactly when a switch resolves for it.
            /// </summary>
            public bool IsOptional => this.Switch != null;

            public MemberInfo Member { get; }

            public Type MemberType
            {
                get
                {
                    // Only fields and properties have a type here; any other member kind yields
                    // null.
                    var member = this.Member;

                    if (member is FieldInfo @field)
                    {
                        return @field.FieldType;
                    }

                    if (member is PropertyInfo property)
                    {
                        return property.PropertyType;
                    }

                    return null;
                }
            }

            public string Name
            {
                get
                {
                    if (this.name == null)
                    {
                        var member = this.Member;
                        // The attribute's Name overrides the CLR member name, so the name used
                        // here can differ from the one in code.
                        this.name = member.GetCustomAttribute<OpcDataTypeMemberAttribute>()?.Name;

                        if (this.name == null)
                        {
                            this.name = member.Name;
                        }
                    }

                    return this.name;
                }
            }

            public bool NameIsEncodingMask => this.NameIsEquals("EncodingMask");

            public int Offset
            {
                get
                {
                    // Zero means not yet read. A member without the offset attribute stores -1, so
                    // the lookup is not repeated.
                    if (this.offset == 0)
                    {
                        this.offset = this.Member.GetCustomAttribute<OpcDataTypeMemberOffsetAttribute>()?.Offset ?? -1;
                    }

                    return this.offset;
                }
            }

            public OpcMemberSwitch Switch
            {
                get
                {
                    // A switch value from the constructor gives an equality switch and takes
                    // precedence even if a bit was also passed. Otherwise, with a switch bit, the
                    // member's switch attribute decides, and a Nullable<T> member without that
                    // attribute gets a plain switch on the bit. Example: Slim(member, -1, 3) on an
                    // int? member with no attribute yields new OpcMemberSwitch(3).
                    if (this.memberSwitch == null)
                    {
                        if (this.switchValue != -1)
                        {
                            this.memberSwitch = OpcMemberSwitch.Equals(this.switchValue);
                        }
                        else
                        {
                            if (this.switchBit != -1)
                            {
                                this.memberSwitch = this.Member.GetCustomAttribute<OpcDataTypeMemberSwitchAttribute>()?.GetSwitch(this.switchBit);

                                if (this.memberSwitch == null)
                                {
                                    var fieldType = this.MemberType;

                                    if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(Nullable<>))
                                    {
                                        this.memberSwitch = new OpcMemberSwitch(this.switchBit);
                                    }
                                }
                            }
                        }
                    }

                    return this.memberSwitch;
                }
                // An assigned switch is returned as is instead of being computed. Assigning null
                // makes the next read compute it again.
                set => this.memberSwitch = value;
            }

            /// <summary>
            /// Falls back to the constructor's bit or value, -1 by default, when no switch
            /// resolves.
            /// </summary>
            public int SwitchBit => this.Switch?.Bit ?? this.switchBit;

            public long SwitchValue => this.Switch?.Value ?? this.switchValue;

            public Type Type
            {
                get
                {
                    // Starts from the attribute's Type, or else the member type, and uses T when
                    // it implements IOpcData<T>. A type without OpcDataTypeAttribute that is a
                    // multi-dimensional array is rebuilt with the same rank. One for which
                    // TryGetElementType finds an element type becomes a one-dimensional array of
                    // that element.
                    if (this.type == null)
                    {
                        var member = this.Member;

                        this.type = member.GetCustomAttribute<OpcDataTypeMemberAttribute>()?.Type;

                        if (this.type == null)
                        {
                            this.type = this.MemberType;
                        }

                        if (this.type.Implements(typeof(IOpcData<>)))
                        {
                            this.type = this.type.GetGenericInterfaceArgument(typeof(IOpcData<>));
                        }

                        var dataType = this.type.GetCustomAttribute<OpcDataTypeAttribute>();

                        if (dataType == null)
                        {
                            // Rank above one is handled first, so such arrays never reach
                            // TryGetElementType and keep their rank.
                            if (this.type.IsArray && this.type.GetArrayRank() > 1)
                            {
                                this.type = this.type.GetElementType().MakeArrayType(this.type.GetArrayRank());
                            }
                            else if (this.type.TryGetElementType(out var tempType))
                            {
                                this.type = tempType.MakeArrayType();
                            }
                        }
                    }

                    return this.type;
                }
            }

            public object GetValue(object instance)
            {
                // Accessors are built on first use. If a member has no getter, PrepareAccessors
                // runs again on each call and null is returned.
                if (this.getter == null)
                {
                    this.PrepareAccessors();
                }

                return this.getter?.Invoke(instance);
            }

            public void SetValue(object instance, object value)
            {
                if (this.setter == null)
                {
                    this.PrepareAccessors();
                }

                // When there is no setter, as for a readonly field or a get-only property, the
                // call does nothing.
                this.setter?.Invoke(instance, value);
            }

            public bool NameIsEquals(string value)
            {
                return string.Equals(this.Name, value, StringComparison.Ordinal);
            }

            /// <summary>
            /// Builds getter and setter delegates around a FieldInfo or PropertyInfo. Calling it
            /// again replaces any existing delegates with equivalent ones.
            /// </summary>
            private void PrepareAccessors()
            {
                var member = this.Member;

                if (member is FieldInfo field)
                {
                    this.getter = (instance) =>
                    {
                        var memberValue = field.GetValue(instance);
                        var memberType = this.MemberType;

                        // unbox IOpcData<T>.Value
                        if (memberValue != null && memberType.Implements(typeof(IOpcData<>)))
                        {
                            memberValue = memberType.GetProperty(nameof(IOpcData<int>.Value)).GetValue(memberValue);
                        }

                        return memberValue;
                    };

                    // Readonly fields get no setter, so SetValue ignores writes to them.
                    if (!field.IsInitOnly)
                    {
                        this.setter = (instance, value) =>
                        {
                            var memberType = this.MemberType;

                            // box (IOpcData<T>)Value
                            if (memberType.Implements(typeof(IOpcData<>)))
                            {
                                // A new IOpcData<T> instance is created for every write and stored
                                // in place of the raw value. The member type needs a constructor
                                // that Activator.CreateInstance can use.
                                var memberData = Activator.CreateInstance(memberType);
                                memberType.GetProperty(nameof(IOpcData<int>.Value)).SetValue(memberData, value);

                                value = memberData;
                            }

                            field.SetValue(instance, value);
                        };
                    }
                }
                else if (member is PropertyInfo property)
                {
                    // A property without a get or set accessor leaves the matching delegate null.
                    if (property.CanRead)
                    {
                        this.getter = (instance) =>
                        {
                            var memberValue = property.GetValue(instance);
                            var memberType = this.MemberType;

                            // unbox IOpcData<T>.Value
                            if (memberValue != null && memberType.Implements(typeof(IOpcData<>)))
                            {
                                memberValue = memberType.GetProperty(nameof(IOpcData<int>.Value)).GetValue(memberValue);
                            }

                            return memberValue;
                        };
                    }

                    if (property.CanWrite)
                    {
                        this.setter = (instance, value) =>
                        {
                            var memberType = this.MemberType;

                            // box (IOpcData<T>)Value
                            if (memberType.Implements(typeof(IOpcData<>)))
                            {
                                var memberData = Activator.CreateInstance(memberType);
                                memberType.GetProperty(nameof(IOpcData<int>.Value)).SetValue(memberData, value);

                                value = memberData;
                            }

                            property.SetValue(instance, value);
                        };
                    }
                }
            }
        }
    }
}
