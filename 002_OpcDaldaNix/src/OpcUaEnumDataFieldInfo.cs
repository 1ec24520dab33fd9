/*
 * Describes one value of an enumerated type from a binary type dictionary as a read-only data
 * field. Its value is the enum number, and its documentation is the text from the schema entry.
 */
using Opc.Ua.Schema.Binary;
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal class OpcUaEnumDataFieldInfo : OpcDataFieldInfo, IOpcContainer<EnumeratedValue>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly EnumeratedValue content;

        public OpcUaEnumDataFieldInfo(EnumeratedValue content, OpcUaDataTypeInfo reflectedType, OpcUaDataTypeInfo declaringType, OpcDataTypeInfo fieldType, string name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            content.ExpectNotNull(nameof(content));
            this.content = content;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        EnumeratedValue IOpcContainer<EnumeratedValue>.Content => this.content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        public override string Documentation => this.content.Documentation.GetText();
        /// <summary>
        /// Returns the explicit Value when the schema sets one. Otherwise it returns the entry's
        /// position in the enumerated type's value list, so the third unnumbered entry yields 2. It
        /// gives -1 when the entry is not in that list, and null when the reflected type holds no
        /// EnumeratedType.
        /// </summary>
        public override object GetValue(object instance)
        {
            if (this.content.ValueSpecified)
                return this.content.Value;

            if (this.ReflectedType is OpcUaDataTypeInfo reflectedTypeInfo
                && reflectedTypeInfo.GetContent<TypeDescription>() is EnumeratedType enumeratedType)
            {
                return Array.IndexOf(enumeratedType.EnumeratedValue, this.content);
            }

            return null;
        }

        /// <summary>
        /// Enum values are fixed by the schema, so writing always throws.
        /// </summary>
        public override void SetValue(object instance, object value)
            => throw new InvalidOperationException();
    }
}
