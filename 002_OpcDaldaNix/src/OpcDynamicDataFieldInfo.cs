/*
 * Adapts one member of a run-time-built data type to the field-info abstraction. The base class
 * gets the reflected type, declaring type, field type and name. Documentation, length and switch
 * metadata, and reading and writing values are all forwarded to the wrapped member. The length and
 * switch fields are found by looking up, on the reflected type, the field the member's metadata
 * names.
 */
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal class OpcDynamicDataFieldInfo : OpcDataFieldInfo
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcDynamicDataTypeMember member;

        #endregion

        #region Constructors and Destructors

        public OpcDynamicDataFieldInfo(OpcDynamicDataTypeMember member, OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType, OpcDataTypeInfo fieldType, string name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            // The base constructor has already run by this point, so a null member is rejected
            // only after the base part is initialized.
            Guard.NotNull(member, nameof(member));
            this.member = member;
        }

        #endregion

        #region Public Properties

        public override string Documentation => member.Description;

        public override OpcMemberLength Length => member.Length;

        public override OpcDataFieldInfo LengthField
        {
            get
            {
                // If there is no length, or its name is null or empty, no length field is
                // returned. Otherwise the reflected type's lookup decides the result, which is
                // returned as is.
                var fieldName = member.Length?.Name;
                return string.IsNullOrEmpty(fieldName) ? null : ReflectedType.GetField(fieldName);
            }
        }

        public override OpcMemberSwitch Switch => member.Switch;

        public override OpcDataFieldInfo SwitchField
        {
            get
            {
                var fieldName = member.Switch?.Name;
                return string.IsNullOrEmpty(fieldName) ? null : ReflectedType.GetField(fieldName);
            }
        }

        #endregion

        #region Internal Properties

        internal OpcDynamicDataTypeMember Member => member;

        #endregion

        #region Public Methods

        /// <summary>
        /// Values are read and written through the member, so this field handles instances exactly
        /// as the member does.
        /// </summary>
        public override object GetValue(object instance)
            => member.GetValue(instance);

        public override void SetValue(object instance, object value)
            => member.SetValue(instance, value);

        #endregion
    }
}
