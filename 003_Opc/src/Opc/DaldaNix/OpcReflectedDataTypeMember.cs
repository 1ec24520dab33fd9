/*
 * Describes one field or property of a reflected data type and reads and writes its value on
 * instances. The outer class pairs a Slim, which holds the MemberInfo and reads its attributes
 * lazily, with the reflected type, declaring type, field type info and mapper given at
 * construction. GetValue and SetValue go through Slim's accessors. They then unwrap or wrap the
 * value through the field type's ValueProperty when one exists, element by element for arrays.
 * Slim builds its getter and setter delegates on first use. For member types implementing
 * IOpcData<>, Slim converts between the container and its Value property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataTypeMember :
        IOpcDataFieldInfo
    {
        //
        // Readonly, private fields

        private readonly Slim slim;

        //
        // Constructors

        public OpcReflectedDataTypeMember(
            Slim slim,
            OpcReflectedDataType reflectedType,
            OpcReflectedDataType declaringType,
            IOpcDataTypeInfo fieldType,
            IOpcDataTypeMapper mapper)
        {
            slim.AssertParameter(nameof(slim));

            this.slim = slim;
            // Only slim goes through AssertParameter; the other arguments are stored exactly as
            // given.
            this.ReflectedType = reflectedType;
            this.DeclaringType = declaringType;
            this.FieldType = fieldType;
            this.Mapper = mapper;
        }

        //
        // Properties

        public OpcReflectedDataType DeclaringType { get; }
        /// <summary>
        /// The explicit implementations expose the reflected types through the interface's more
        /// general IOpcDataTypeInfo.
        /// </summary>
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

        //
        // Members

        public object GetValue(object instance)
        {
            // Two layers of unwrapping can apply: Slim's getter already unwraps IOpcData<>
            // containers, and a reflected field type's ValueProperty unwraps once more.
            var fieldType = this.FieldType as OpcReflectedDataType;
            var instanceValue = this.slim.GetValue(instance);
            // Without a reflected field type that has a ValueProperty, the value read from the
            // member is returned unchanged.
            var valueProperty = fieldType?.ValueProperty;

            if (valueProperty != null)
            {
                // Arrays are unwrapped element by element into a new object[], not into an array
                // of the element type.
                if (instanceValue is Array instanceValues)
                {
                    // Null elements stay null, so the result keeps the length of the source array.
                    instanceValue = instanceValues
                        .Cast<object>()
                        .Select(element => element == null ? null : valueProperty.GetValue(element))
                        .ToArray();
                }
                else if (instanceValue != null)
                {
                    instanceValue = valueProperty.GetValue(instanceValue);
                }
            }

            return instanceValue;
        }

        /// <summary>
        /// Works in reverse of GetValue: a plain value is placed into the ValueProperty of a
        /// container, and the member is then written with the container.
        /// </summary>
        public void SetValue(object instance, object value)
        {
            var fieldType = this.FieldType as OpcReflectedDataType;
            var fieldBaseType = fieldType?.ValueProperty;

            if (fieldBaseType != null)
            {
                if (fieldType.IsArray)
                {
                    var instanceValues = this.slim.GetValue(instance) as Array;
                    var valueValues = value as Array;

                    if (valueValues != null)
                    {
                        var valueValueType = fieldType.UnderlyingType;

                        // The current array is reused only if its length matches. Example: if the
                        // member holds 3 containers and 5 values arrive, a new 5-element array of
                        // UnderlyingType is created.
                        if (instanceValues == null || instanceValues.Length != valueValues.Length)
                        {
                            instanceValues = Array.CreateInstance(valueValueType, valueValues.Length);
                        }

                        for (var index = 0; index < valueValues.Length; ++index)
                        {
                            // Each element gets a fresh container from the type's parameterless
                            // constructor, so the existing element containers are replaced rather
                            // than updated.
                            var instanceValue = Activator.CreateInstance(valueValueType);

                            fieldBaseType.SetValue(instanceValue, valueValues.GetValue(index));
                            instanceValues.SetValue(instanceValue, index);
                        }
                    }

                    // When value is not an array, instanceValues still holds whatever array the
                    // member had, or null, and the member is written with that.
                    value = instanceValues;
                }
                else
                {
                    var instanceValue = this.slim.GetValue(instance);

                    // An existing container is updated in place; a new one is created only when
                    // the member holds null.
                    if (instanceValue == null)
                    {
                        instanceValue = Activator.CreateInstance(fieldType.UnderlyingType);
                    }

                    fieldBaseType.SetValue(instanceValue, value);
                    value = instanceValue;
                }
            }

            this.slim.SetValue(instance, value);
        }

        public override string ToString()
        {
            // Example: with UnderlyingType int? and name Count, this prints "System.Int32? Count".
            // Without an underlying CLR type, the field type info's own text is used.
            var directMemberType = this.FieldType.UnderlyingType;
            var directMemberName = this.Name;

            if (directMemberType == null)
            {
                return string.Format("{0} {1}", this.FieldType, directMemberName);
            }
            else if (directMemberType.IsNullable())
            {
                directMemberType = Nullable.GetUnderlyingType(directMemberType);
                return string.Format("{0}? {1}", directMemberType, directMemberName);
            }
            else
            {
                return string.Format("{0} {1}", directMemberType, directMemberName);
            }
        }

        //
        // Nested types

        public class Slim
        {
            //
            // Readonly, private fields

            private readonly Int32 switchBit;
            private readonly Int32 switchValue;

            //
            // Mutable, private fields

            private String description;
            private Int32 offset;
            private OpcMemberLength memberLength;
            private OpcMemberSwitch memberSwitch;
            private String name;
            private Type type;

            private Func<Object, Object> getter;
            private Action<Object, Object> setter;

            //
            // Constructor

            public Slim(MemberInfo member)
            {
                member.AssertParameter(nameof(member));

                this.Member = member;
                // -1 marks both the switch value and the switch bit as not given; the Switch and
                // SwitchValue properties test for this value.
                this.switchBit = -1;
                this.switchValue = -1;
            }
            /// <summary>
            /// Each longer constructor chains through the shorter one, so the -1 defaults are set
            /// first and then overwritten.
            /// </summary>
            public Slim(MemberInfo member, Int32 switchValue) : this(member)
            {
                this.switchValue = switchValue;
            }
            public Slim(MemberInfo member, Int32 switchValue, Int32 switchBit) : this(member, switchValue)
            {
                this.switchBit = switchBit;
            }

            //
            // Properties

            public Type DeclaringType => this.Member.DeclaringType;

            public String Description
            {
                get
                {
                    // The description from OpcDataTypeMemberAttribute takes precedence over
                    // DescriptionAttribute. When neither gives one, the field stays null and both
                    // attributes are read again on the next call.
                    if (this.description == null)
                    {
                        var member = this.Member;
                        this.description = member.Get<OpcDataTypeMemberAttribute>()?.Description;

                        if (this.description == null)
                        {
                            this.description = member.Get<DescriptionAttribute>()?.Description;
                        }
                    }

                    return this.description;
                }
            }

            public OpcMemberLength Length
            {
                get
                {
                    // When the attribute is absent, the length stays null and the attribute is
                    // looked up again on each read.
                    if (this.memberLength == null)
                    {
                        this.memberLength = Member
                            .Get<OpcDataTypeMemberLengthAttribute>()?
                            .GetLength();
                    }

                    return this.memberLength;
                }
            }

            public Boolean IsEncodingBit { get; set; }
            public Boolean IsEncodingMask { get; set; }
            /// <summary>
            /// A member is optional exactly when a switch resolves for it.
            /// </summary>
            public Boolean IsOptional => this.Switch != null;

            public MemberInfo Member { get; }

            public Type MemberType
            {
                get
                {
                    var member = this.Member;

                    // Only fields and properties have a member type; any other MemberInfo gives
                    // null.
                    if (member is FieldInfo fieldMember)
                    {
                        return fieldMember.FieldType;
                    }

                    if (member is PropertyInfo propertyMember)
                    {
                        return propertyMember.PropertyType;
                    }

                    return null;
                }
            }

            public String Name
            {
                get
                {
                    // The attribute's name takes precedence; otherwise the member's own name is
                    // used.
                    if (this.name == null)
                    {
                        var member = this.Member;
                        this.name = member.Get<OpcDataTypeMemberAttribute>()?.Name;

                        if (this.name == null)
                        {
                            this.name = member.Name;
                        }
                    }

                    return this.name;
                }
            }
            /// <summary>
            /// Compares ordinally and case-sensitively against the resolved Name, which may come
            /// from the attribute rather than from the member.
            /// </summary>
            public Boolean NameIsEncodingMask => this.NameIsEquals("EncodingMask");

            public Int32 Offset
            {
                get
                {
                    // 0 marks the offset as not yet read. A member without
                    // OpcDataTypeMemberOffsetAttribute stores -1, so that lookup runs only once,
                    // while a stored offset of 0 is looked up again on every read.
                    if (this.offset == 0)
                    {
                        var member = this.Member;

                        this.offset = member
                            .Get<OpcDataTypeMemberOffsetAttribute>()?
                            .Offset ?? -1;
                    }

                    return this.offset;
                }
            }

            public OpcMemberSwitch Switch
            {
                get
                {
                    // A switch value from the constructor takes precedence over a switch bit.
                    // Example: Slim(member, 3) yields OpcMemberSwitch.Equals(3) without reading
                    // attributes. Slim(member, -1, 2) asks OpcDataTypeMemberSwitchAttribute for
                    // bit 2.
                    if (this.memberSwitch == null)
                    {
                        if (this.switchValue != -1)
                        {
                            this.memberSwitch = OpcMemberSwitch.Equals(this.switchValue);
                        }
                        else if (this.switchBit != -1)
                        {
                            var member = this.Member;

                            this.memberSwitch = member
                                .Get<OpcDataTypeMemberSwitchAttribute>()?
                                .GetSwitch(this.switchBit);

                            // Without the attribute, a Nullable<T> member still gets a switch from
                            // the bit alone; other member types stay without one.
                            if (this.memberSwitch == null)
                            {
                                var thisMemberType = this.MemberType;

                                if (thisMemberType.IsGenericType)
                                {
                                    var thisMemberGenericType = thisMemberType.GetGenericTypeDefinition();

                                    if (thisMemberGenericType == typeof(Nullable<>))
                                    {
                                        this.memberSwitch = new OpcMemberSwitch(this.switchBit);
                                    }
                                }
                            }
                        }
                    }

                    return this.memberSwitch;
                }
                // An assigned switch replaces any computed one; assigning null makes the next read
                // compute it again.
                set => this.memberSwitch = value;
            }
            /// <summary>
            /// Falls back to the constructor's bit, which is -1 when none was given.
            /// </summary>
            public Int32 SwitchBit => this.Switch?.Bit ?? this.switchBit;
            public Int64 SwitchValue
            {
                get
                {
                    var memberSwitch = this.Switch;

                    // Without a resolved switch, the constructor's switch value is returned,
                    // widened to Int64.
                    if (memberSwitch == null)
                    {
                        return this.switchValue;
                    }

                    return memberSwitch.Value;
                }
            }

            public Type Type
            {
                get
                {
                    // Resolution order: the attribute's Type, otherwise the member type, with an
                    // IOpcData<T> type replaced by T. If the result has no OpcDataTypeAttribute, a
                    // multi-dimensional array is rebuilt from its element type with the same rank.
                    // Otherwise, a type for which TryGetElementType finds an element type becomes
                    // a one-dimensional array of that element.
                    if (this.type == null)
                    {
                        this.type = this.Member.Get<OpcDataTypeMemberAttribute>()?.Type;

                        if (this.type == null)
                        {
                            this.type = this.MemberType;
                        }

                        if (this.type.Implements(typeof(IOpcData<>)))
                        {
                            this.type = this.type.GetGenericInterfaceArgument(typeof(IOpcData<>));
                        }

                        if (this.type.Get<OpcDataTypeAttribute>() == null)
                        {
                            if (this.type.IsArray && this.type.GetArrayRank() > 1)
                            {
                                this.type = this.type.GetElementType().MakeArrayType(this.type.GetArrayRank());
                            }
                            else if (this.type.TryGetElementType(out var elementType))
                            {
                                this.type = elementType.MakeArrayType();
                            }
                        }
                    }

                    return this.type;
                }
            }

            //
            // Members

            public Object GetValue(Object instance)
            {
                // The getter and the setter are prepared together on the first call to either
                // GetValue or SetValue. A property that cannot be read keeps a null getter, so
                // GetValue returns null for it.
                if (this.getter == null)
                {
                    this.PrepareAccessors();
                }

                return this.getter?.Invoke(instance);
            }

            public Boolean NameIsEquals(String value) =>
                String.Equals(this.Name, value, StringComparison.Ordinal);

            public void SetValue(Object instance, Object value)
            {
                // Readonly fields and properties that cannot be written get no setter, so the
                // write does nothing.
                if (this.setter == null)
                {
                    this.PrepareAccessors();
                }

                this.setter?.Invoke(instance, value);
            }

            //
            // Members (Helpers)

            private void PrepareAccessors()
            {
                var option = this.Member;

                // A field always gets a getter, and a property gets each accessor according to
                // CanRead and CanWrite.
                if (option is FieldInfo field)
                {
                    this.getter = (object instance) =>
                    {
                        var result = field.GetValue(instance);
                        var memberType = this.MemberType;

                        // A non-null IOpcData<> container is unwrapped to its Value; a null result
                        // is returned as null.
                        if (result != null && memberType.Implements(typeof(IOpcData<>)))
                        {
                            result = memberType.GetProperty(nameof(IOpcData<bool>.Value)).GetValue(result);
                        }

                        return result;
                    };

                    // Readonly fields get no setter.
                    if (field.IsInitOnly == false)
                    {
                        this.setter = (object instance, object value) =>
                        {
                            var fieldType = this.MemberType;

                            // A new container is created with the member type's parameterless
                            // constructor and receives the value in its Value property, and the
                            // member is then written with the container.
                            if (fieldType.Implements(typeof(IOpcData<>)))
                            {
                                var containerValue = Activator.CreateInstance(fieldType);

                                fieldType
                                    .GetProperty(nameof(IOpcData<bool>.Value))
                                    .SetValue(containerValue, value);

                                value = containerValue;
                            }

                            field.SetValue(instance, value);
                        };
                    }
                }
                else if (option is PropertyInfo property)
                {
                    if (property.CanRead)
                    {
                        this.getter = (object instance) =>
                        {
                            var result = property.GetValue(instance);
                            var memberType = this.MemberType;

                            // Same unwrapping as the field getter: the container's Value is
                            // returned in place of the container.
                            if (result != null && memberType.Implements(typeof(IOpcData<>)))
                            {
                                result = memberType.GetProperty(nameof(IOpcData<bool>.Value)).GetValue(result);
                            }

                            return result;
                        };
                    }

                    if (property.CanWrite)
                    {
                        this.setter = (object instance, object value) =>
                        {
                            var fieldType = this.MemberType;

                            // Same wrapping as the field setter: the value is stored in a new
                            // container, which is then assigned to the property.
                            if (fieldType.Implements(typeof(IOpcData<>)))
                            {
                                var containerValue = Activator.CreateInstance(fieldType);

                                fieldType
                                    .GetProperty(nameof(IOpcData<bool>.Value))
                                    .SetValue(containerValue, value);

                                value = containerValue;
                            }

                            property.SetValue(instance, value);
                        };
                    }
                }
            }
        }
    }
}
