/*
 * Exposes a dynamic type member as a field description, forwarding documentation, length, switch
 * and value access to the wrapped member. Length and switch fields are found by name on the
 * reflected type.
 */
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal class OpcDynamicDataFieldInfo : OpcDataFieldInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcDynamicDataTypeMember member;

        public OpcDynamicDataFieldInfo(
            OpcDynamicDataTypeMember member,
            OpcDataTypeInfo reflectedType,
            OpcDataTypeInfo declaringType,
            OpcDataTypeInfo fieldType,
            string name)
            : base(
                  reflectedType,
                  declaringType,
                  fieldType,
                  name)
        {
            OpcValidate.NotNull(member, nameof(member));

            this.member = member;
        }

        public override string Documentation => this.member.Description;

        public override OpcMemberLength Length => this.member.Length;

        public override OpcDataFieldInfo LengthField
        {
            get
            {
                // A missing length, or one without a name, yields null without any lookup;
                // otherwise the result is whatever GetField finds under that name on the reflected
                // type.
                string lengthName = this.member.Length?.Name;
                if (string.IsNullOrEmpty(lengthName))
                {
                    return null;
                }

                return this.ReflectedType.GetField(lengthName);
            }
        }

        public override OpcMemberSwitch Switch => this.member.Switch;

        public override OpcDataFieldInfo SwitchField
        {
            get
            {
                string switchName = this.member.Switch?.Name;
                if (string.IsNullOrEmpty(switchName))
                {
                    return null;
                }

                return this.ReflectedType.GetField(switchName);
            }
        }

        internal OpcDynamicDataTypeMember Member => this.member;

        /// <summary>
        /// Reads and writes go to the member itself, which ignores the instance and throws
        /// NotSupportedException unless it is set up to hold a value.
        /// </summary>
        public override object GetValue(object instance) => this.member.GetValue(instance);

        public override void SetValue(object instance, object value) => this.member.SetValue(instance, value);
    }
}
