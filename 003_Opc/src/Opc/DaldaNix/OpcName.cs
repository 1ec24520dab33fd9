using System;
using Opc.Ua;

namespace Opc.DaldaNix {

        /// Represents an OPC identifier that has qualified namespace.
        [OpcDataType(DataTypes.QualifiedName)]
        public class OpcName : IOpcContainer<QualifiedName>, IOpcContainer, IEquatable<OpcName>, IComparable, IComparable<OpcName> {

                /// Initializes a new instance of the OpcName class.
                ///  The value of the name.
                public OpcName(String value) : this(value, 0) {
                }

                /// Initializes a new instance of the OpcName class.
                ///  The value of the name.
                ///  The namespace index of the name.
                public OpcName(String value, Int32 namespaceIndex) : this(new QualifiedName(value, (UInt16)(namespaceIndex < 0 ? 0 : namespaceIndex))) {
                }

                /// Initializes a new instance of the OpcName struct.
                ///  The value of the name.
                ///  The namespace of the name.
                public OpcName(String value, OpcNamespace nameNamespace) : this(new QualifiedName(value, (UInt16)(nameNamespace?.Index ?? 0)), nameNamespace) {
                }

                /// Initializes a new instance of the OpcName class.
                ///  The underlying .NET application OpcUa stack instance.
                internal OpcName(QualifiedName content) {

                        Guard.ThrowIfNullDeep(content, nameof(content), false);

                        this.content = content;
                        // The back-reference lets the implicit conversion from QualifiedName
                        // return this same wrapper instead of a new one.
                        this.content.Handle = this;
                        this.@namespace = OpcNamespace.Get(this.content.NamespaceIndex);
                }

                /// Initializes a new instance of the OpcName class.
                ///  The underlying .NET application OpcUa stack instance.
                ///  The namespace associated with the information.
                internal OpcName(QualifiedName content, OpcNamespace nameNamespace) : this(content) {

                        // A namespace object that is passed in overrides the one looked up from
                        // the index. A null one keeps the looked-up namespace.
                        this.@namespace = nameNamespace ?? this.@namespace;
                }

                /// Gets a QualifiedName instance that represents the null value.
                public static OpcName Null {

                        get {
                                // The null name is created lazily on first access and then reused.
                                if (OpcName.nullName == (OpcName)null) {
                                        OpcName.nullName = new OpcName(QualifiedName.Null);
                                }

                                return OpcName.nullName;
                        }
                }

                QualifiedName IOpcContainer<QualifiedName>.Content {

                        get {
                                return content;
                        }
                }

                Object IOpcContainer.Content {

                        get {
                                return content;
                        }
                }

                /// Gets a value indicating whether this QualifiedName instance is <see cref="P:Opc.DaldaNix.OpcName.Null"/>.
                public Boolean IsNull {

                        get {
                                return QualifiedName.IsNull(content);
                        }
                }

                /// Gets the namespace of the name.
                public OpcNamespace Namespace {

                        get {
                                return @namespace;
                        }
                }

                /// Gets the namespace index of the name.
                public Int32 NamespaceIndex {

                        get {
                                return content.NamespaceIndex;
                        }
                }

                /// Gets the namespace URI of this name.
                public Uri NamespaceUri {

                        get {
                                return @namespace.Uri;
                        }
                }

                /// Gets the value portion of a QualifiedName.
                public String Value {

                        get {
                                return content.Name;
                        }
                }

                /// Determines whether one specified OPC name is bitwise less than another specified
                /// OPC name.
                /// 
                ///  A OpcName.
                ///  A OpcName.
                /// true if left is bitwise less than right; otherwise, false.
                public static Boolean operator <(OpcName left, OpcName right) {

                        Guard.ThrowIfNullDeep(left, nameof(left), false);

                        return left.CompareTo(right) < 0;
                }

                /// Determines whether one specified OPC name is bitwise less than or equal to another
                /// specified OPC name.
                /// 
                ///  A OpcName.
                ///  A OpcName.
                /// true if left is bitwise less than or equal to right; otherwise, false.
                public static Boolean operator <=(OpcName left, OpcName right) {

                        Guard.ThrowIfNullDeep(left, nameof(left), false);

                        return left.CompareTo(right) <= 0;
                }

                /// Determines whether one specified OPC name is bitwise not equal to another specified
                /// OPC name.
                /// 
                ///  A OpcName.
                ///  A OpcName.
                /// true if left is not equal to right; otherwise, false.
                public static Boolean operator !=(OpcName left, OpcName right) {

                        return !(left == right);
                }

                /// Determines whether two specified OPC name have the same value.
                /// 
                ///  A OpcName.
                ///  A OpcName.
                /// true if left is equal to right; otherwise, false.
                public static Boolean operator ==(OpcName left, OpcName right) {

                        // The cast to Object forces a reference check. A typed == here would call
                        // this operator again and recurse without end.
                        if ((Object)left == null) {
                                return (Object)right == null;
                        }

                        return left.Equals(right);
                }

                /// Determines whether one specified OPC name is bitwise greater than another specified
                /// OPC name.
                /// 
                ///  A OpcName.
                ///  A OpcName.
                /// true if left is bitwise greater than right; otherwise, false.
                public static Boolean operator >(OpcName left, OpcName right) {

                        return right < left;
                }

                /// Determines whether one specified OPC name is bitwise greater than or equal to
                /// another specified OPC name.
                /// 
                ///  A OpcName.
                ///  A OpcName.
                /// true if left is bitwise greater than or equal to right; otherwise, false.
                public static Boolean operator >=(OpcName left, OpcName right) {

                        return right <= left;
                }

                /// Converts the specified System.String to a OpcName instance.
                /// 
                ///  A System.String.
                ///  A OpcName instance if value; otherwise null.
                public static implicit operator OpcName(String value) {

                        // A null string gives a null reference, not OpcName.Null.
                        if (value == null) {
                                return null;
                        }

                        return Parse(value);
                }

                /// Converts the specified QualifiedName object to a OpcName instance.
                /// 
                ///  A OPC stack QualifiedName object.
                ///  A OpcName.
                [CLSCompliant(false)]
                public static implicit operator OpcName(QualifiedName value) {

                        if (value == (QualifiedName)null) {
                                return null;
                        }

                        // When the stack name already has a wrapper, that wrapper is returned, so
                        // a namespace object and flags set on it are kept.
                        if (value.Handle is OpcName name) {
                                return name;
                        }

                        return new OpcName(value);
                }

                /// Converts the specified OpcName instance to a QualifiedName object.
                /// 
                ///  A OpcName instance.
                ///  A OPC stack QualifiedName object.
                [CLSCompliant(false)]
                public static explicit operator QualifiedName(OpcName value) {

                        if (value == (OpcName)null) {
                                return null;
                        }

                        return value.content;
                }

                /// Returns a value indicating whether the value is <see cref="P:Opc.DaldaNix.OpcName.Null"/> or <c>null</c> or
                /// an empty string ("").
                ///  An OpcName object that is <c>null</c>.
                /// true if the name parameter is null or an empty string (""); otherwise, false.
                public static Boolean IsNullOrEmpty(OpcName name) {

                        if (name == (OpcName)null) {
                                return true;
                        }

                        return String.IsNullOrEmpty(name.Value);
                }

                /// Converts the specified System.String that represents a qualified name to its
                /// OpcName equivalent.
                ///  A System.String that contains a qualified name to convert.
                /// A OpcName instance that is equivalent to value; OpcName.Null if value is null or
                /// empty.
                /// value does not contain a valid string representation of a qualified name.
                public static OpcName Parse(String value) {

                        if (TryParse(value, out var name)) {
                                return name;
                        }

                        throw new FormatException("Invalid name format.");
                }

                /// Converts the specified System.String that represents a qualified name to its
                /// OpcName equivalent.
                ///  A System.String that contains a qualified name to convert.
                ///  When this method returns, contains a OpcName instance that is equivalent to value
                /// if value is null, an empty or is not valid; otherwise OpcName.Null. This
                /// parameter or result is passed uninitialized.
                /// true if s was converted successfully; otherwise, false.
                public static Boolean TryParse(String value, out OpcName name) {

                        var qualifiedName = QualifiedName.Parse(value);

                        // A string that parses to the stack's null name yields the shared Null
                        // instance, and TryParse still returns true.
                        if (QualifiedName.IsNull(qualifiedName)) {
                                name = Null;
                        }
                        else {
                                name = new OpcName(qualifiedName);
                        }

                        return name != (OpcName)null;
                }

                /// Compares this instance to a specified object and returns an integer that indicates
                /// whether the value of this instance is less than, equal to, or greater than the value
                /// of the specified object.
                /// 
                ///  An object that evaluates to an OpcName, or null.
                /// A signed number indicating the relative values of this instance and value.
                public Int32 CompareTo(Object other) {

                        return CompareTo(other as OpcName);
                }

                /// Compares the current value of the OpcName class with another instance of the same
                /// type and returns an integer that indicates whether the current instance precedes,
                /// follows, or occurs in the same position in the sort order as the other instance.
                /// 
                ///  An OpcName to compare with this instance.
                /// A signed number indicating the relative values of this instance and the value parameter.
                public Int32 CompareTo(OpcName other) {

                        // Ordering and equality follow the stack QualifiedName comparison of index
                        // and name. The namespace object does not take part.
                        return content.CompareTo(((Object)other != null) ? other.content : null);
                }

                /// Determines whether this instance and another OPC name instance have the same value.
                ///  An OpcName to compare with this instance.
                /// true if the value of the value parameter is the same as the value of this instance;
                /// otherwise, false.
                public override Boolean Equals(Object other) {

                        return Equals(other as OpcName);
                }

                /// Determines whether this instance and another OPC name instance have the same value.
                ///  An OpcName to compare with this instance.
                /// true if the value of the value parameter is the same as the value of this instance; otherwise, false.
                public Boolean Equals(OpcName other) {

                        return CompareTo(other) == 0;
                }

                /// Returns the hash code for this instance.
                /// A 32-bit signed integer hash code.
                public override Int32 GetHashCode() {

                        // The hash follows the stack content, so it stays consistent with the
                        // content-based Equals.
                        return content.GetHashCode();
                }

                /// Returns the fully qualified type name of this instance.
                /// A System.String containing a fully qualified type name.
                public override String ToString() {

                        return content.ToString();
                }

                private static OpcName nullName;
                /// <summary>
                /// The flags record how the name was obtained. Only the internal Set methods change
                /// them, and they are never part of equality.
                /// </summary>
                private NameFlags flags;
                private QualifiedName content;
                private OpcNamespace @namespace;

                internal Boolean HasFlagOne() {

                        return (flags & NameFlags.FromExpandedNodeId) == NameFlags.FromExpandedNodeId;
                }

                internal Boolean HasFlagTwo() {

                        return (flags & NameFlags.FromReferenceDescription) == NameFlags.FromReferenceDescription;
                }

                internal OpcName SetFlagOne() {

                        // The instance is returned so that the call can be chained when a name is
                        // created.
                        flags |= NameFlags.FromExpandedNodeId;

                        return this;
                }

                internal OpcName SetFlagTwo() {

                        flags |= NameFlags.FromReferenceDescription;

                        return this;
                }
        }
}
