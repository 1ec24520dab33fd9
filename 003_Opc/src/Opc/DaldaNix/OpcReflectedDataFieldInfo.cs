/*
 * Describes a data-type field whose metadata and value access come from an
 * OpcReflectedDataTypeMember. Documentation, length, switch and mapper are read from that member,
 * and GetValue and SetValue forward to it.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataFieldInfo : OpcDataFieldInfo
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcReflectedDataTypeMember member;

        #endregion Private Fields

        #region Public Constructors

        public OpcReflectedDataFieldInfo(OpcReflectedDataTypeMember member, OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType, OpcDataTypeInfo fieldType, string name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            Ensure.IsNotNull(member, nameof(member));
            this.member = member;
        }

        #endregion Public Constructors

        #region Public Properties

        public override string Documentation { get => this.member.Description; }

        public override OpcMemberLength Length { get => this.member.Length; }

        /// <summary>
        /// Looks up, on the reflected type, the field named by the member's length description. No
        /// length, or an empty name, gives null.
        /// </summary>
        public override OpcDataFieldInfo LengthField
        {
            get
            {
                string fieldName = this.member.Length?.Name;
                return String.IsNullOrEmpty(fieldName) ? null : this.ReflectedType.GetField(fieldName);
            }
        }

        public IOpcDataTypeMapper Mapper { get => this.member.Mapper; }

        public override OpcMemberSwitch Switch { get => this.member.Switch; }

        /// <summary>
        /// Resolved by name on the reflected type in the same way as LengthField, using the switch
        /// description.
        /// </summary>
        public override OpcDataFieldInfo SwitchField
        {
            get
            {
                string fieldName = this.member.Switch?.Name;
                return String.IsNullOrEmpty(fieldName) ? null : this.ReflectedType.GetField(fieldName);
            }
        }
        internal OpcReflectedDataTypeMember Member { get => this.member; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Reads through the member; no check of the instance type is made here.
        /// </summary>
        public override object GetValue(object instance)
        {
            return this.member.GetValue(instance);
        }

        public override void SetValue(object instance, object value)
        {
            this.member.SetValue(instance, value);
        }

        #endregion Public Methods
    }
}
