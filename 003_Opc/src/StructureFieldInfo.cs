/*
 * Describes a structure field from an OPC binary schema by wrapping its FieldType. Array length
 * and switch conditions are read from that entry on first request and then cached. The fields they
 * name are looked up on the declaring type first and the reflected type second. Reading and
 * writing values goes to OpcDataFieldInfo's shared member helpers.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;

internal sealed class StructureFieldInfo
    : OpcDataFieldInfo, IOpcContainer<FieldType>, IOpcContainer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public StructureFieldInfo(FieldType content, OpcDataTypeInfo declaringType, OpcDataTypeInfo reflectedType, OpcDataTypeInfo dataType, string fieldName)
        : base(declaringType, reflectedType, dataType, fieldName)
    {
        Guard.ThrowIfNullDeep(content, nameof(content), false);

        this.content = content;
    }

    // containing OPC binary schema data
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly FieldType content;

    // length (and length marker) of an array
    OpcMemberLength length;
    // switch condition (and switch condition marker)
    OpcMemberSwitch memberSwitch;

    FieldType IOpcContainer<FieldType>.Content => this.content;
    object IOpcContainer.Content => this.content;

    /// <summary>
    /// The schema's extra attributes are copied into a new array; if the entry has none, the base
    /// class value is used.
    /// </summary>
    public override string[] CustomAttributes => this.content.AnyAttr?.ToArray() ?? base.CustomAttributes;
    public override string Documentation => DocumentationExtensions.GetDocumentationText(this.content.Documentation);

    public override OpcMemberLength Length
    {
        get
        {
            // Only a non-null result is cached. A field with neither a fixed length nor a length
            // field returns null and repeats this check on every access.
            if (this.length == null)
            {
                string lengthField = this.content.LengthField;

                // A fixed Length takes priority over a LengthField name when both are present.
                if (this.content.LengthSpecified)
                    this.length = new OpcMemberLength(this.content.Length);
                else if (!string.IsNullOrEmpty(lengthField))
                    this.length = new OpcMemberLength(lengthField);
            }
            
            return this.length;
        }
    }
    public override OpcDataFieldInfo LengthField
    {
        get
        {
            string lengthField = this.content.LengthField;

            // A new lookup runs on every access; the resolved field isn't cached, unlike Length.
            if (string.IsNullOrEmpty(lengthField))
                return null;

            // declaring type or reflected type as fallback
            return DeclaringType.GetField(lengthField) ?? ReflectedType.GetField(lengthField);
        }
    }
    public override OpcMemberSwitch Switch
    {
        get
        {
            if (this.memberSwitch == null)
            {
                string switchField = this.content.SwitchField;

                // A switch exists only when SwitchField is named. A specified SwitchOperand is
                // used only together with a specified SwitchValue and is cast directly to
                // OpcMemberSwitchOperator.
                if (!string.IsNullOrEmpty(switchField))
                {
                    if (this.content.SwitchValueSpecified)
                    {
                        if (this.content.SwitchOperandSpecified)
                        {
                            this.memberSwitch = new OpcMemberSwitch(switchField, this.content.SwitchValue, (OpcMemberSwitchOperator)this.content.SwitchOperand);
                        }
                        else
                        {
                            this.memberSwitch = new OpcMemberSwitch(switchField, this.content.SwitchValue);
                        }
                    }
                    else
                    {
                        this.memberSwitch = new OpcMemberSwitch(switchField);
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
            string switchField = this.content.SwitchField;

            // Like LengthField, this resolves on every access and gives null when no switch field
            // is named or neither type declares it.
            if (string.IsNullOrEmpty(switchField))
                return null;

            // declaring type or reflected type as fallback
            return DeclaringType.GetField(switchField) ?? ReflectedType.GetField(switchField);
        }
    }


    /// <summary>
    /// Reading and writing share OpcDataFieldInfo's member helpers, so this field keeps no value of
    /// its own.
    /// </summary>
    public override object GetValue(object instance)
    {
        return OpcDataFieldInfo.ReadMemberValue(this, instance);
    }
    public override void SetValue(object instance, object value)
    {
        OpcDataFieldInfo.WriteMemberValue(this, instance, value);
    }
}
