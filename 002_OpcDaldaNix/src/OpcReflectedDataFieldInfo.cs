/*
 * Exposes a field of a reflected data type. Documentation, length, switch, mapper and value access
 * are forwarded to the wrapped member, while the base class holds the reflected, declaring and
 * field types and the name.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataFieldInfo : OpcDataFieldInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcReflectedDataTypeMember member;

        public OpcReflectedDataFieldInfo(OpcReflectedDataTypeMember member, OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType, OpcDataTypeInfo fieldType, String name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            // Every property and accessor dereferences the member, so a null member is rejected
            // here rather than on first use.
            Guard.NotNull(member);

            this.member = member;
        }

        /// <inheritdoc/>
        public override String Documentation => this.member.Description;

        /// <inheritdoc/>
        public override OpcMemberLength Length => this.member.Length;

        /// <inheritdoc/>
        public override OpcDataFieldInfo LengthField
        {
            get
            {
                // The null-conditional gives null when the member has no Length, and the check
                // below then returns null without any lookup.
                String fieldName = this.member.Length?.Name;

                if (String.IsNullOrEmpty(fieldName))
                {
                    return null;
                }

                // The length field is looked up by name among the fields of the reflected type,
                // which is not necessarily the declaring type.
                return this.ReflectedType.GetField(fieldName);
            }
        }

        /// <inheritdoc/>
        public IOpcDataTypeMapper Mapper => this.member.Mapper;

        /// <inheritdoc/>
        public override OpcMemberSwitch Switch => this.member.Switch;

        /// <inheritdoc/>
        public override OpcDataFieldInfo SwitchField
        {
            get
            {
                // Resolved like LengthField: no switch or an empty name gives null.
                String fieldName = this.member.Switch?.Name;

                if (String.IsNullOrEmpty(fieldName))
                {
                    return null;
                }

                return this.ReflectedType.GetField(fieldName);
            }
        }

        internal OpcReflectedDataTypeMember Member => this.member;

        /// <inheritdoc/>
        public override object GetValue(object instance)
        {
            return this.member.GetValue(instance);
        }

        /// <inheritdoc/>
        public override void SetValue(object instance, object value)
        {
            this.member.SetValue(instance, value);
        }
    }
}
