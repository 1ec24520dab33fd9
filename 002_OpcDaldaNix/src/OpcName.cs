using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents the name of an OPC UA node.
    /// </summary>
    [OpcDataType(Opc.Ua.DataTypes.QualifiedName)]
    public partial class OpcName : IOpcContainer<QualifiedName>, IEquatable<OpcName>, IComparable, IComparable<OpcName>
    {
        #region Static Members

        /// <summary>
        /// Created lazily without locking; concurrent first calls may create separate instances,
        /// and equality stays value-based through CompareTo.
        /// </summary>
        private static OpcName _null;

        #endregion

        #region Private Fields

        private NameFlags _flags;

        private QualifiedName _name;

        private OpcNamespace _namespace;

        #endregion

        #region Constructors

        /// <summary>
        ///   Creates a new <see cref="OpcName" /> object initialized with the specified name.
        /// </summary>
        /// <param name="value">
        ///   The name value.
        /// </param>
        public OpcName(String value)
            : this(value, 0)
        {
        }

        /// <summary>
        ///   Creates a new <see cref="OpcName" /> object initialized with the specified name
        ///   value and namespace index.
        /// </summary>
        /// <param name="value">
        ///   The name value.
        /// </param>
        /// <param name="namespaceIndex">
        ///   The index of the OPC UA namespace that allows unique interpretation of the name
        ///   <paramref name="value" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="value" /> is <see langword="null" />.
        /// </exception>
        public OpcName(String value, Int32 namespaceIndex)
            : this(new QualifiedName(value, (UInt16)(namespaceIndex < 0 ? 0 : namespaceIndex)))
        {
        }

        /// <summary>
        ///   Creates a new <see cref="OpcName" /> object initialized with the specified name
        ///   value and namespace.
        /// </summary>
        /// <param name="value">
        ///   The name value.
        /// </param>
        /// <param name="nameNamespace">
        ///   The namespace that allows unique interpretation of the name <paramref name="value" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="value" /> is <see langword="null" />.
        /// </exception>
        public OpcName(String value, OpcNamespace nameNamespace)
            : this(new QualifiedName(value, (UInt16)(nameNamespace?.Index ?? 0)), nameNamespace)
        {
        }

        /// <summary>
        ///   Creates a new <see cref="OpcName" /> object of a name the OPC UA specification defines,
        ///   in the first namespace (the OPC UA namespace) of the namespace table specified.
        /// </summary>
        /// <param name="value">
        ///   The name value.
        /// </param>
        /// <param name="namespaceTable">
        ///   The namespace table of the server, or null for the namespace of index 0.
        /// </param>
        internal OpcName(String value, NamespaceTable namespaceTable)
            : this(value, namespaceTable?.GetString(0) is String uri ? OpcNamespace.Create(uri, 0) : null)
        {
        }

        internal OpcName(QualifiedName name)
        {
            ArgumentGuard.a(name, ResourceStringCache.Lookup(414809105), false);
            _name = name;
            // Back-reference from the stack object to this wrapper; the QualifiedName conversion
            // operator uses it to return the same OpcName instead of creating a new one.
            _name.Handle = this;
            // The namespace is looked up by index first; the two-argument constructor may then
            // replace it.
            _namespace = OpcNamespace.Get(_name.NamespaceIndex);
        }

        internal OpcName(QualifiedName name, OpcNamespace nameNamespace)
            : this(name)
        {
            // An explicitly supplied namespace wins over the one resolved from the index; null
            // keeps the resolved one.
            _namespace = nameNamespace ?? _namespace;
        }

        #endregion

        /// <summary>
        ///   Gets the empty <see cref="OpcName" /> object.
        /// </summary>
        /// <value>
        ///   The empty <see cref="OpcName" /> object.
        /// </value>
        public static OpcName Null
        {
            get
            {
                if (_null == null)
                    _null = new OpcName(QualifiedName.Null);

                return _null;
            }
        }

        QualifiedName IOpcContainer<QualifiedName>.Content
        {
            get { return _name; }
        }

        Object IOpcContainer.Content
        {
            get { return _name; }
        }

        /// <summary>
        ///   Gets a value that indicates whether the name is an empty name.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if the name is the empty name; otherwise, <see langword="false" />.
        /// </value>
        public Boolean IsNull
        {
            get { return QualifiedName.IsNull(_name); }
        }

        /// <summary>
        ///   Gets the namespace that allows unique interpretation of the name value.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcNamespace" /> object instance, which allows unique interpretation of
        ///   the name <see cref="OpcName.Value" />.
        /// </value>
        public OpcNamespace Namespace
        {
            get { return _namespace; }
        }

        /// <summary>
        ///   Gets the index of the namespace that allows unique interpretation of the name value.
        /// </summary>
        /// <value>
        ///   The zero-based index of the OPC UA namespace that allows unique interpretation of
        ///   the name <see cref="OpcName.Value" />.
        /// </value>
        public Int32 NamespaceIndex
        {
            get { return _name.NamespaceIndex; }
        }

        /// <summary>
        ///   Gets the URI of the namespace that allows unique interpretation of the name value.
        /// </summary>
        /// <value>
        ///   A <see cref="Uri" /> object instance, which allows unique interpretation of
        ///   the name <see cref="OpcName.Value" />.
        /// </value>
        public System.Uri NamespaceUri
        {
            // Throws if no namespace could be resolved for the index, since _namespace is
            // dereferenced without a check.
            get { return _namespace.Uri; }
        }

        /// <summary>
        ///   Gets the name value.
        /// </summary>
        /// <value>
        ///   The name value.
        /// </value>
        public String Value
        {
            get { return _name.Name; }
        }
        
        internal Boolean IsFlagOneSet()
        {
            // Name flags are separate from value equality; CompareTo, Equals and GetHashCode
            // ignore them.
            return (_flags & NameFlags.Readable) == NameFlags.Readable;
        }

        internal Boolean IsFlagTwoSet()
        {
            return (_flags & NameFlags.Writable) == NameFlags.Writable;
        }

        #region Comparable Members

        /// <summary>
        ///   Determines whether the first <see cref="OpcName" /> object
        ///   is less-than the second <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" />
        ///   is less than the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        public static Boolean operator <(OpcName left, OpcName right)
        {
            ArgumentGuard.a(left, ResourceStringCache.Lookup(414777758), false);
            return left.CompareTo(right) < 0;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcName" /> object is less-than
        ///   or equal-to the second <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is less than
        ///   or equal to the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        public static Boolean operator <=(OpcName left, OpcName right)
        {
            ArgumentGuard.a(left, ResourceStringCache.Lookup(414777758), false);
            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcName" /> object is not equal to
        ///   the second <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the <paramref name="left" /> is not equal to
        ///   <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator !=(OpcName left, OpcName right)
        {
            return !(left == right);
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcName" /> object is equal to
        ///   the second <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the <paramref name="left" /> is equal to
        ///   <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator ==(OpcName left, OpcName right)
        {
            if (left is null)
                return right is null;
            
            return left.Equals(right);
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcName" /> object is greater-than
        ///   the second <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is greater than the
        ///   value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator >(OpcName left, OpcName right)
        {
            return right < left;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcName" /> object is greater-than or
        ///   equal-to the second <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is greater than
        ///   or equal to the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator >=(OpcName left, OpcName right)
        {
            return right <= left;
        }

        /// <summary>
        ///   Implicit conversion operator that converts a <see cref="String" /> object
        ///   to an <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="value">
        ///   The <see cref="String" /> value to convert.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="OpcName" /> class whose value has been
        ///   converted from a <see cref="String" /> value; or <see langword="null" />,
        ///   if <paramref name="value" /> is <see langword="null" />.
        /// </returns>
        public static implicit operator OpcName(String value)
        {
            if (value == null)
                return null;

            return OpcName.Parse(value);
        }

        /// <summary>
        ///   Implicit conversion operator that converts an <see cref="Ua.QualifiedName" /> object
        ///   to an <see cref="OpcName" /> object.
        /// </summary>
        /// <param name="value">
        ///   The <see cref="Ua.QualifiedName" /> value to convert.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="OpcName" /> class whose value has been
        ///   converted from a <see cref="Ua.QualifiedName" /> value; or <see langword="null" />,
        ///   if <paramref name="value" /> is <see langword="null" />.
        /// </returns>
        [CLSCompliant(false)]
        public static implicit operator OpcName(QualifiedName value)
        {
            if (value == null)
                return null;

            // Reuses the wrapper already attached to the stack object, so converting the same
            // QualifiedName twice yields the same instance and keeps its flags.
            OpcName name = value.Handle as OpcName;
            if (name != null)
                return name;

            return new OpcName(value);
        }

        /// <summary>
        ///   Explicit conversion operator that converts an <see cref="OpcName" /> object
        ///   to an <see cref="Ua.QualifiedName" /> object.
        /// </summary>
        /// <param name="value">
        ///   The <see cref="OpcName" /> value to convert.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="Ua.QualifiedName" /> class whose value has been
        ///   converted from a <see cref="OpcName" /> value; or <see langword="null" />,
        ///   if <paramref name="value" /> is <see langword="null" />.
        /// </returns>
        [CLSCompliant(false)]
        public static explicit operator QualifiedName(OpcName value)
        {
            if (value is null)
                return null;

            // Returns the wrapped instance itself, so changes made through it are visible to this
            // OpcName.
            return value._name;
        }

        /// <summary>
        ///   Determines whether the specified name is <see langword="null" /> or an
        ///   empty name.
        /// </summary>
        /// <param name="name">
        ///   The name to check.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if <paramref name="name" /> is
        ///   <see langword="null" /> or an empty string (""); otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean IsNullOrEmpty(OpcName name)
        {
            if (name is null)
                return true;

            return String.IsNullOrEmpty(name.Value);
        }

        /// <summary>
        ///   Parses the specified string and returns the name object.
        /// </summary>
        /// <param name="value">
        ///   The string representation of a name.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="OpcName" /> class whose value has been parsed
        ///   from a <see cref="String" />; <see langword="null" />, if <paramref name="value" /> is
        ///   <see langword="null" />.
        /// </returns>
        /// <exception cref="FormatException">
        ///   <paramref name="value" /> is not correctly formatted as an <see cref="OpcName" />.
        /// </exception>
        public static OpcName Parse(String value)
        {
            // A value that parses to the null name yields OpcName.Null, so only a failed stack
            // parse throws here.
            if (value == null)
                return null;

            if (!TryParse(value, out var name))
                throw new FormatException(ResourceStringCache.Lookup(414781921));

            return name;
        }

        /// <summary>
        ///   Tries to convert the specified string representation to its <see cref="OpcName" />
        ///   equivalent and returns a value that indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <param name="value">
        ///   A string that contains a name to convert.
        /// </param>
        /// <param name="name">
        ///   When this method returns, contains the <see cref="OpcName" /> equivalent to the
        ///   name contained in <paramref name="value" />, if the conversion succeeded, or
        ///   <see langword="null" /> if the conversion failed.
        ///   The conversion fails if the <paramref name="value" /> is <see langword="null" /> or is not
        ///   a valid name. This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if <paramref name="value" /> was converted successfully;
        ///   otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean TryParse(String value, out OpcName name)
        {
            if (value == null)
            {
                name = null;
                return false;
            }

            QualifiedName qualifiedName;
            try
            {
                qualifiedName = QualifiedName.Parse(value);
            }
            catch (Exception)
            {
                name = null;
                return false;
            }

            if (QualifiedName.IsNull(qualifiedName))
            {
                // Any input the stack parses as a null name maps to the shared Null instance
                // rather than to a new object.
                name = Null;
            }
            else
            {
                name = new OpcName(qualifiedName);
            }

            // Both branches assign a non-null object, so this returns true whenever
            // QualifiedName.Parse returns without throwing.
            return name != null;
        }

        /// <summary>
        ///   Compares the current <see cref="OpcName" /> object to the specified object.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcName" />.
        /// </param>
        /// <returns>
        ///   A signed number indicating the relative values of the current
        ///   <see cref="OpcName" /> and the specified object.
        /// </returns>
        public Int32 CompareTo(Object other)
        {
            return CompareTo(other as OpcName);
        }

        /// <summary>
        ///   Compares the current <see cref="OpcName" /> object to the specified object.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcName" />.
        /// </param>
        /// <returns>
        ///   A signed number indicating the relative values of the current
        ///   <see cref="OpcName" /> and the specified object.
        /// </returns>
        /// <remarks>
        ///   This method determines whether the specified name has a value that
        ///   is less-than, equal-to, or greater-than the value of the current <see cref="OpcName" />.
        /// </remarks>
        public Int32 CompareTo(OpcName other)
        {
            // A null other is passed on as null content, leaving ordering against null to the
            // stack's QualifiedName.CompareTo.
            return _name.CompareTo(((IOpcContainer<QualifiedName>)other)?.Content);
        }

        /// <summary>
        ///   Determines whether the current <see cref="OpcName" /> is the equal to the
        ///   specified <see cref="Object" />.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcName" />.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the current <see cref="OpcName" /> is equal to
        ///   the specified <see cref="Object" />; otherwise, <see langword="false" />.
        /// </returns>
        public override Boolean Equals(Object other)
        {
            return Equals(other as OpcName);
        }

        /// <summary>
        ///   Determines whether the current <see cref="OpcName" /> is the equal to the
        ///   specified <see cref="OpcName" />.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcName" />.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the current <see cref="OpcName" /> is equal to
        ///   the specified <see cref="OpcName" />; otherwise, <see langword="false" />.
        /// </returns>
        public Boolean Equals(OpcName other)
        {
            // Equality follows QualifiedName ordering and ignores the Namespace object and flags,
            // so two names with the same index and text are equal even with different namespace
            // instances.
            return CompareTo(other) == 0;
        }

        /// <summary>
        ///   Returns the hash code for the current <see cref="OpcName" />.
        /// </summary>
        /// <returns>
        ///   A hash code for the current <see cref="OpcName" />.
        /// </returns>
        public override Int32 GetHashCode()
        {
            return _name.GetHashCode();
        }

        /// <summary>
        ///   Returns the string representation of the current <see cref="OpcName" />.
        /// </summary>
        /// <returns>
        ///   A <see cref="String" /> that represents the current <see cref="OpcName" />.
        /// </returns>
        public override String ToString()
        {
            return _name.ToString();
        }

        #endregion

        internal OpcName SetFlagOne()
        {
            // Returns this so the call can be chained after construction.
            _flags |= NameFlags.Readable;
            return this;
        }

        internal OpcName SetFlagTwo()
        {
            _flags |= NameFlags.Writable;
            return this;
        }
    }
}
