/*
 * Describes one member of an OPC UA enumerated type as a read-only field backed by the schema's
 * EnumeratedValue. Its value is the explicit value when the schema gives one; otherwise it is the
 * member's position in the declaring enumeration. Any attempt to set it throws.
 */
using System;
using System.Diagnostics;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides information about a OPC UA enumeration data field.
    /// </summary>
    internal class OpcUaEnumDataFieldInfo
        : OpcDataFieldInfo,
          IOpcContainer<EnumeratedValue>,
          IOpcContainer
    {
        #region Data Members
        /// <summary>
        /// Schema entry this field describes; the constructor rejects null, so it is always set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly EnumeratedValue content;
        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUaEnumDataFieldInfo"/> class.
        /// </summary>
        public OpcUaEnumDataFieldInfo(EnumeratedValue content, OpcUaDataTypeInfo reflectedType, OpcUaDataTypeInfo declaringType, OpcDataTypeInfo fieldType, string name)
            : base(reflectedType, declaringType, fieldType, name)
        {
            Validate.ArgumentNotNull(content, nameof(content), false);
            this.content = content;
        }

        #endregion

        #region Properties
        #region Public

        /// <summary>
        /// Documentation text comes from the schema entry rather than from a node.
        /// </summary>
        public override string Documentation => DocumentationExtensions.GetText(content.Documentation);

        #endregion
        #region Private

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        EnumeratedValue IOpcContainer<EnumeratedValue>.Content => content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => content;

        #endregion
        #endregion

        #region Methods
        #region Instance

        #region Public

        /// <summary>
        /// The instance argument is ignored; the value depends only on the schema entry.
        /// </summary>
        public override object GetValue(object instance)
        {
            if (content.ValueSpecified)
                return content.Value;

            // Without an explicit value, the position in the reflected type's EnumeratedValue
            // array is used; for example, the third listed member yields 2. A member missing from
            // that array yields -1, and a reflected type that is not an enumerated type yields
            // null.
            if (ReflectedType is OpcUaDataTypeInfo reflectedType &&
                reflectedType.GetContent() is EnumeratedType enumeratedType)
            {
                return Array.IndexOf(enumeratedType.EnumeratedValue, content);
            }

            return null;
        }

        public override void SetValue(object instance, object value)
        {
            throw new InvalidOperationException("An enumeration field can't modified.");
        }

        #endregion
        #endregion
        #endregion
    }
}
