using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a value of an OPC node in a UA server.
    /// </summary>
    public class OpcValue : IOpcContainer<DataValue>, IOpcContainer, IFormattable, IComparable, IComparable<OpcValue>, IEquatable<OpcValue>
    {

        /// <summary>
        ///     Source of the <see cref="OpcValue"/>.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly DataValue dataValue;

        private ConversionOptions? conversionOptions;
        private OpcStatus status;
        private object currentValue;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValue"/> class with the specified value.
        /// </summary>
        /// <param name="value"></param>
        public OpcValue(object value)
        {
            // Unwrapping first means an OpcValue or other wrapper passed in is stored by its inner
            // content, so the DataValue never nests a wrapper.
            value = ValueConverter.ToUnwrappedValue<object>(value);
            // A Variant is adopted as the wrapped value directly, keeping its type info; wrapping
            // it again in a new Variant would lose that.
            if (value is Variant)
            {
                var variant = (Variant)value;
                dataValue = new DataValue(variant);
            }
            else
            { 
                dataValue = new DataValue(new Variant(value));
            }

            // The display value is derived from the Variant's type info, so Value can differ in
            // form from the object passed in.
            var typeInfo = dataValue.WrappedValue.TypeInfo;
            currentValue = ValueConverter.ToContentValue<object>(value, typeInfo);

            // Attaching the status also writes its code into the DataValue, so the DataValue's
            // status follows the OpcStatus from the start.
            AttachStatus(new OpcStatus(dataValue.StatusCode));
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValue"/> class with the specified value and timestamp.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceTimestamp"></param>
        public OpcValue(object value, DateTime sourceTimestamp) : this(value)
        {
            // Set after the chained constructor has built the DataValue; the status code is
            // already synced at this point.
            dataValue.SourceTimestamp = sourceTimestamp;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValue"/>
        ///     class with the specified value, timestamp, and status.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceTimestamp"></param>
        /// <param name="status"></param>
        public OpcValue(object value, DateTime sourceTimestamp, OpcStatus status) : this(value, sourceTimestamp)
        {
            // Replaces the default status attached by the base constructor; the old status's
            // Changed handler is detached first.
            AttachStatus(status);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValue"/>
        ///     class with the specified value, timestamp, and status code.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceTimestamp"></param>
        /// <param name="statusCode"></param>
        [CLSCompliant(false)]
        public OpcValue(object value, DateTime sourceTimestamp, OpcStatusCode statusCode) : this(value, sourceTimestamp, new OpcStatus(statusCode))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/>
        /// class with the specified value and timestamps.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceTimestamp"></param>
        /// <param name="serverTimestamp"></param>
        public OpcValue(object value, DateTime sourceTimestamp, DateTime serverTimestamp) : this(value, sourceTimestamp)
        {
            dataValue.ServerTimestamp = serverTimestamp;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/>
        /// class with the specified value, timestamps, and status.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceTimestamp"></param>
        /// <param name="serverTimestamp"></param>
        /// <param name="status"></param>
        public OpcValue(object value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatus status) : this(value, sourceTimestamp, serverTimestamp)
        {
            AttachStatus(status);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue"/>
        /// class with the specified value, timestamps, and status code.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceTimestamp"></param>
        /// <param name="serverTimestamp"></param>
        /// <param name="statusCode"></param>
        [CLSCompliant(false)]
        public OpcValue(object value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatusCode statusCode) : this(value, sourceTimestamp, serverTimestamp, new OpcStatus(statusCode))
        {
        }

        internal OpcValue(DataValue content) : this(content, null)
        { 
        }

        /// <summary>
        /// Wraps an existing DataValue without copying it, so later changes made through this
        /// instance are visible in the given DataValue.
        /// </summary>
        internal OpcValue(DataValue content, ConversionOptions? options)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            dataValue = content;

            var typeInfo = dataValue.WrappedValue.TypeInfo;
            // Options are passed here so the initial Value is converted the same way later
            // assignments through Value are.
            currentValue = ValueConverter.ToContentValue<object>(dataValue.Value, typeInfo, options);

            // The status is built with the same options and attached before the options are
            // stored, because AttachStatus does not read them.
            AttachStatus(new OpcStatus(dataValue.StatusCode, options));
            conversionOptions = options;
        }

        /// <summary>
        /// Both Content members expose the same DataValue instance that this object reads and
        /// writes.
        /// </summary>
        DataValue IOpcContainer<DataValue>.Content => dataValue;

        object IOpcContainer.Content => dataValue;

        /// <summary>
        /// Gets the data type of the value underlying built-in type.
        /// </summary>
        public OpcDataType DataType
        {
            get
            {
                var wrapped = dataValue.WrappedValue;
                // A missing TypeInfo means the Variant holds no value, reported as
                // OpcDataType.Null.
                if (wrapped.TypeInfo == null)
                    return OpcDataType.Null;
                return (OpcDataType)wrapped.TypeInfo.BuiltInType;
            }
        }

        /// <summary>
        /// Gets the node ID of the value's data type.
        /// </summary>
        public virtual OpcNodeId DataTypeId
        {
            get
            {
                var dataType = DataType;
                OpcNodeId dataTypeId = null;

                // Only an ExtensionObject carries its own type id; every other value falls back to
                // the node id of its built-in type.
                if (dataType == OpcDataType.ExtensionObject)
                {
                    var extensionObject = dataValue.Value as ExtensionObject;
                    if (extensionObject != null)
                        dataTypeId = (OpcNodeId)extensionObject.TypeId;
                }
                // Also covers an ExtensionObject whose TypeId converts to null.
                if (dataTypeId == null)
                    dataTypeId = OpcDataTypes.GetNodeId(dataType);

                return dataTypeId;
            }
        }

        /// <summary>
        /// Gets the value rank.
        /// </summary>
        public int Rank
        {
            get
            {
                var wrapped = dataValue.WrappedValue;
                // Without TypeInfo the rank is unknown, so ValueRanks.Any is returned instead of a
                // concrete rank.
                if (wrapped.TypeInfo == null)
                    return ValueRanks.Any;
                return dataValue.WrappedValue.TypeInfo.ValueRank;
            }
        }

        /// <summary>
        /// Gets or sets the picoseconds part of the server timestamp.
        /// </summary>
        public ushort ServerPicoseconds
        {
            get => dataValue.ServerPicoseconds;
            set => dataValue.ServerPicoseconds = value;
        }

        /// <summary>
        /// Gets or sets the timestamp which was applied when the item arrived at the server via an asynchronous update or a synchronous read.
        /// </summary>
        public DateTime? ServerTimestamp
        {
            get
            {
                // DateTime.MinValue in the DataValue stands for "no timestamp" and is reported as
                // null.
                if (this.dataValue.ServerTimestamp == DateTime.MinValue)
                    return null;
                return this.dataValue.ServerTimestamp;
            }
            set
            {
                // Null is stored back as DateTime.MinValue, so setting null and reading again
                // returns null.
                if (value == null)
                    this.dataValue.ServerTimestamp = DateTime.MinValue;
                else
                    this.dataValue.ServerTimestamp = value.Value;
            }
        }

        /// <summary>
        /// Gets or sets the picoseconds part of the source timestamp.
        /// </summary>
        public ushort SourcePicoseconds
        {
            get => dataValue.SourcePicoseconds;
            set => dataValue.SourcePicoseconds = value;
        }

        /// <summary>
        /// Gets or sets the timestamp that shall be applied when the item
        /// arrived at the server via an asynchronous write or read.
        /// </summary>
        public DateTime? SourceTimestamp
        {
            get
            {
                // Same mapping as ServerTimestamp: DateTime.MinValue is exposed as null.
                if (dataValue.SourceTimestamp == DateTime.MinValue)
                    return null;
                return dataValue.SourceTimestamp;
            }
            set
            {
                // Null is stored as DateTime.MinValue, matching the getter.
                if (value == null)
                    dataValue.SourceTimestamp = DateTime.MinValue;
                else
                    dataValue.SourceTimestamp = value.Value;
            }
        }

        /// <summary>
        /// Gets the value status code.
        /// </summary>
        public OpcStatus Status => status;

        /// <summary>
        /// Keeps at most one Changed subscription: the previous status is unhooked before the new
        /// one is hooked, so a replaced status no longer rewrites this DataValue's code.
        /// </summary>
        private void AttachStatus(OpcStatus status)
        {
            if (this.status != null)
            { 
                this.status.Changed -= OnStatusChanged;
            }
            this.status = status;
            if (this.status != null)
            { 
                this.status.Changed += OnStatusChanged;
            }

            // Copies the status code into the DataValue at once instead of waiting for the next
            // Changed event.
            RefreshStatusCode();
        }

        /// <summary>
        /// Tries to get or set the value data.
        /// </summary>
        public object Value
        {
            get => currentValue;
            // Two stores are kept in step: currentValue, which Value returns, and the DataValue
            // sent to the server.
            set
            {
                // A value the converter need not unwrap is stored in converted (retained) form for
                // reading, while the DataValue gets the raw value or Variant.
                if (!ValueConverter.IsUnwrappableValue<object>(value))
                {
                    currentValue = ValueConverter.ToRetainedValue<object>(value, conversionOptions);

                    // A Variant replaces the whole wrapped value, type info included; any other
                    // object goes through DataValue.Value.
                    if (value is Variant)
                    {
                        var variant = (Variant)value;
                        dataValue.WrappedValue = variant;
                    }
                    else
                    { 
                        dataValue.Value = value;
                    }
                }
                else
                {
                    // A wrapper value, such as another OpcValue, is returned exactly as given,
                    // while the DataValue gets its unwrapped form.
                    currentValue = value;

                    var unwrapped = ValueConverter.ToUnwrappedValue<object>(value);
                    if (unwrapped is Variant)
                    { 
                        var variant = (Variant)unwrapped;
                        dataValue.WrappedValue = variant;
                    }
                    else
                    {
                        dataValue.Value = unwrapped;
                    }
                }
            }
        }

        #region Compare Operators

        [DebuggerStepThrough]
        public static bool operator <(OpcValue left, OpcValue right)
        {
            // Only the left operand is checked; a null right operand compares as smaller, since
            // CompareTo returns 1 for null.
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            return left.CompareTo(right) < 0;
        }

        [DebuggerStepThrough]
        public static bool operator <=(OpcValue left, OpcValue right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            return left.CompareTo(right) <= 0;
        }

        [DebuggerStepThrough]
        public static bool operator !=(OpcValue left, OpcValue right)
        {
            // Defined through == so both operators always agree.
            return !(left == right);
        }

        [DebuggerStepThrough]
        public static bool operator ==(OpcValue left, OpcValue right)
        {
            // Two nulls are equal; a null and a non-null are not, without calling Equals.
            if (left is null)
                return right is null;
            return left.Equals(right);
        }

        [DebuggerStepThrough]
        public static bool operator >(OpcValue left, OpcValue right)
        {
            // Swapping the operands reuses <, so here the right operand must be non-null.
            return right < left;
        }

        [DebuggerStepThrough]
        public static bool operator >=(OpcValue left, OpcValue right)
        {
            // Swapping the operands reuses <=, so here the right operand must be non-null.
            return right <= left;
        }

        #endregion

        #region Convert Operators

        [DebuggerStepThrough]
        public static implicit operator OpcValue(bool value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(bool? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(byte value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(byte? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(sbyte value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(sbyte? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(char value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(char? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(decimal value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(decimal? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(double value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(double? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(float value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(float? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(int value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(int? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(uint value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(uint? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(long value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(long? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ulong value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ulong? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(short value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        public static implicit operator OpcValue(short? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ushort value)
        {
            return new OpcValue(value);
        }
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(ushort? value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcValue(string value)
        {
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(DataValue value)
        {
            // A null DataValue gives a null OpcValue instead of an exception from the
            // constructor's null check.
            if (value == null)
                return null;
            return new OpcValue(value);
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue(Variant value)
        {
            // Casting to object selects the public constructor, which adopts the Variant, not the
            // internal DataValue one.
            return new OpcValue((object)value);
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static explicit operator DataValue(OpcValue value)
        {
            // The same DataValue instance is returned, so changes to it show up in this OpcValue.
            if (value == null)
                return null;
            return value.dataValue;
        }

        #endregion

        #region Generic Conversion Methods

        /// <summary>
        /// Returns the value converted to the specified data type.
        /// </summary>
        /// <typeparam name="T">The type the value is converted to.</typeparam>
        /// <param name="defaultValue">The default value if conversion fails.</param>
        /// <returns>The value converted to the specified value type.</returns>
        public T As<T>(T defaultValue = default)
        {
            // Failure yields defaultValue, also when a scalar IConvertible conversion cannot be done.
            if (TryConvert<T>(currentValue, out T converted))
            {
                return converted;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns an <see cref="OpcValue{T}"/> of the value.
        /// </summary>
        /// <typeparam name="T">The type the value is converted to.</typeparam>
        /// <returns>The value converted to an <see cref="OpcValue{T}"/>.</returns>
        public OpcValue<T> AsValue<T>()
        {
            // Timestamps, picoseconds and status code are carried over, so the typed value keeps
            // the metadata of this one.
            if (TryConvert<T>(currentValue, out T converted))
            {
                var opcValue = new OpcValue<T>(converted, dataValue.SourceTimestamp, dataValue.ServerTimestamp, (OpcStatusCode)dataValue.StatusCode.Code);
                opcValue.SourcePicoseconds = dataValue.SourcePicoseconds;
                opcValue.ServerPicoseconds = dataValue.ServerPicoseconds;
                return opcValue;
            }

            // Null, not an empty value, signals that conversion failed, including when Value is
            // null.
            return null;
        }

        /// <summary>
        /// Returns false for a null value, and for a scalar that IConvertible.ToType cannot convert.
        /// </summary>
        private static bool TryConvert<T>(object value, out T converted)
        {
            var converted2 = false;
            converted = default;

            if (value != null)
            {
                // isArray reports whether T is an array; valueType is then the element type with
                // any Nullable removed.
                var valueType = TypeInspector.GetNonNullableType(typeof(T), out var isArray);

                // A value already of type T is returned as is unless the target is an enum, which
                // still goes through Enum.ToObject below.
                if (value is T)
                {
                    var writtenValue = (T)value;
                    if (!valueType.GetTypeInfo().IsEnum)
                    {
                        converted = writtenValue;
                        return true;
                    }
                }

                // The value is a GUID then the supplied array may be
                // containing strings or byte arrays instead of actual GUIDs.
                if (valueType == typeof(Guid))
                {
                    if (isArray)
                    {
                        // One string that does not parse fails the whole array instead of leaving
                        // Guid.Empty in its slot.
                        if (value is string[] strings)
                        {
                            var guids = new Guid[strings.Length];
                            for (var index = 0; index < strings.Length; index++)
                            {
                                if (Guid.TryParse(strings[index], out var guid))
                                {
                                    guids[index] = guid;
                                }
                                else
                                {
                                    guids = null;
                                    break;
                                }
                            }
                            if (guids != null)
                            {
                                converted = (T)(object)guids;
                                converted2 = true;
                            }
                        }
                        else if (value is byte[][] bytes)
                        {
                            var guids = new Guid[bytes.Length];
                            for (var index = 0; index < bytes.Length; index++)
                            {
                                var chars = bytes[index];
                                // Only 16-byte arrays form a Guid; any other length fails the
                                // whole array.
                                if (chars.Length == 16)
                                {
                                    guids[index] = new Guid(chars);
                                }
                                else
                                {
                                    guids = null;
                                    break;
                                }
                            }
                            if (guids != null)
                            {
                                converted = (T)(object)guids;
                                converted2 = true;
                            }
                        }
                    }
                    else
                    {
                        if (value is string str)
                        {
                            if (Guid.TryParse(str, out var guid))
                            {
                                converted = (T)(object)guid;
                                converted2 = true;
                            }
                        }
                        else if (value is byte[] bytes && bytes.Length == 16)
                        {
                            converted = (T)(object)new Guid(bytes);
                            converted2 = true;
                        }
                    }

                    // When no Guid form matched, the general array or scalar path below is still
                    // tried.
                    if (converted2)
                        return true;
                }

                if (isArray)
                {
                    if (value is Array enumerable)
                    {
                        Array typed = null;

                        // One-dimensional arrays are copied by plain index; other ranks need the
                        // index vector below.
                        if (enumerable.Rank == 1)
                        {
                            // The target is a new array of the element type; the source array is
                            // not changed.
                            typed = Array.CreateInstance(valueType, enumerable.Length);

                            for (var index = 0; index < typed.Length; index++)
                            {
                                value = enumerable.GetValue(index);

                                // Enums are built with Enum.ToObject because IConvertible.ToType
                                // cannot produce an enum type.
                                if (valueType.GetTypeInfo().IsEnum)
                                {
                                    var enumerated = Enum.ToObject(valueType, value);
                                    typed.SetValue(enumerated, index);
                                }
                                else if (value is IConvertible convertible)
                                { 
                                    // The invariant culture makes string-to-number conversion
                                    // independent of the current culture.
                                    var converted3 = convertible.ToType(valueType, CultureInfo.InvariantCulture);
                                    typed.SetValue(converted3, index);
                                }
                                else
                                { 
                                    // One element that is not IConvertible fails the whole array.
                                    typed = null;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            var rank = enumerable.Rank;
                            // Each dimension's length is kept so the converted array has the same
                            // shape as the source.
                            var lengths = new long[rank];
                            for (var i = 0; i < rank; i++)
                            {
                                lengths[i] = enumerable.GetLongLength(i);
                            }
                            var indices = new long[rank];
                            typed = Array.CreateInstance(valueType, lengths);

                            // Visits every element once in row-major order, advancing the index
                            // vector after each element.
                            for (var index = 0; index < enumerable.Length; index++)
                            {
                                value = enumerable.GetValue(indices);

                                if (valueType.GetTypeInfo().IsEnum)
                                {
                                    var enumerated = Enum.ToObject(valueType, value);
                                    typed.SetValue(enumerated, indices);
                                }
                                else if (value is IConvertible convertible)
                                { 
                                    var converted3 = convertible.ToType(valueType, CultureInfo.InvariantCulture);
                                    typed.SetValue(converted3, indices);
                                }
                                else
                                { 
                                    typed = null;
                                    break;
                                }

                                // The last index moves fastest. With lengths {2, 3}, the order is
                                // (0,0) (0,1) (0,2) (1,0) (1,1) (1,2); after (1,2) the vector
                                // rolls to (2,0), carries again, and the loop ends.
                                indices[indices.Length - 1]++;
                                for (var i = rank - 1; i >= 0; i--)
                                {
                                    // A dimension still in range stops the carry; one that reached
                                    // its length is reset to 0 and adds one to the dimension
                                    // before it.
                                    if (indices[i] > 0L && indices[i] < lengths[i])
                                        break;

                                    indices[i] = 0L;
                                    if (i > 0)
                                        indices[i - 1]++;
                                }
                            }
                        }

                        if (typed != null)
                        {
                            converted = (T)(object)typed;
                            converted2 = true;
                        }
                    }
                }
                else
                { 
                    // A scalar enum target accepts any value Enum.ToObject takes, such as an
                    // integer of the underlying type.
                    if (valueType.GetTypeInfo().IsEnum)
                    {
                        converted = (T)Enum.ToObject(valueType, value);
                        converted2 = true;
                    }
                    else if (value is IConvertible convertible)
                    {
                        // Values that are not IConvertible and not already of type T leave
                        // converted false, and so does a conversion that cannot be done, such as
                        // a non-numeric string to a number.
                        try
                        {
                            converted = (T)convertible.ToType(valueType, CultureInfo.InvariantCulture);
                            converted2 = true;
                        }
                        catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                        {
                        }
                    }
                }
            }

            return converted2;
        }

        #endregion

        #region IComparable Members / IComparable<OpcValue> Members

        /// <summary>Compares this instance with a specified object and indicates whether this instance precedes, follows, or appears in the same position in the sort order as the specified object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>Less than zero: This instance precedes <paramref name="other" /> in the sort order. Zero: This instance occurs in the same position in the sort order as <paramref name="other" />. Greater than zero: This instance follows <paramref name="other" /> in the sort order.</returns>
        public virtual int CompareTo(object other)
        {
            return CompareTo(other as OpcValue);
        }

        /// <summary>Compares this instance with a specified <see cref="OpcValue" /> and indicates whether this instance precedes, follows, or appears in the same position in the sort order as the specified <see cref="OpcValue" />.</summary>
        /// <param name="other">An <see cref="OpcValue" /> object to compare with this instance.</param>
        /// <returns>Less than zero: This instance precedes <paramref name="other" /> in the sort order. Zero: This instance occurs in the same position in the sort order as <paramref name="other" />. Greater than zero: This instance follows <paramref name="other" /> in the sort order.</returns>
        public virtual int CompareTo(OpcValue other)
        {
            // A null other, or an object that is not an OpcValue, sorts before this instance.
            if (other == null)
                return 1;

            // Readings are ordered by server timestamp, server picoseconds, source timestamp,
            // source picoseconds, status code, and last by value. Picoseconds are compared only
            // after the timestamp they refine.
            if (dataValue.ServerTimestamp != other.dataValue.ServerTimestamp)
            {
                if (dataValue.ServerTimestamp > other.dataValue.ServerTimestamp)
                {
                    return 1;
                }
                return -1;
            }

            if (dataValue.ServerPicoseconds != other.dataValue.ServerPicoseconds)
            {
                if (dataValue.ServerPicoseconds > other.dataValue.ServerPicoseconds)
                {
                    return 1;
                }
                return -1;
            }

            if (dataValue.SourceTimestamp != other.dataValue.SourceTimestamp)
            {
                if (dataValue.SourceTimestamp > other.dataValue.SourceTimestamp)
                {
                    return 1;
                }
                return -1;
            }

            if (dataValue.SourcePicoseconds != other.dataValue.SourcePicoseconds)
            {
                if (dataValue.SourcePicoseconds > other.dataValue.SourcePicoseconds)
                {
                    return 1;
                }
                return -1;
            }

            if (dataValue.StatusCode.Code != other.dataValue.StatusCode.Code)
            {
                if (dataValue.StatusCode.Code > other.dataValue.StatusCode.Code)
                {
                    return 1;
                }
                return -1;
            }

            // Values are compared only when all metadata match. Differing values that are not
            // IComparable compare as 0.
            if (!System.Object.Equals(currentValue, other.currentValue))
            {
                if (currentValue is IComparable value)
                    return value.CompareTo(other.currentValue);
            }

            return 0;
        }

        #endregion

        #region IEquatable<OpcValue> Members

        /// <summary>Returns a value that indicates whether this instance is equal to a specified object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>True <paramref name="other" /> is equal this instance; otherwise, false.</returns>
        public override bool Equals(object other)
        {
            return Equals(other as OpcValue);
        }

        /// <summary>Returns a value that indicates whether this instance is equal to a specified <see cref="OpcValue" />.</summary>
        /// <param name="other">The <see cref="OpcValue" /> to compare with this instance.</param>
        /// <returns>True <paramref name="other" /> is equal this instance; otherwise, false.</returns>
        public virtual bool Equals(OpcValue other)
        {
            // Equality means CompareTo returns 0, so two readings are equal only when their
            // timestamps and status also match.
            return CompareTo(other) == 0;
        }

        #endregion

        #region System.Object Overrides

        public override int GetHashCode()
        {
            return dataValue.GetHashCode();
        }

        #endregion

        #region System.Object Overrides

        /// <summary>
        /// Converts this <see cref="OpcValue"/> instance to a <see cref="String"/>.
        /// </summary>
        /// <returns>String representation of this instance.</returns>
        public override string ToString()
        {
            return ToString(null as string, null);
        }

        /// <summary>
        /// Formats this <see cref="OpcValue"/> instance using the specified format
        /// string and format provider.
        /// </summary>
        /// <param name="format">The format string.</param>
        /// <param name="formatProvider">
        /// The format provider used to format the value.
        /// </param>
        /// <returns>String representation of this instance.</returns>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            var value = currentValue;

            if (format != null)
            {
                // The format is applied only to IFormattable values; any other value ignores it
                // and uses its own ToString.
                if (value is IFormattable formattable)
                { 
                    value = (object)formattable.ToString(format, formatProvider);
                }
            }

            // A missing value prints as the text "null" instead of an empty string.
            if (value == null)
            {
                return "null";
            }

            return value.ToString();
        }

        #endregion

        #region Assign Methods

        internal virtual void Assign(OpcStatus status)
        {
            // Only the status changes; the value and timestamps are left as they are.
            Status.Update(status);
        }

        internal virtual void Assign(OpcStatus localStatus, object value)
        {
            // An OpcValue source gives its value and timestamps but not its status, because the
            // caller's local status is applied next.
            if (value is OpcValue src)
            {
                CopyFrom(src, false);
            }
            else
            { 
                Value = value;
            }

            // Applied last so the caller's status wins over anything the copy or Value setter
            // affected.
            Status.Update(localStatus);
        }

        internal virtual void Assign(OpcValue container)
        {
            CopyFrom(container, true);
        }

        private void OnStatusChanged(object sender, EventArgs e)
        {
            // Keeps the DataValue's code in sync whenever the attached status is changed in place.
            RefreshStatusCode();
        }

        private void CopyFrom(OpcValue other, bool copyStatus)
        {
            // Skipped for null or an equal instance. Since equality compares timestamps, status
            // and value, an equal source has nothing left to copy for those.
            if (other != null && !object.Equals(other, this))
            {
                this.dataValue.ServerPicoseconds = other.dataValue.ServerPicoseconds;
                this.dataValue.ServerTimestamp = other.dataValue.ServerTimestamp;
                this.dataValue.SourcePicoseconds = other.dataValue.SourcePicoseconds;
                this.dataValue.SourceTimestamp = other.dataValue.SourceTimestamp;
                // The source's Variant is assigned directly, not cloned.
                this.dataValue.WrappedValue = other.dataValue.WrappedValue;

                // The options are copied along with currentValue so later Value assignments
                // convert the same way as the source.
                conversionOptions = other.conversionOptions;
                currentValue = other.currentValue;

                if (copyStatus)
                {
                    // The raw code is set first, then the status object is updated, whose Changed
                    // event writes the code back again.
                    this.dataValue.StatusCode = other.dataValue.StatusCode;
                    Status.Update(other.Status);
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="Opc.Ua.DataValue"/> status code using the
        /// status code from underlying status code and extended information.
        /// </summary>
        private void RefreshStatusCode()
        {
            // Only the code is kept in the DataValue; the rest of the OpcStatus is not stored
            // there.
            dataValue.StatusCode = (StatusCode)(uint)status.Code;
        }

        #endregion

    }
}
