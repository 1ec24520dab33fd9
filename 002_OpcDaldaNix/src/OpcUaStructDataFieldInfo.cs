/*
 * Describes one field of a structured data type defined by an OPC UA binary schema FieldType. It
 * exposes the field's length rule, its switch condition, and the sibling fields those rules name.
 * The Length and Switch descriptors are built on first use and cached. LengthField and SwitchField
 * look up their sibling field on every call. Reading and writing values is delegated to the base
 * ReadMemberValue and WriteMemberValue helpers.
 */
using System;
using System.Diagnostics;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    internal class OpcUaStructDataFieldInfo : OpcDataFieldInfo, IOpcContainer<FieldType>
    {
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly FieldType content;
        /// <summary>
        /// Caches for Length and Switch; they stay null when the schema defines no length or
        /// switch, so those getters re-check the schema on each call.
        /// </summary>
        private OpcMemberLength memberLength;
        private OpcMemberSwitch memberSwitch;

        public OpcUaStructDataFieldInfo(
            FieldType content,
            OpcDataTypeInfo reflectedType,
            OpcDataTypeInfo declaringType,
            OpcDataTypeInfo fieldType,
            String name )
            : base( reflectedType, declaringType, fieldType, name )
        {
            OpcValidation.Validate( content, nameof( content ) );

            this.content = content;
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        FieldType IOpcContainer<FieldType>.Content => this.content;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        Object IOpcContainer.Content => this.content;

        public override String[] CustomAttributes
        {
            get
            {
                return base.CustomAttributes;
            }
        }

        public override String Documentation => content.Documentation.GetText();

        public override OpcMemberLength Length
        {
            get
            {
                if ( this.memberLength == null )
                {
                    var lengthField = this.content.LengthField;

                    // A fixed length wins over a length field: with Length 4 specified and
                    // LengthField naming another field, the result is the fixed length 4.
                    if ( this.content.LengthSpecified == true )
                    {
                        this.memberLength = new OpcMemberLength( this.content.Length );
                    }
                    else if ( String.IsNullOrEmpty( lengthField ) == false )
                    {
                        this.memberLength = new OpcMemberLength( lengthField );
                    }
                }

                return this.memberLength;
            }
        }

        public override OpcDataFieldInfo LengthField
        {
            get
            {
                var @field = this.content.LengthField;
                if ( String.IsNullOrEmpty( @field ) == true )
                {
                    return null;
                }

                // The name is resolved against DeclaringType first, then ReflectedType; null when
                // neither type has such a field.
                return this.DeclaringType.GetField( @field )
                    ?? this.ReflectedType.GetField( @field );
            }
        }

        public override OpcMemberSwitch Switch
        {
            get
            {
                // No switch field gives null. A value plus an operand gives a full comparison. A
                // value alone uses OpcMemberSwitch's two-argument form. A switch field with no
                // value gives the field-only form.
                if ( this.memberSwitch == null )
                {
                    var switchField = this.content.SwitchField;

                    if ( String.IsNullOrEmpty( switchField ) == false )
                    {
                        if ( this.content.SwitchValueSpecified == true )
                        {
                            if ( this.content.SwitchOperandSpecified == true )
                            {
                                // The schema operand is cast numerically, so
                                // OpcMemberSwitchOperator values must match the schema's
                                // SwitchOperand values.
                                this.memberSwitch = new OpcMemberSwitch(
                                    switchField,
                                    this.content.SwitchValue,
                                    (OpcMemberSwitchOperator)this.content.SwitchOperand );
                            }
                            else
                            {
                                this.memberSwitch = new OpcMemberSwitch(
                                    switchField,
                                    this.content.SwitchValue );
                            }
                        }
                        else
                        {
                            this.memberSwitch = new OpcMemberSwitch( switchField );
                        }
                    }
                }

                return this.memberSwitch;
            }
        }

        public override OpcDataFieldInfo SwitchField
        {
            get
            {
                var @field = this.content.SwitchField;
                if ( String.IsNullOrEmpty( @field ) == true )
                {
                    return null;
                }

                return this.DeclaringType.GetField( @field )
                    ?? this.ReflectedType.GetField( @field );
            }
        }

        public override Object GetValue( Object instance )
        {
            return ReadMemberValue( this, instance );
        }

        public override void SetValue( Object instance, Object value )
        {
            WriteMemberValue( this, instance, value );
        }
    }
}
