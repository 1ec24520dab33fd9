using System;
using System.Reflection;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Retrieves information about a structure field.
    /// </summary>
    public partial class OpcDataFieldInfo : IOpcDataFieldInfo
    {
        private readonly OpcDataTypeInfo reflectedType;
        private readonly string documentation;
        private readonly OpcDataTypeInfo declaringType;
        private readonly OpcMemberLength length;
        private readonly OpcDataFieldInfo lengthField;
        private readonly string name;
        private readonly OpcDataTypeInfo fieldType;
        private readonly OpcMemberSwitch @switch;
        private readonly OpcDataFieldInfo switchField;

        internal OpcDataFieldInfo(
            OpcDataTypeInfo reflectedType,
            OpcDataTypeInfo declaringType,
            OpcDataTypeInfo fieldType,
            string name)
        {
            ArgumentGuard.VerifyNotNull(reflectedType, nameof(reflectedType), false);
            ArgumentGuard.VerifyNotNull(declaringType, nameof(declaringType), false);
            ArgumentGuard.VerifyNotNull(fieldType, nameof(fieldType), false);
            ArgumentGuard.VerifyString(name, nameof(name));

            this.reflectedType = reflectedType;
            this.declaringType = declaringType;
            this.fieldType = fieldType;
            this.name = name;
        }

        /// <summary>
        /// Gets a custom attribute array for the field.
        /// </summary>
        public virtual string[] CustomAttributes => Array.Empty<string>();

        /// <summary>
        /// Gets the encapsulating type that declared the field.
        /// </summary>
        public OpcDataTypeInfo DeclaringType => this.declaringType;

        IOpcDataTypeInfo IOpcDataFieldInfo.DeclaringType => this.DeclaringType;

        /// <summary>
        /// Gets the documentation name of the field.
        /// </summary>
        public virtual string Documentation => this.documentation;

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        public OpcDataTypeInfo FieldType => this.fieldType;

        IOpcDataTypeInfo IOpcDataFieldInfo.FieldType => this.FieldType;

        /// <summary>
        /// Gets a value indicating whether the field is optional.
        /// </summary>
        public bool IsOptional => this.Switch != null;

        /// <summary>
        /// Gets the length field associated with the field if the
        /// length of the field is determined by another field.
        /// </summary>
        public virtual OpcMemberLength Length => this.length;

        /// <summary>
        /// Gets the length field associated with the field if the
        /// length of the field is determined by another field.
        /// </summary>
        public virtual OpcDataFieldInfo LengthField => this.lengthField;

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        public string Name => this.name;

        /// <summary>
        /// Gets the type from which the field was obtained.
        /// </summary>
        public OpcDataTypeInfo ReflectedType => this.reflectedType;

        IOpcDataTypeInfo IOpcDataFieldInfo.ReflectedType => this.ReflectedType;

        /// <summary>
        /// Gets the switch field associated with the field if the
        /// presence of the field value is determined by another field.
        /// </summary>
        public virtual OpcMemberSwitch Switch => this.@switch;

        /// <summary>
        /// Gets the switch field associated with the field if the
        /// presence of the field value is determined by another field.
        /// </summary>
        public virtual OpcDataFieldInfo SwitchField => this.switchField;

        internal static object ReadMemberValue(OpcDataFieldInfo fieldInfo, object obj)
        {
            // The object must be exactly the declaring type when that type is known. Derived types
            // are rejected as well.
            ArgumentGuard.VerifyNotNull(obj, nameof(obj), false);

            var objType = fieldInfo.DeclaringType.UnderlyingType;
            if (objType != null && obj.GetType() != objType)
            {
                throw new ArgumentException(
                    $"The specified object is not an instance of type {UaTypeConverter.GetTypeDisplayName(objType)}.");
            }

            // The lookup uses the runtime type, which is also used when no declaring type is
            // known.
            objType = obj.GetType();

            // Public fields are tried before properties with the same name. If neither exists, the
            // result is null and no error is raised.
            var fieldMemberInfo = objType.GetField(fieldInfo.Name);
            if (fieldMemberInfo != null)
            {
                return fieldMemberInfo.GetValue(obj);
            }

            var propertyMemberInfo = objType.GetProperty(fieldInfo.Name);
            if (propertyMemberInfo != null)
            {
                return propertyMemberInfo.GetValue(obj);
            }

            return null;
        }

        /// <summary>
        /// Unlike reading, writing throws when no field or property with the name is found.
        /// </summary>
        internal static void WriteMemberValue(OpcDataFieldInfo fieldInfo, object obj, object val)
        {
            ArgumentGuard.VerifyNotNull(obj, nameof(obj), false);

            var objType = fieldInfo.DeclaringType.UnderlyingType;
            if (objType != null && obj.GetType() != objType)
            {
                throw new ArgumentException(
                    $"The specified object is not an instance of type {UaTypeConverter.GetTypeDisplayName(objType)}.");
            }

            objType = obj.GetType();

            var fieldMemberInfo = objType.GetField(fieldInfo.Name);
            if (fieldMemberInfo is null)
            {
                var propertyMemberInfo = objType.GetProperty(fieldInfo.Name);
                if (propertyMemberInfo is null)
                {
                    throw new ArgumentException(
                        "The member info of the field was not found on the type.");
                }

                propertyMemberInfo.SetValue(obj, val);
            }
            else
            {
                fieldMemberInfo.SetValue(obj, val);
            }
        }

        /// <summary>
        /// Returns the value of the field using reflection.
        /// </summary>
        /// <param name="instance">The object from which to get the field value.</param>
        /// <returns>An <see cref="Object"/> containing the value of the field reflected by this instance.</returns>
        public virtual object GetValue(object instance)
        {
            // The base class cannot read values; only derived classes do.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets the value of the field using reflection.
        /// </summary>
        /// <param name="instance">The object whose field value will be set.</param>
        /// <param name="value">The value to assign to the field.</param>
        public virtual void SetValue(object instance, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the string representation of the field.
        /// </summary>
        /// <returns>A string representation of the field.</returns>
        public override string ToString()
        {
            return string.Format(FxStrings.ConstMemberToString, this.FieldType, this.Name);
        }

        internal OpcDataFieldInfo WithReflectedType(OpcDataTypeInfo modelType)
        {
            // Returns a wrapper that reports a different reflected type. All other metadata and
            // value access is passed through to this instance.
            return new ReflectedFieldInfo(this, modelType);
        }

        private sealed class ReflectedFieldInfo : OpcDataFieldInfo
        {
            private readonly OpcDataFieldInfo fieldInfo;

            /// <summary>
            /// The ?. operators let the null check below report the argument instead of failing
            /// inside the base constructor.
            /// </summary>
            internal ReflectedFieldInfo(OpcDataFieldInfo fieldInfo, OpcDataTypeInfo modelType)
                : base(modelType, fieldInfo?.DeclaringType, fieldInfo?.FieldType, fieldInfo?.Name)
            {
                ArgumentGuard.VerifyNotNull(fieldInfo, nameof(fieldInfo), false);
                this.fieldInfo = fieldInfo;
            }

            public override string[] CustomAttributes => this.fieldInfo.CustomAttributes;

            public override string Documentation => this.fieldInfo.Documentation;

            public override OpcMemberLength Length => this.fieldInfo.Length;

            public override OpcDataFieldInfo LengthField => this.fieldInfo.LengthField;

            public override OpcMemberSwitch Switch => this.fieldInfo.Switch;

            public override OpcDataFieldInfo SwitchField => this.fieldInfo.SwitchField;

            public override object GetValue(object obj)
            {
                return this.fieldInfo.GetValue(obj);
            }

            public override void SetValue(object obj, object val)
            {
                this.fieldInfo.SetValue(obj, val);
            }
        }
    }
}
