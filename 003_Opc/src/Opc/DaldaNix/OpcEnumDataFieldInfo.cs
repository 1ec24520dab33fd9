/*
 * Describes one field of an enumeration data type by wrapping an EnumField and passing the
 * reflected, declaring and field types and the name to the base field description. The value and
 * the documentation come from the wrapped field, and writes are refused.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcEnumDataFieldInfo : OpcDataFieldInfo, IOpcContainer<EnumField>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly EnumField content;

        public OpcEnumDataFieldInfo(EnumField content, OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType, OpcDataTypeInfo fieldType, string name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            Opc.ThrowIfNull(content, nameof(content));
            this.content = content;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        EnumField IOpcContainer<EnumField>.Content => content;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => content;

        public override string Documentation => content.Description.Text;

        /// <summary>
        /// The instance argument is ignored, so every instance reports the same constant value
        /// stored in the enum field.
        /// </summary>
        public override object GetValue(object instance)
        {
            return content.Value;
        }

        /// <summary>
        /// Always throws, whatever instance or value is passed, so an enumeration field stays
        /// read-only through this API.
        /// </summary>
        public override void SetValue(object instance, object value)
        {
            throw new System.InvalidOperationException("An enumeration field can't modified.");
        }
    }
}
