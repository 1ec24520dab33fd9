/*
 * Wraps a Ua.EnumField as a read-only enum field. Its documentation comes from the description
 * text, GetValue returns the stored constant whatever instance is passed, and SetValue always
 * throws InvalidOperationException.
 */
using System;
using System.Diagnostics;
using Opc.Ua;


namespace Opc.DaldaNix
{
    [DebuggerDisplay(@"\{member={ReflectedType}.{MemberName}, type={FieldType}, name={Name}\}")]
    internal class OpcEnumDataFieldInfo : OpcDataFieldInfo, IOpcContainer<Ua.EnumField>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Ua.EnumField content;

        /// <summary>
        /// content must not be null, because Documentation and GetValue read it without further
        /// checks.
        /// </summary>
        public OpcEnumDataFieldInfo(Ua.EnumField content, OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType, OpcDataTypeInfo fieldType, string name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            content.ThrowIfNull(nameof(content));

            this.content = content;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Ua.EnumField IOpcContainer<Ua.EnumField>.Content => content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => content;

        public override string Documentation => content.Description.Text;

        public override object GetValue(object instance)
        {
            return content.Value;
        }

        public override void SetValue(object instance, object value)
        {
            throw new InvalidOperationException("Cannot set value of an enum constant.");
        }
    }
}
