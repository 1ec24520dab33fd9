using System;
using System.Diagnostics;
using System.Globalization;
namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a data value read from an OPC node.
    /// </summary>
    public class OpcValue : IOpcContainer<global::Opc.Ua.DataValue>, IOpcContainer, IComparable, IComparable<OpcValue>, IEquatable<OpcValue>, IFormattable {
        /// <summary>
        /// Represents the underlying <see cref="global::Opc.Ua.DataValue"/> instance wrapped by the current object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private readonly global::Opc.Ua.DataValue dsp;

        /// <summary>
        /// Represents the optional service kind used to retrieve the current object.
        /// </summary>
        private ServiceKind? serviceKind;
        /// <summary>
        /// Represents the status of the data value read from the OPC node.
        /// </summary>
        private OpcStatus status;
        /// <summary>
        /// Represents the content of the data value read from the OPC node, as its native
        /// data type.
        /// </summary>
        private object nativeValue;
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified value.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to wrapp in the current object.
        /// </param>
        public OpcValue(object value) {
            // The input is first normalised through AsValue, so the Variant test below sees the
            // unwrapped form rather than any wrapper the caller passed in.
            value = ValueConversions.AsValue<object>(value);
            global::Opc.Ua.Variant wrappedValue;
            // If the valus passed to the constructor is already an instance of
            // OpcVariant we can use it as is, to create the underlying DataValue,
            if (value is global::Opc.Ua.Variant) {
                // A Variant is used as it stands, so its existing TypeInfo carries into the
                // DataValue instead of being inferred again from a boxed copy.
                wrappedValue = (global::Opc.Ua.Variant)value;
                this.dsp = new global::Opc.Ua.DataValue(wrappedValue);
            }
            // Otherwise we need to create a proper OpcVariant from the passed value
            // and set it as the wrapped value instance.
            else {
                this.dsp = new global::Opc.Ua.DataValue(new global::Opc.Ua.Variant(value));
            }
            // The native value is derived from the TypeInfo the Variant ended up with, so Value
            // and DataType describe the same content.
            var typeInfo = this.dsp.WrappedValue.TypeInfo;
            this.nativeValue = ValueConversions.AsFromTypeInfo<object>(value, typeInfo);

            // Creates a new OpcStatus object from the current status code.
            this.Status = new OpcStatus(this.dsp.StatusCode);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified value and source timestamp.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to wrapp in the current object.
        /// </param>
        /// 
        /// <param name="sourceTimestamp">
        /// The optional timestamp the server received the value from the underlying device.
        /// </param>
        public OpcValue(object value, DateTime sourceTimestamp) : this(value) {
            // This runs after the chained constructor, so the DataValue already exists and only
            // its timestamp is overwritten.
            this.dsp.SourceTimestamp = sourceTimestamp;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified value, source timestamp and status.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to wrapp in the current object.
        /// </param>
        /// 
        /// <param name="sourceTimestamp">
        /// The optional timestamp the server received the value from the underlying device.
        /// </param>
        /// 
        /// <param name="status">
        /// The status of the current value.
        /// </param>
        public OpcValue(object value, DateTime sourceTimestamp, OpcStatus status) : this(value, sourceTimestamp) {
            // Setting Status goes through the property setter, which moves the Changed
            // subscription from the default status to this one and copies the new code into the
            // DataValue.
            this.Status = status;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified value, source timestamp and status code.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to wrapp in the current object.
        /// </param>
        /// 
        /// <param name="sourceTimestamp">
        /// The optional timestamp the server received the value from the underlying device.
        /// </param>
        /// 
        /// <param name="statusCode">
        /// The value status code.
        /// </param>
        [CLSCompliant(false)]
        public OpcValue(object value, DateTime sourceTimestamp, OpcStatusCode statusCode) : this(value, sourceTimestamp, new OpcStatus(statusCode)) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified value, source and server timestamps.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to wrapp in the current object.
        /// </param>
        /// 
        /// <param name="sourceTimestamp">
        /// The optional timestamp the server received the value from the underlying device.
        /// </param>
        /// 
        /// <param name="serverTimestamp">
        /// The optional timestamp the OPC UA server published the value.
        /// </param>
        public OpcValue(object value, DateTime sourceTimestamp, DateTime serverTimestamp) : this(value, sourceTimestamp) {
            // The source timestamp has already been set by the chained constructor; only the
            // server timestamp is added here.
            this.dsp.ServerTimestamp = serverTimestamp;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified value, source and server timestamps and status.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to wrapp in the current object.
        /// </param>
        /// 
        /// <param name="sourceTimestamp">
        /// The optional timestamp the server received the value from the underlying device.
        /// </param>
        /// 
        /// <param name="serverTimestamp">
        /// The optional timestamp the OPC UA server published the value.
        /// </param>
        /// 
        /// <param name="status">
        /// The status of the current value.
        /// </param>
        public OpcValue(object value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatus status) : this(value, sourceTimestamp, serverTimestamp) {
            // The same setter path as the other status overloads, so the DataValue status code
            // follows the passed status.
            this.Status = status;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified value, source and server timestamps and status code.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to wrapp in the current object.
        /// </param>
        /// 
        /// <param name="sourceTimestamp">
        /// The optional timestamp the server received the value from the underlying device.
        /// </param>
        /// 
        /// <param name="serverTimestamp">
        /// The optional timestamp the OPC UA server published the value.
        /// </param>
        /// 
        /// <param name="statusCode">
        /// The value status code.
        /// </param>
        [CLSCompliant(false)]
        public OpcValue(object value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatusCode statusCode) : this(value, sourceTimestamp, serverTimestamp, new OpcStatus(statusCode)) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified underlying <see cref="global::Opc.Ua.DataValue"/> instance.
        /// </summary>
        /// 
        /// <param name="dataValue">
        /// The underlying <see cref="global::Opc.Ua.DataValue"/> instance wrapping the
        /// value and the other properties of the data value.
        /// </param>
        internal OpcValue(global::Opc.Ua.DataValue dataValue)
            : this(dataValue, null) {
        }
         /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/> class with the
        /// specified underlying <see cref="global::Opc.Ua.DataValue"/> instance.
        /// </summary>
        /// 
        /// <param name="dataValue">
        /// The underlying <see cref="global::Opc.Ua.DataValue"/> instance wrapping the
        /// value and the other properties of the data value.
        /// </param>
        /// 
        /// <param name="serviceKind">
        /// The optional service kind used to retrive the current object.
        /// </param>
        internal OpcValue(global::Opc.Ua.DataValue dataValue, ServiceKind? serviceKind) {
            // A null DataValue is rejected here, because every member reads through dsp without
            // checking it.
            ArgumentGuard.Argument(dataValue, ResourceStringCache.Lookup(414809105), false);

            // The DataValue is held by reference, not copied, so later writes through this object
            // show up in the instance the caller passed in.
            this.dsp = dataValue;
            var typeInfo = this.dsp.WrappedValue.TypeInfo;
            // The service kind is passed into the conversion, so the same raw value can produce a
            // different native value depending on the service that read it.
            this.nativeValue = ValueConversions.AsFromTypeInfoWithOptions<object>(this.dsp.Value, typeInfo, serviceKind);

            // Creates a new OpcStatus object from the current status code.
            this.Status = new OpcStatus(this.dsp.StatusCode, serviceKind);

            // The service kind is stored after conversion so that later assignments to Value
            // convert with the same options.
            this.serviceKind = serviceKind;
        }
         /// <summary>
        /// Gets the underlying <see cref="global::Opc.Ua.DataValue"/> instance wrapped by the
        /// current object.
        /// </summary>
        /// 
        /// <returns>
        /// The underlying <see cref="global::Opc.Ua.DataValue"/> instance wrapped bythe current
        /// object.
        /// </returns>
        global::Opc.Ua.DataValue IOpcContainer<global::Opc.Ua.DataValue>.Content {
            // Returns the underlying value wrapped the current object.
            get { return this.dsp; }
        }
        /// <summary>
        /// Gets the underlying instance wrapped by the current object.
        /// </summary>
        /// 
        /// <returns>
        /// The underlying instance wrapped bythe current
        /// object.
        /// </returns>
        object IOpcContainer.Content {
            // Returns the underlying value wrapped the current object.
            get { return this.dsp; }
        }

        /// <summary>
        /// Gets the data type of the current value.
        /// </summary>
        /// 
        /// <returns>
        /// A <see cref="OpcDataType"/> that represents the data type of the current value.
        /// </returns>
        public OpcDataType DataType {
            // Gets the data type from the type information of the wrapped OpcVariant object.
            get {
                var wrappedValue = this.dsp.WrappedValue;
                // A Variant with no TypeInfo has no built-in type; it is reported as Null rather
                // than cast.
                if (wrappedValue.TypeInfo == null) {
                    return OpcDataType.Null;
                }
                // The cast relies on OpcDataType sharing its numeric values with the stack's
                // BuiltInType.
                return (OpcDataType)wrappedValue.TypeInfo.BuiltInType;
            }
        }
        /// <summary>
        /// Gets the node identifier that identifies the data type of this OPC value.
        /// </summary>
        /// 
        /// <returns>
        /// An <see cref="OpcNodeId"/> that identifies the data type of this OPC value.
        /// </returns>
        /// 
        /// <remarks>
        /// The <see cref="DataType"/> can only match common (built-in) data types.
        /// <para>Moreover, the <see cref="DataType"/> property is an <see cref="OpcDataType"/>
        /// while the this property is an <see cref="OpcNodeId"/>.</para>
        /// </remarks>
        public virtual OpcNodeId DataTypeId {
            // Gets the type information of the wrapped OpcVariant object.
            get {
                var dataType = this.DataType;
                OpcNodeId dataTypeId = null;
                // Handles the special case where the current OpcVariant has a known type
                // id stored in an additional ExtensionObject instance.
                if (dataType == OpcDataType.ExtensionObject) {
                    // For extension objects the encoded TypeId is taken first, because the
                    // built-in type alone only says "ExtensionObject".
                    if (this.dsp.Value is global::Opc.Ua.ExtensionObject extObject) { dataTypeId = (OpcNodeId)extObject.TypeId; }
                }
                // On the other hand, it tries to guess the data type id from the DataType
                // property (calling the available overloads other than this property getter).
                if (dataTypeId == null) {
                    // This is the fallback whenever no extension TypeId was found, including an
                    // ExtensionObject whose Value is not an ExtensionObject instance.
                    dataTypeId = OpcDataTypes.GetNodeId(dataType);
                }
                return dataTypeId;
            }
        }
        /// <summary>
        /// Gets the value rank of the current value.
        /// </summary>
        /// 
        /// <returns>
        /// The value rank from the type information of the wrapped value; <c>-2</c> if
        /// no type information is available.
        /// </returns>
        public int Rank {
            get {
                var wrappedValue = this.dsp.WrappedValue;
                if (wrappedValue.TypeInfo == null) {
                    // -2 is returned when there is no type information at all, so it is not
                    // confused with any rank the TypeInfo reports.
                    return -2;
                }
                return this.dsp.WrappedValue.TypeInfo.ValueRank;
            }
        }

        /// <summary>
        /// Gets a value that indicates the picoseconds portion of the time at which the OPC UA server
        /// received the value from the underlying device.
        /// </summary>
        /// 
        /// <returns>
        /// A value that indicates the picoseconds portion of the time at which the OPC UA server
        /// received the value from the underlying device.
        /// </returns>
        public ushort ServerPicoseconds {
            get { return this.dsp.ServerPicoseconds; }
            set { this.dsp.ServerPicoseconds = value; }
        }
        /// <summary>
        /// Gets a timestamp that indicates the UTC date and time at which the OPC UA server
        /// received the value from the underlying device.
        /// </summary>
        /// 
        /// <returns>
        /// A <see cref="DateTime"/> that indicates the UTC date and time at which the OPC UA
        /// server received the value from the underlying device.
        /// </returns>
        public DateTime? ServerTimestamp {
            get {
                // DateTime.MinValue serves as "not set" in the DataValue, so it is exposed as
                // null.
                if (this.dsp.ServerTimestamp == DateTime.MinValue) {
                    return null;
                }
                return this.dsp.ServerTimestamp;
            }
            set {
                if (value == null) {
                    // Null is stored back as DateTime.MinValue, the same "not set" marker the
                    // getter maps to null.
                    this.dsp.ServerTimestamp = DateTime.MinValue;
                }
                else {
                    this.dsp.ServerTimestamp = value.Value;
                }
            }
        }
        /// <summary>
        /// Gets a value that indicates the picoseconds portion of the time at which the underlying
        /// device acquired the value.
        /// </summary>
        /// 
        /// <returns>
        /// A value that indicates the picoseconds portion of the time at which the underlying
        /// device acquired the value.
        /// </returns>
        public ushort SourcePicoseconds {
            get { return this.dsp.SourcePicoseconds; }
            set { this.dsp.SourcePicoseconds = value; }
        }
        /// <summary>
        /// Gets a timestamp that indicates the UTC date and time at which the underlying
        /// device acquired the value.
        /// </summary>
        /// 
        /// <returns>
        /// A <see cref="DateTime"/> that indicates the UTC date and time at which the underlying
        /// device acquired the value.
        /// </returns>
        public DateTime? SourceTimestamp {
            get {
                // DateTime.MinValue means "no source timestamp" and is reported as null.
                if (this.dsp.SourceTimestamp == DateTime.MinValue) {
                    return null;
                }
                return this.dsp.SourceTimestamp;
            }
            set {
                if (value == null) {
                    // Clearing writes DateTime.MinValue, which the getter turns back into null.
                    this.dsp.SourceTimestamp = DateTime.MinValue;
                }
                else {
                    this.dsp.SourceTimestamp = value.Value;
                }
            }
        }
        /// <summary>
        /// Gets the <see cref="OpcStatus"/> instance that indicates the status of the
        /// value read from the OPC node.
        /// </summary>
        /// 
        /// <value>
        /// An <see cref="OpcStatus"/> object that indicates the status of the value read
        /// from the OPC node.
        /// </value>
        public OpcStatus Status {
            get { return this.status; }
            private set {
                // The handler is detached from the old status first; otherwise a replaced status
                // would still rewrite this value's status code whenever it changes.
                if (this.status != null) {
                    this.status.Changed -= this.OnStatusChanged;
                }
                this.status = value;
                if (this.status != null) {
                    this.status.Changed += this.OnStatusChanged;
                }
                // The status code is copied immediately, so the DataValue matches the new status
                // even before any Changed event fires.
                this.UpdateStatusCode();
            }
        }
        /// <summary>
        /// Gets the value read from the OPC node, as its native data type.
        /// </summary>
        /// 
        /// <returns>
        /// An <see cref="object"/> that contains the value read from the OPC node,
        /// as its native data type.
        /// </returns>
        public object Value {
            get { return this.nativeValue; }
            set {
                // Primitive inputs are converted with the stored service kind for the native view,
                // while the raw input goes into the DataValue.
                if (ValueConversions.IsPrimitiveType<object>(value)) {
                    this.nativeValue = ValueConversions.AsWithOptions<object>(value, this.serviceKind);
                    if (value is global::Opc.Ua.Variant) {
                        // A Variant replaces the whole wrapped value, including its TypeInfo,
                        // instead of being boxed as the content of another Variant.
                        this.dsp.WrappedValue = (global::Opc.Ua.Variant)value;
                    }
                    else {
                        this.dsp.Value = value;
                    }
                }
                else {
                    // Non-primitive inputs are kept as given for Value, and only their AsValue
                    // form is written into the DataValue.
                    this.nativeValue = value;
                    var convertedValue = ValueConversions.AsValue<object>(value);
                    if (convertedValue is global::Opc.Ua.Variant) {
                        this.dsp.WrappedValue = (global::Opc.Ua.Variant)convertedValue;
                    }
                    else {
                        this.dsp.Value = convertedValue;
                    }
                }
            }
        }
           /// <summary>
        /// Determines whether the first <see cref="OpcValue"/> object is less than the
        /// second <see cref="OpcValue"/> object.
        /// </summary>
        /// 
        /// <param name="left">
        /// The first <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <param name="right">
        /// The second <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <returns>
        /// <b>true</b> if <paramref name="left"/> is less than <paramref name="right"/>;
        /// otherwise, <b>false</b>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <(OpcValue left, OpcValue right) {
            // Only the left operand is checked; a null right operand reaches CompareTo, which
            // orders any instance after null.
            ArgumentGuard.Argument(left, ResourceStringCache.Lookup(414777758), false);

            return left.CompareTo(right) < 0;
        }
        /// <summary>
        /// Determines whether the first <see cref="OpcValue"/> object is less than or equal
        /// to the second <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="left">
        /// The first <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <param name="right">
        /// The second <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <returns>
        /// <b>true</b> if <paramref name="left"/> is less than or equal to <paramref name="right"/>;
        /// otherwise, <b>false</b>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <=(OpcValue left, OpcValue right) {
            ArgumentGuard.Argument(left, ResourceStringCache.Lookup(414777758), false);

            return left.CompareTo(right) <= 0;
        }
        /// <summary>
        /// Determines whether two <see cref="OpcValue"/> objects are not equal.
        /// </summary>
        /// 
        /// <param name="left">
        /// The first <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <param name="right">
        /// The second <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <returns>
        /// <b>true</b> if <paramref name="left"/> and <paramref name="right"/>
        /// are not equal; otherwise, <b>false</b>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcValue left, OpcValue right) {
            // This is the negation of ==, so the same null handling applies.
            return !(left == right);
        }
        /// <summary>
        /// Determines whether two <see cref="OpcValue"/> objects are equal.
        /// </summary>
        /// 
        /// <param name="left">
        /// The first <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <param name="right">
        /// The second <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <returns>
        /// <b>true</b> if <paramref name="left"/> and <paramref name="right"/> are
        /// equal; otherwise, <b>false</b>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcValue left, OpcValue right) {
            if (left is null) {
                // Two nulls are equal; a null and an instance are not.
                return (right is null);
            }
            // Equality is defined by CompareTo returning 0, so timestamps and status take part,
            // not just the content.
            return left.Equals(right);
        }
        /// <summary>
        /// Determines whether a <see cref="OpcValue"/> object is greater than another
        /// <see cref="OpcValue"/> object.
        /// </summary>
        /// 
        /// <param name="left">
        /// The first <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <param name="right">
        /// The second <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <returns>
        /// <b>true</b> if <paramref name="left"/> is greater than <paramref name="right"/>;
        /// otherwise, <b>false</b>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >(OpcValue left, OpcValue right) {
            // This is defined through <, so a null right operand reaches that operator's argument
            // check.
            return (right < left);
        }
        /// <summary>
        /// Determines whether a <see cref="OpcValue"/> object is greater than or equal
        /// to another <see cref="OpcValue"/> object.
        /// </summary>
        /// 
        /// <param name="left">
        /// The first <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <param name="right">
        /// The second <see cref="OpcValue"/> object to compare.
        /// </param>
        /// 
        /// <returns>
        /// <b>true</b> if <paramref name="left"/> is greater than or equal to <paramref name="right"/>;
        /// otherwise, <b>false</b>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >=(OpcValue left, OpcValue right) {
            // This is defined through <=, so a null right operand reaches that operator's argument
            // check.
            return (right <= left);
        }
         /// <summary>
        /// Converts a <see cref="bool"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(bool value) {
            // Each implicit primitive conversion goes through the object constructor, so the
            // Variant type is inferred from the runtime type.
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="bool"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(bool? value) {
            // A nullable with no value boxes to null and is wrapped as a null value; no null
            // OpcValue is returned.
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="byte"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(byte value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="byte"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(byte? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="sbyte"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(sbyte value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="sbyte"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(sbyte? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="char"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(char value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="char"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(char? value) {
            return new OpcValue(value);
        }
        /// <summary>
        ///  Converts a <see cref="decimal"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(decimal value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="decimal"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(decimal? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="double"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(double value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="double"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(double? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="float"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(float value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="float"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(float? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="int"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(int value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="int"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(int? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="uint"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(uint value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="uint"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(uint? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="long"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(long value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="long"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(long? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="ulong"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ulong value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="ulong"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ulong? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="short"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(short value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="short"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(short? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="ushort"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ushort value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a nullable <see cref="ushort"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ushort? value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="string"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The converted value.
        /// </returns>
        /// 
        /// <remarks>
        /// The value will be converted to the corresponding OPC UA standard data type;
        /// if the conversion fails the returned result will be <c>null</c>.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcValue(string value) {
            return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="global::Opc.Ua.DataValue"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The <see cref="global::Opc.Ua.DataValue"/> to convert.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcValue"/> that represents the converted input parameter.
        /// </returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(global::Opc.Ua.DataValue value) {
            // A null DataValue gives a null OpcValue rather than reaching the internal
            // constructor's argument check.
            if (value == null) { return null; }
            return new OpcValue(value);
        }
         /// <summary>
        /// Converts a <see cref="global::Opc.Ua.Variant"/> to an <see cref="OpcValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The <see cref="global::Opc.Ua.Variant"/> to convert.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcValue"/> that represents the converted input parameter.
        /// </returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(global::Opc.Ua.Variant value) {
           // The cast to object selects the public constructor, which keeps the Variant as it is
           // instead of treating it as a DataValue.
           return new OpcValue(value);
        }
        /// <summary>
        /// Converts a <see cref="OpcValue"/> to a <see cref="global::Opc.Ua.DataValue"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The <see cref="OpcValue"/> to convert.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="global::Opc.Ua.DataValue"/> that represents the converted
        /// input parameter.
        /// </returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static explicit operator global::Opc.Ua.DataValue(OpcValue value) {
            if (value == null) { return null; }
            // The wrapped instance itself is returned, so changes to the returned DataValue also
            // change this OpcValue.
            return value.dsp;
        }

        /// <summary>
        /// Gets the value read from the OPC node, as its expected data type.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// The data type expected for the current value.
        /// </typeparam>
        /// 
        /// <param name="defaultValue">
        /// An optional default value to be returned in case the conversion to the
        /// expected data type cannot be performed.
        /// </param>
        /// 
        /// <returns>
        /// A <typeparamref name="T"/> object that contains the value,
        /// read from the OPC node.
        /// </returns>
        public T As<T>(T defaultValue = default(T)) {
            T Result;
            // The conversion works on the native value, not on the raw DataValue content.
            if (OpcValue.Convert<T>(this.nativeValue, out Result)) {
                return Result;
            }
            // Any failed conversion, including a null native value, yields the caller's default
            // and not an exception from this step.
            return defaultValue;
        }
        /// <summary>
        /// Gets the value read from the OPC node, as its expected data type.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// The data type expected for the current value.
        /// </typeparam>
        /// 
        /// <returns>
        /// A <see cref="OpcValue{T}"/> object that represents a strongly typed value.
        /// </returns>
        /// 
        /// <remarks>
        /// If the underlying data type of the value wrapped in the current
        /// <see cref="OpcValue"/> object cannot be converted to the requested generic
        /// data type <typeparamref name="T"/>, the method returns <c>null</c>.
        /// </remarks>
        public OpcValue<T> AsValue<T>() {
            T result;
            if (OpcValue.Convert<T>(this.nativeValue, out result)) {
                // The typed copy takes the raw DataValue timestamps, so an unset timestamp is
                // passed on as DateTime.MinValue.
                return new OpcValue<T>(
                    result,
                    this.dsp.SourceTimestamp,
                    this.dsp.ServerTimestamp,
                    (OpcStatusCode)(uint)this.dsp.StatusCode
                ) { SourcePicoseconds = this.dsp.SourcePicoseconds, ServerPicoseconds = this.dsp.ServerPicoseconds };
            }
            // Null signals a failed conversion, so callers must check for it before use.
            return null;
        }

        /// <summary>
        /// Compares the current instance with another <see cref="OpcValue"/> instance and
        /// returns an integer that indicates whether the current instance precedes, follows,
        /// or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// 
        /// <param name="other">
        /// Another <see cref="OpcValue"/> instance to compare with this instance.
        /// </param>
        /// 
        /// <returns>
        /// <b>-1</b> if the current instance preceeds <paramref name="other"/>.
        /// <para><b>0</b> if the current instance is the same as <paramref name="other"/>.</para>
        /// <para><b>+1</b> if the current instance follows <paramref name="other"/>.</para>
        /// </returns>
        public virtual int CompareTo(object other) {
            // A non-OpcValue argument becomes null and therefore compares as less than this
            // instance.
            return this.CompareTo(other as OpcValue);
        }
        /// <summary>
        /// Compares the current instance with another <see cref="OpcValue"/> instance and
        /// returns an integer that indicates whether the current instance precedes, follows,
        /// or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// 
        /// <param name="other">
        /// Another <see cref="OpcValue"/> instance to compare with this instance.
        /// </param>
        /// 
        /// <returns>
        /// <b>-1</b> if the current instance preceeds <paramref name="other"/>.
        /// <para><b>0</b> if the current instance is the same as <paramref name="other"/>.</para>
        /// <para><b>+1</b> if the current instance follows <paramref name="other"/>.</para>
        /// </returns>
        public virtual int CompareTo(OpcValue other) {
            // Any instance sorts after null.
            if (other == null) { return 1; }
            // The ordering keys are, in sequence: server timestamp, server picoseconds, source
            // timestamp, source picoseconds, status code, then the content. The first key that
            // differs decides the result.
            if (this.dsp.ServerTimestamp != other.dsp.ServerTimestamp) {
                return (this.dsp.ServerTimestamp > other.dsp.ServerTimestamp ? 1 : -1);
            }
            if (this.dsp.ServerPicoseconds != other.dsp.ServerPicoseconds) {
                return (this.dsp.ServerPicoseconds > other.dsp.ServerPicoseconds ? 1 : -1);
            }
            if (this.dsp.SourceTimestamp != other.dsp.SourceTimestamp) {
                return (this.dsp.SourceTimestamp > other.dsp.SourceTimestamp ? 1 : -1);
            }
            if (this.dsp.SourcePicoseconds != other.dsp.SourcePicoseconds) {
                return (this.dsp.SourcePicoseconds > other.dsp.SourcePicoseconds ? 1 : -1);
            }
            if (this.dsp.StatusCode.Code != other.dsp.StatusCode.Code) {
                return (this.dsp.StatusCode.Code > other.dsp.StatusCode.Code ? 1 : -1);
            }
            // If the contents differ but this content is not IComparable, the result is 0, so such
            // values compare as equal.
            if (!Object.Equals(this.nativeValue, other.nativeValue)) {
                var comparable = (this.nativeValue as IComparable);
                if (comparable != null) {
                    // The content's own CompareTo decides here and may throw if the other content
                    // is of an incompatible type.
                    return comparable.CompareTo(other.nativeValue);
                }
            }
            return 0;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current instance of
        /// <see cref="OpcValue"/>.
        /// </summary>
        ///
        /// <param name="other">
        /// The object to compare to the current object.
        /// </param>
        ///
        /// <returns>
        /// <b>true</b> if the object represented by <paramref name="other"/> is both an
        /// instance of <see cref="OpcValue"/> and equal to the current
        /// <see cref="OpcValue"/>; otherwise, <b>false</b>.
        /// </returns>
        public override bool Equals(object other) {
            return this.Equals(other as OpcValue);
        }
        /// <summary>
        /// Determines whether the specified object is equal to the current instance of
        /// <see cref="OpcValue"/>.
        /// </summary>
        ///
        /// <param name="other">
        /// The object to compare to the current object.
        /// </param>
        ///
        /// <returns>
        /// <b>true</b> if the object represented by <paramref name="other"/> is
        /// equal to the current <see cref="OpcValue"/>; otherwise, <b>false</b>.
        /// </returns>
        public virtual bool Equals(OpcValue other) {
            return (this.CompareTo(other) == 0);
        }
        /// <summary>
        /// Returns a 32-bit signed integer that is the hash code for this instance.
        /// </summary>
        /// 
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode() {
            // The hash comes from the DataValue, not from the keys CompareTo uses.
            return this.dsp.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current OpcValue object.
        /// </summary>
        /// 
        /// <returns>
        /// A string that represents the current OpcValue object.
        /// </returns>
        public override string ToString() {
            return this.ToString(null, null);
        }
        /// <summary>
        /// Returns a string that represents the current OpcValue object, using the specified format.
        /// </summary>
        /// <remarks>
        /// Returns a string that represents the current string value of the current OpcValue object.
        /// The returned string takes the specified <paramref name="format"/> into consideration when
        /// the value in the current instance is convertible to <see cref="IFormattable"/>,
        /// via the <see cref="IFormattable.ToString(string, IFormatProvider)"/> method.
        /// </remarks>
        /// <param name="format">
        /// A standard or custom numeric format string, passed to the
        /// <see cref="IFormattable.ToString(string, IFormatProvider)"/> method.
        /// </param>
        /// <param name="formatProvider">
        /// An object that provides culture-specific formatting information,
        /// passed to the <see cref="IFormattable.ToString(string, IFormatProvider)"/> method.
        /// </param>
        /// <returns>
        /// A string that represents the current OpcValue object.
        /// </returns>
        public virtual string ToString(string format, IFormatProvider formatProvider) {
            var content = this.nativeValue;
            // Only a non-null format triggers IFormattable formatting; with a null format plain
            // ToString is used.
            if (format != null && content is IFormattable) {
                content = ((IFormattable)content).ToString(format, formatProvider);
            }
            // A null content returns a fixed resource string instead of an empty string.
            if (content == null) { return ResourceStringCache.Lookup(415119612); }
            return content.ToString();
        }

        /// <summary>
        /// Updates the <see cref="Status"/> of the current instance with the specified
        /// status.
        /// </summary>
        internal virtual void Update(OpcStatus status) {
           // The existing status object is updated in place, so its Changed event reaches this
           // value and updates the status code.
           this.Status.Update(status);
        }
        /// <summary>
        /// Updates the <see cref="Status"/> and the value of the current object.
        /// </summary>
        internal virtual void Update(OpcStatus status, object value) {
            var valueAsValue = (value as OpcValue);
            // If the passed value is another OpcValue instance, update the value
            // of the current with the value of the input parameter.
            if (valueAsValue != null) { this.SetValue(valueAsValue, false); }
            // Otherwise sets the Value as is.
            else { this.Value = value; }
            // Then at least updates the status for sure.
            this.Status.Update(status);
        }
        /// <summary>
        /// Updates the current instance with the specified instance of
        /// <see cref="OpcValue"/>.
        /// </summary>
        internal virtual void Update(OpcValue value) {
            // A full update also copies the status code and status state from the source.
            this.SetValue(value, true);
        }

        /// <summary>
        /// Converts the specified object to the specified target type if supported.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// The type of conversion result.
        /// </typeparam>
        /// 
        /// <param name="source">
        /// The source object to convert.
        /// </param>
        /// 
        /// <param name="value">
        /// The converted value if the conversion succeeded; otherwise the default value.
        /// </param>
        /// 
        /// <returns>
        /// <b>true</b> if the type of the value object can be converted to the
        /// specified type; otherwise, <b>false</b>.
        /// </returns>
       private static bool Convert<T>(object source, out T value) {
            // On any failure the out value remains default(T) and false is returned.
            Type typeT;
            bool succeeded = false;
            Array array;
            value = default(T);
            if (source != null) {
                // UnwrapElementType reduces T to the type that is actually converted to;
                // isNullable selects the array branch below.
                typeT = UaTypeConverter.UnwrapElementType(typeof(T), out bool isNullable);
                if (source is T) {
                    var valueT = (T)source;
                    // Enums are sent on to Enum.ToObject even when the source already has type T.
                    if (!typeT.IsEnum) {
                        value = valueT;
                        succeeded = true;
                        return succeeded;
                    }
                }
                // Guids need their own handling, because strings and byte arrays do not convert to
                // Guid through IConvertible.
                if (typeT == typeof(Guid)) {
                    if (isNullable) {
                        if (source is string[] stringArray) {
                            var guidArray = new Guid[stringArray.Length];
                            for (var n = 0; n < stringArray.Length; n++) {
                                if (Guid.TryParse(stringArray[n], out Guid guidValue)) {
                                    guidArray[n] = guidValue;
                                }
                                else {
                                    // A single element that cannot be parsed fails the whole array
                                    // rather than leaving an empty Guid in its place.
                                    guidArray = null;
                                    break;
                                }
                            }
                            if (guidArray != null) {
                                value = (T)(object)guidArray;
                                succeeded = true;
                            }
                        }
                        else if (source is byte[][] bytesArray) {
                            var guidArray = new Guid[bytesArray.Length];
                            for (var n = 0; n < bytesArray.Length; n++) {
                                var bytes = bytesArray[n];
                                // Only 16-byte entries can form a Guid; any other length fails the
                                // whole array.
                                if (bytes.Length == 16) {
                                    guidArray[n] = new Guid(bytes);
                                }
                                else {
                                    guidArray = null;
                                    break;
                                }
                            }
                            if (guidArray != null) {
                                value = (T)(object)guidArray;
                                succeeded = true;
                            }
                        }
                    }
                    else {
                        if (source is string stringValue) {
                            if (Guid.TryParse(stringValue, out Guid guidValue)) {
                                value = (T)(object)guidValue;
                                succeeded = true;
                            }
                        }
                        else if (source is byte[] bytes && bytes.Length == 16) {
                            value = (T)(object)new Guid(bytes);
                            succeeded = true;
                        }
                    }
                }
                // A successful Guid conversion returns here, so it never reaches the general
                // IConvertible path.
                if (succeeded) {
                    return succeeded;
                }

                if (isNullable) {
                    if (source is Array arraySource) {
                        array = null;
                        // Converts each variant object in the source array to the target type.
                        if (arraySource.Rank == 1) {
                            // Converts each variant object in the source array to the target type.
                            array = Array.CreateInstance(typeT, arraySource.Length);
                            for (var n = 0; n < array.Length; n++) {
                                source = arraySource.GetValue(n);
                                if (typeT.IsEnum) {
                                    array.SetValue(Enum.ToObject(typeT, source), n);
                                }
                                else if (source is IConvertible convertibleSource) {
                                    // Each element is converted with the invariant culture, so the
                                    // result does not depend on the current culture; a conversion
                                    // that cannot be done throws.
                                    array.SetValue(convertibleSource?.ToType(typeT, CultureInfo.InvariantCulture), n);
                                }
                                else {
                                    // An element that cannot be converted discards the partial
                                    // array, and the conversion reports failure.
                                    array = null;
                                    break;
                                }
                            }
                        }
                        else {
                            // Handles multi dimensional arrays
                            var rank = arraySource.Rank;
                            // Every dimension length is kept, so the target array has the same
                            // shape as the source.
                            var dimLengths = new long[rank];
                            for (var n = 0; n < rank; n++) {
                                dimLengths[n] = arraySource.GetLongLength(n);
                            }
                            var indices = new long[rank];
                            array = Array.CreateInstance(typeT, dimLengths);
                            // Elements are visited in row-major order, with the last index
                            // changing fastest. For a 2x3 array the order is [0,0], [0,1], [0,2],
                            // [1,0] and so on.
                            for (var n = 0; n < arraySource.Length; n++) {
                                source = arraySource.GetValue(indices);
                                if (typeT.IsEnum) {
                                    array.SetValue(Enum.ToObject(typeT, source), indices);
                                }
                                else if (source is IConvertible convertibleSource) {
                                    array.SetValue(convertibleSource?.ToType(typeT, CultureInfo.InvariantCulture), indices);
                                }
                                else {
                                    array = null;
                                    break;
                                }

                                // Increments the array indexes as if they were the result of n++
                                indices[indices.Length - 1]++; // Increments the last element of the indices

                                // This is the carry step. When an index reaches its dimension
                                // length it resets to 0 and the index to its left is incremented.
                                // For example, [0,3] in a 2x3 array becomes [1,0].
                                for (var m = rank - 1; m >= 0; m--) {
                                    // Carrying stops at the first index that is still within its
                                    // dimension.
                                    if (indices[m] > 0L && indices[m] < dimLengths[m]) { break; }
                                    indices[m] = 0L;
                                    if (m > 0) { indices[m - 1]++; }
                                }
                            }
                        }
                        if (array != null) {
                            value = (T)(object)array;
                            succeeded = true;
                        }
                    }
                }
                else {
                    if (typeT.IsEnum) {
                        // An enum target is built from the underlying numeric source and can throw
                        // if the source is not an integral type.
                        value = (T)Enum.ToObject(typeT, source);
                        succeeded = true;
                    }
                    else if (source is IConvertible convertibleSource) {
                        // The invariant culture makes string-to-number conversion independent of
                        // the current culture; a conversion that cannot be done, such as a
                        // non-numeric string to a number, returns false.
                        try {
                            value = (T)convertibleSource.ToType(typeT, CultureInfo.InvariantCulture);
                            succeeded = true;
                        }
                        catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) {
                        }
                    }
                }
            }
            return succeeded;
        }

        /// <summary>
        /// Called after changes were made to the <see cref="Status"/>.
        /// </summary>
        /// 
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// 
        /// <param name="e">
        /// The event data.
        /// </param>
        private void OnStatusChanged(object sender, EventArgs e) {
            this.UpdateStatusCode();
        }
        /// <summary>
        /// Sets the current instance with the specified instance of
        /// <see cref="OpcValue"/>.
        /// </summary>
        private void SetValue(OpcValue source, bool updateStatus) {
            if (source != null) {
                // Skipping an update from an equal value also prevents a self-update from
                // resetting status.
                if (!Object.Equals(source, this)) {
                    this.dsp.ServerPicoseconds = source.dsp.ServerPicoseconds;
                    this.dsp.ServerTimestamp = source.dsp.ServerTimestamp;
                    this.dsp.SourcePicoseconds = source.dsp.SourcePicoseconds;
                    this.dsp.SourceTimestamp = source.dsp.SourceTimestamp;
                    // Content and TypeInfo are replaced together, so DataType follows the source.
                    this.dsp.WrappedValue = source.dsp.WrappedValue;
                    // The service kind is copied so that later Value assignments convert the same
                    // way the source did.
                    this.serviceKind = source.serviceKind;
                    this.nativeValue = source.nativeValue;
                    if (updateStatus) {
                        // The raw status code is set before the status object, and the status
                        // object's Changed handler then rewrites it from the updated status.
                        this.dsp.StatusCode = source.dsp.StatusCode;
                        this.Status.Update(source.Status);
                    }
                }
            }
        }
        /// <summary>
        /// Updates the <see cref="Opc.Ua.DataValue.StatusCode"/> property.
        /// </summary>
        private void UpdateStatusCode() {
            // The status object is the single source of truth; the DataValue code is always
            // overwritten from it.
            this.dsp.StatusCode = (global::Opc.Ua.StatusCode)(uint)this.status.Code;
        }
    }
}
