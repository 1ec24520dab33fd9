/*
 * Describes one field of an OPC data type: its name, its field type, the type that declares it,
 * the type it was reflected through, and optional length and switch metadata. The base class only
 * keeps what its constructor receives, and its GetValue and SetValue throw. Two internal static
 * helpers read and write a same-named public field or property on an object by reflection.
 * WithReflectedType gives a wrapper that reports a new reflected type while forwarding the
 * overridable metadata and value access to the original field.
 */
using System;
using System.Reflection;

namespace Opc.DaldaNix
{
    public class OpcDataFieldInfo : IOpcDataFieldInfo
    {
        private readonly OpcDataTypeInfo m_reflectedType;
        private readonly string m_documentation;
        private readonly OpcDataTypeInfo m_declaringType;
        private readonly OpcMemberLength m_length;
        private readonly OpcDataFieldInfo m_lengthField;
        private readonly string m_name;
        private readonly OpcDataTypeInfo m_fieldType;
        private readonly OpcMemberSwitch m_switch;
        private readonly OpcDataFieldInfo m_switchField;

        internal OpcDataFieldInfo(OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType, OpcDataTypeInfo fieldType, string name)
        {
            // All four arguments go through Guard before any field is assigned, so a rejected
            // argument throws before the object holds any state.
            Guard.ThrowIfNullDeep(reflectedType,  "reflectedType", false);
            Guard.ThrowIfNullDeep(declaringType,  "declaringType", false);
            Guard.ThrowIfNullDeep(fieldType,      "fieldType",     false);
            Guard.ThrowIfNullOrEmpty(name,        "name");

            this.m_reflectedType = reflectedType;
            this.m_declaringType = declaringType;
            this.m_fieldType     = fieldType;
            this.m_name          = name;
        }

        public virtual string[] CustomAttributes
        {
            get { return Array.Empty<string>(); }
        }

        public OpcDataTypeInfo DeclaringType
        {
            get { return this.m_declaringType; }
        }

        IOpcDataTypeInfo IOpcDataFieldInfo.DeclaringType
        {
            get { return this.DeclaringType; }
        }

        public virtual string Documentation
        {
            get { return this.m_documentation; }
        }

        public OpcDataTypeInfo FieldType
        {
            get { return this.m_fieldType; }
        }

        IOpcDataTypeInfo IOpcDataFieldInfo.FieldType
        {
            get { return this.FieldType; }
        }

        /// <summary>
        /// A field counts as optional exactly when it has a Switch. Because Switch is virtual, a
        /// reflected wrapper reports the optionality of its base field.
        /// </summary>
        public bool IsOptional
        {
            get { return this.Switch != null; }
        }

        public virtual OpcMemberLength Length
        {
            get { return this.m_length; }
        }

        public virtual OpcDataFieldInfo LengthField
        {
            get { return this.m_lengthField; }
        }

        public string Name
        {
            get { return this.m_name; }
        }

        public OpcDataTypeInfo ReflectedType
        {
            get { return this.m_reflectedType; }
        }

        IOpcDataTypeInfo IOpcDataFieldInfo.ReflectedType
        {
            get { return this.ReflectedType; }
        }

        public virtual OpcMemberSwitch Switch
        {
            get { return this.m_switch; }
        }

        public virtual OpcDataFieldInfo SwitchField
        {
            get { return this.m_switchField; }
        }

        /// <summary>
        /// The runtime type of instance must equal the declaring type's underlying type exactly, so
        /// an instance of a subclass is rejected with ArgumentException. When the declaring type
        /// has no underlying type, any instance passes. A public field with the field's name is
        /// tried first and then a public property. Null comes back when neither exists, which
        /// cannot be told apart from a member that holds null.
        /// </summary>
        internal static object ReadInstanceValue(OpcDataFieldInfo fieldInfo, object instance)
        {
            Guard.ThrowIfNullDeep(instance, "instance", false);

            var declaringType = fieldInfo.DeclaringType.UnderlyingType;

            if (declaringType != null && instance.GetType() != declaringType)
            {
                throw new ArgumentException($@"The type of 'instance' is not a '{declaringType.GetPrettyName()}' type.");
            }

            var instanceType = instance.GetType();
            var fieldInstance = instanceType.GetField(fieldInfo.Name);

            if (fieldInstance != null)
            {
                return fieldInstance.GetValue(instance);
            }

            var propertyInstance = instanceType.GetProperty(fieldInfo.Name);

            if (propertyInstance != null)
            {
                return propertyInstance.GetValue(instance);
            }

            return null;
        }

        /// <summary>
        /// Uses the same exact-type check and field-before-property lookup as ReadInstanceValue. A
        /// missing member throws ArgumentException instead of being skipped. Type mismatches
        /// between value and member surface from the reflection SetValue call.
        /// </summary>
        internal static void WriteInstanceValue(OpcDataFieldInfo fieldInfo, object instance, object value)
        {
            Guard.ThrowIfNullDeep(instance, "instance", false);

            var declaringType = fieldInfo.DeclaringType.UnderlyingType;

            if (declaringType != null && instance.GetType() != declaringType)
            {
                throw new ArgumentException($@"The type of 'instance' is not a '{declaringType.GetPrettyName()}' type.");
            }

            var instanceType  = instance.GetType();
            var fieldInstance = instanceType.GetField(fieldInfo.Name);

            if (fieldInstance == null)
            {
                var propertyInstance = instanceType.GetProperty(fieldInfo.Name);

                if (propertyInstance == null)
                {
                    throw new ArgumentException("The field does not exist on the object.");
                }

                propertyInstance.SetValue(instance, value);
            }
            else
            {
                fieldInstance.SetValue(instance, value);
            }
        }

        /// <summary>
        /// The base class cannot get values and always throws NotSupportedException; only
        /// subclasses that override this method support reading.
        /// </summary>
        public virtual object GetValue(object instance)
        {
            throw new NotSupportedException();
        }

        public virtual void SetValue(object instance, object value)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return $"{this.FieldType} {this.Name}";
        }

        /// <summary>
        /// Returns a new wrapper around this field, not a copy of its metadata, so the wrapper
        /// reads length, switch and documentation from this field on each access. Calling this on a
        /// wrapper wraps the wrapper.
        /// </summary>
        internal OpcDataFieldInfo WithReflectedType(OpcDataTypeInfo reflectedType)
        {
            return new ReflectedFieldInfo(this, reflectedType);
        }

        /// <summary>
        /// Keeps the base field's declaring type, field type and name, but replaces the reflected
        /// type. Every overridden member delegates to the base field.
        /// </summary>
        private sealed class ReflectedFieldInfo : OpcDataFieldInfo
        {
            private readonly OpcDataFieldInfo m_baseField;

            /// <summary>
            /// The base constructor's arguments are evaluated before this body runs, so the ?.
            /// operators keep a null baseField from raising NullReferenceException while they are
            /// computed.
            /// </summary>
            internal ReflectedFieldInfo(OpcDataFieldInfo baseField, OpcDataTypeInfo reflectedType)
                : base(reflectedType, baseField?.DeclaringType, baseField?.FieldType, baseField?.Name)
            {
                Guard.ThrowIfNullDeep(baseField, "baseField", false);

                this.m_baseField = baseField;
            }

            public override string[] CustomAttributes
            {
                get { return this.m_baseField.CustomAttributes; }
            }

            public override string Documentation
            {
                get { return this.m_baseField.Documentation; }
            }

            public override OpcMemberLength Length
            {
                get { return this.m_baseField.Length; }
            }

            public override OpcDataFieldInfo LengthField
            {
                get { return this.m_baseField.LengthField; }
            }

            public override OpcMemberSwitch Switch
            {
                get { return this.m_baseField.Switch; }
            }

            public override OpcDataFieldInfo SwitchField
            {
                get { return this.m_baseField.SwitchField; }
            }

            public override object GetValue(object instance)
            {
                return this.m_baseField.GetValue(instance);
            }

            public override void SetValue(object instance, object value)
            {
                this.m_baseField.SetValue(instance, value);
            }
        }
    }
}
