/*
 * Describes one field of a structured data type, taken from a binary schema FieldType. It exposes
 * the field's documentation, its fixed or field-driven length, and its switch condition. Length
 * and Switch are built on first access and cached. LengthField and SwitchField look up the named
 * sibling field on every call, first in the declaring type and then in the reflected type. Reading
 * and writing values is passed on to GetInstanceValue and SetInstanceValue.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    internal class OpcUaStructDataFieldInfo
        : OpcDataFieldInfo, IOpcContainer<FieldType>
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FieldType content;

        /// <summary>
        /// Null means either not built yet or no length at all. A field with neither a fixed length
        /// nor a length field therefore recomputes null on every access, and the same holds for
        /// memberSwitch.
        /// </summary>
        private OpcMemberLength memberLength;
        private OpcMemberSwitch memberSwitch;

        #endregion

        #region Constructors

        public OpcUaStructDataFieldInfo(FieldType content,
                                        OpcDataTypeInfo reflectedType,
                                        OpcDataTypeInfo declaringType,
                                        OpcDataTypeInfo fieldType,
                                        String name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            OpcValidation.Current.Assert(content, nameof(content));

            this.content = content;
        }

        #endregion

        #region IOpcContainer<FieldType> Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        FieldType IOpcContainer<FieldType>.Content
        {
            get { return content; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content
        {
            get { return content; }
        }

        #endregion

        #region OpcDataFieldInfo Properties

        public override String[] CustomAttributes
        {
            get
            {
                return base.CustomAttributes;
            }
        }

        public override String Documentation
        {
            get { return content.Documentation.GetText(); }
        }

        /// <summary>
        /// A specified fixed Length takes priority over LengthField. Example: a field with Length 4
        /// and LengthField "Count" gets a fixed length of 4, and "Count" is ignored here.
        /// </summary>
        public override OpcMemberLength Length
        {
            get
            {
                if (memberLength == null)
                {
                    var memberLengthField = content.LengthField;

                    if (content.LengthSpecified)
                    {
                        memberLength = new OpcMemberLength(content.Length);
                    }
                    else if (!String.IsNullOrEmpty(memberLengthField))
                    {
                        memberLength = new OpcMemberLength(memberLengthField);
                    }
                }

                return memberLength;
            }
        }

        /// <summary>
        /// Not cached. Returns null when no length field is named or when neither type has a field
        /// of that name.
        /// </summary>
        public override OpcDataFieldInfo LengthField
        {
            get
            {
                var lengthFieldName = content.LengthField;
                if (String.IsNullOrEmpty(lengthFieldName))
                {
                    return null;
                }

                return DeclaringType.GetField(lengthFieldName)
                       ?? ReflectedType.GetField(lengthFieldName);
            }
        }

        /// <summary>
        /// Requires a non-empty SwitchField, then uses the most specific form: field, value and
        /// operand when both are specified; field and value when only the value is. An operand
        /// without a value is ignored. Example: SwitchField "Mask" with SwitchValue 2 and no
        /// operand gives a switch on "Mask" with value 2.
        /// </summary>
        public override OpcMemberSwitch Switch
        {
            get
            {
                if (memberSwitch == null)
                {
                    var memberSwitchField = content.SwitchField;
                    if (!String.IsNullOrEmpty(memberSwitchField))
                    {
                        if (content.SwitchValueSpecified)
                        {
                            if (content.SwitchOperandSpecified)
                            {
                                memberSwitch = new OpcMemberSwitch(
                                    memberSwitchField,
                                    content.SwitchValue,
                                    (OpcMemberSwitchOperator)content.SwitchOperand);
                            }
                            else
                            {
                                memberSwitch = new OpcMemberSwitch(
                                    memberSwitchField,
                                    content.SwitchValue);
                            }
                        }
                        else
                        {
                            memberSwitch = new OpcMemberSwitch(
                                memberSwitchField);
                        }
                    }
                }

                return memberSwitch;
            }
        }

        public override OpcDataFieldInfo SwitchField
        {
            // Uses the same lookup order as LengthField: declaring type first, then reflected
            // type, with null when no switch field is named.
            get
            {
                var switchFieldName = content.SwitchField;
                if (String.IsNullOrEmpty(switchFieldName))
                {
                    return null;
                }

                return DeclaringType.GetField(switchFieldName)
                       ?? ReflectedType.GetField(switchFieldName);
            }
        }

        #endregion

        #region Public Methods

        public override object GetValue(object instance)
        {
            return GetInstanceValue(this, instance);
        }

        public override void SetValue(object instance, object value)
        {
            SetInstanceValue(this, instance, value);
        }

        #endregion
    }
}
