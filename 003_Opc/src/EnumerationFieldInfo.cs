/*
 * A field of an enumerated type from an OPC binary schema. Its value is the entry's explicit
 * value, or else the entry's position within its owning enumeration. The value is fixed, so
 * setting it always throws.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;

internal sealed class EnumerationFieldInfo
    : OpcDataFieldInfo, IOpcContainer<EnumeratedValue>, IOpcContainer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public EnumerationFieldInfo(EnumeratedValue content, BinaryTypeInfo declaringType, BinaryTypeInfo reflectedType, OpcDataTypeInfo dataType, string fieldName)
        : base(declaringType, reflectedType, dataType, fieldName)
    {
        Guard.ThrowIfNullDeep(content, nameof(content), false);

        this.content = content;
    }

    // containing OPC binary schema data
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly EnumeratedValue content;

    EnumeratedValue IOpcContainer<EnumeratedValue>.Content => this.content;
    object IOpcContainer.Content => this.content;

    public override string Documentation => DocumentationExtensions.GetDocumentationText(this.content.Documentation);

    /// <summary>
    /// The instance argument is ignored, because the value depends only on the schema entry.
    /// </summary>
    public override object GetValue(object instance)
    {
        if (this.content.ValueSpecified)
            return this.content.Value;
        
        // Without an explicit value, the entry's index in the owning type's EnumeratedValue array
        // is used: the third entry yields 2. The result is -1 if the entry isn't in that array,
        // and null if the reflected type is not a BinaryTypeInfo or doesn't hold an
        // EnumeratedType.
        if (ReflectedType is BinaryTypeInfo s)
        {
            if (ContainerExtensions.GetContent<TypeDescription>(s) is EnumeratedType t)
                return Array.IndexOf(t.EnumeratedValue, this.content);
        }

        return null;
    }
    public override void SetValue(object instance, object value)
    { 
        throw new InvalidOperationException("An enumeration field can't modified.");
    }
}
