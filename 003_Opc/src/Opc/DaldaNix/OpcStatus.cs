using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a service status code reported by an OPC UA value,
    /// that indicates whether an operation was successfully.
    /// </summary>
    public class OpcStatus : IOpcContainer<Opc.Ua.StatusCode>,
        IEquatable<OpcStatus>, IComparable, IComparable<OpcStatus>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Opc.Ua.StatusCode _content;

        /// <summary>
        /// Optional service context used to pick a more specific description for the code; null
        /// falls back to the general descriptions.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ServiceId? _symbology;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatus" /> class that
        /// received a success status. This status is also known as the
        /// value of <see cref="OpcStatusCode.Good" />.
        /// </summary>
        public OpcStatus()
            : this(default(Opc.Ua.StatusCode)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatus" /> class
        /// that contains the specified status code.
        /// </summary>
        /// <param name="code">The OPC status code.</param>
        [CLSCompliant(false)]
        public OpcStatus(OpcStatusCode code)
            : this(new Opc.Ua.StatusCode((uint)code)) { }

        internal OpcStatus(Opc.Ua.StatusCode content)
            : this(content, null) { }

        internal OpcStatus(Opc.Ua.StatusCode content, ServiceId? symbology)
        {
            // StatusCode is a struct, so this check cannot fail for a boxed value; it is kept for
            // consistency.
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            _content = content;
            _symbology = symbology;
        }

        /// <summary>
        /// A change of value or attributes of a node or variable.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Gets the OPC aggregate bits within the OPC status code value.
        /// </summary>
        public OpcStatusAggregateBits AggregateBits
        {
            // Casts rely on the wrapper enums using the same bit values as the stack struct.
            get { return (OpcStatusAggregateBits)_content.AggregateBits; }
        }

        /// <summary>
        /// Gets the OPC status code stored in this instance.
        /// </summary>
        [CLSCompliant(false)]
        public OpcStatusCode Code
        {
            get { return (OpcStatusCode)_content.Code; }
        }

        /// <summary>
        /// Gets the remaining code bits within the OPC status code value.
        /// </summary>
        [CLSCompliant(false)]
        public uint CodeBits
        {
            get { return _content.CodeBits; }
        }

        Opc.Ua.StatusCode IOpcContainer<Opc.Ua.StatusCode>.Content
        {
            get { return _content; }
        }

        object IOpcContainer.Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets a human-readable description of the status code,
        /// if available. Otherwise, <see langword="null" />.
        /// </summary>
        public string Description
        {
            // The description is looked up each time, so it follows changes made by Update or
            // SetCode.
            get { return LocalizedTextResolver.GetDescriptionByCode(_symbology, Code); }
        }

        /// <summary>
        /// Gets the remaining flag bits within the OPC status code value.
        /// </summary>
        [CLSCompliant(false)]
        public uint FlagBits
        {
            get { return _content.FlagBits; }
        }

        /// <summary>
        /// Gets a flag that indicates whether the value received has
        /// a semantically different form from its previous update
        /// or a service requested changes.
        /// </summary>
        public bool HasSemanticsChanged
        {
            get { return _content.SemanticsChanged; }
        }

        /// <summary>
        /// Gets a flag that indicates whether the value received with OPC
        /// status code value has a structurally different form from its
        /// previous update or a service requested changes.
        /// </summary>
        public bool HasStructureChanged
        {
            get { return _content.StructureChanged; }
        }

        /// <summary>
        /// Gets a flag that indicates whether the OPC status code value contains
        /// additional value information.
        /// </summary>
        public bool HasValueInfo
        {
            get { return _content.HasDataValueInfo; }
        }

        /// <summary>
        /// Gets a flag that indicates whether the OPC status code value
        /// is in so called bad state to address a failure. Therefore,
        /// it is invalid or unavailable.
        /// </summary>
        public bool IsBad
        {
            get { return Opc.Ua.StatusCode.IsBad(_content); }
        }

        /// <summary>
        /// Gets a flag that indicates whether the OPC status code value
        /// is in so called good state to address a success. Therefore,
        /// it is valid and available.
        /// </summary>
        public bool IsGood
        {
            get { return Opc.Ua.StatusCode.IsGood(_content); }
        }

        /// <summary>
        /// Gets a flag that indicates whether the OPC status code value
        /// is in so called overflow state to address an overflow or an overrun
        /// within the value. Therefore, this value bit is only set if
        /// additional information about a value exists.
        /// </summary>
        public bool IsOverflow
        {
            get { return _content.Overflow; }
        }

        /// <summary>
        /// Gets a flag that indicates whether the OPC status code value
        /// is in so called uncertain state to address an unreliable value
        /// within a value that might be invalid. Therefore, it is neither
        /// clearly valid (good) nor invalid (bad).
        /// </summary>
        public bool IsUncertain
        {
            get { return Opc.Ua.StatusCode.IsUncertain(_content); }
        }

        /// <summary>
        /// Gets the OPC limit bits within the OPC status code value.
        /// </summary>
        public OpcStatusLimitBits LimitBits
        {
            get { return (OpcStatusLimitBits)_content.LimitBits; }
        }

        /// <summary>
        /// Gets the remaining sub code bits within the OPC status code value.
        /// </summary>
        [CLSCompliant(false)]
        public uint SubCode
        {
            get { return _content.SubCode; }
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcStatus" />
        /// is less than another specified <see cref="OpcStatus" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcStatus" />.</param>
        /// <param name="right">A second <see cref="OpcStatus" /> to compare.</param>
        /// <exception cref="NullReferenceException">
        /// <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        [DebuggerStepThrough]
        public static bool operator <(OpcStatus left, OpcStatus right)
        {
            // Only the left side is checked; a null right compares as the stack's comparison with
            // null defines.
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcStatus" />
        /// is less than or equal to another specified <see cref="OpcStatus" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcStatus" />.</param>
        /// <param name="right">A second <see cref="OpcStatus" /> to compare.</param>
        /// <exception cref="NullReferenceException">
        /// <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        [DebuggerStepThrough]
        public static bool operator <=(OpcStatus left, OpcStatus right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Determines whether the instances of <see cref="OpcStatus" />
        /// are not considered equal.
        /// </summary>
        /// <param name="left">A first <see cref="OpcStatus" />.</param>
        /// <param name="right">A second <see cref="OpcStatus" />.</param>
        [DebuggerStepThrough]
        public static bool operator !=(OpcStatus left, OpcStatus right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determines whether the instances of <see cref="OpcStatus" />
        /// are considered equal.
        /// </summary>
        /// <param name="left">A first <see cref="OpcStatus" />.</param>
        /// <param name="right">A second <see cref="OpcStatus" />.</param>
        [DebuggerStepThrough]
        public static bool operator ==(OpcStatus left, OpcStatus right)
        {
            // Two null references are equal; a null left and non-null right are not.
            if ((object)left == null) return (object)right == null;
            return left.Equals(right);
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcStatus" />
        /// is greater than another specified <see cref="OpcStatus" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcStatus" />.</param>
        /// <param name="right">A second <see cref="OpcStatus" /> to compare.</param>
        [DebuggerStepThrough]
        public static bool operator >(OpcStatus left, OpcStatus right)
        {
            // > and >= swap operands, so a null right operand makes them throw through the null
            // check of <.
            return right < left;
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcStatus" />
        /// is greater than or equal to another specified <see cref="OpcStatus" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcStatus" />.</param>
        /// <param name="right">A second <see cref="OpcStatus" /> to compare.</param>
        [DebuggerStepThrough]
        public static bool operator >=(OpcStatus left, OpcStatus right)
        {
            return right <= left;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="OpcStatusCode" />
        /// to <see cref="OpcStatus" />.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcStatus(OpcStatusCode value)
        {
            return new OpcStatus(value);
        }

        /// <summary>
        /// Performs an implicit conversion to <see cref="OpcStatus" />.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcStatus(Opc.Ua.StatusCode value)
        {
            return new OpcStatus(value);
        }

        /// <summary>
        /// Compares the current instance with another object of <see cref="OpcStatus"/>
        /// and returns a value that indicates whether the fault contains is code.
        /// </summary>
        /// <param name="other">Another object to compare to.</param>
        public int CompareTo(object other)
        {
            // Any non-OpcStatus object is compared as if it were null.
            return CompareTo(other as OpcStatus);
        }

        /// <summary>
        /// Compares the current instance with another object of <see cref="OpcStatus"/>
        /// and returns a value that indicates whether the fault code.
        /// </summary>
        /// <param name="other">Another object to compare to.</param>
        public int CompareTo(OpcStatus other)
        {
            if ((object)other == null)
                return _content.CompareTo(null);

            return _content.CompareTo(other._content);
        }

        /// <summary>
        /// Determines whether this instance and a specified object, which also must be 
        /// an object of <see cref="OpcStatus" />, have the same value.
        /// </summary>
        /// <param name="other">The object to compare.</param>
        public override bool Equals(object other)
        {
            return Equals(other as OpcStatus);
        }

        /// <summary>
        /// Indicates whether the current instance and another instance of <see cref="OpcStatus" />
        /// are equal in value.
        /// </summary>
        /// <param name="other">The object to compare.</param>
        public bool Equals(OpcStatus other)
        {
            // Equality means ordering equality of the wrapped code, so the symbology is ignored;
            // two statuses with the same code are equal.
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Hash is taken from the wrapped code only, matching Equals that ignores the
            // symbology.
            return _content.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        public override string ToString()
        {
            var description = Description;
            if (description == null)
            {
                // Shows the raw numeric code and the enum name; a code without an enum name shows
                // the number twice.
                return $"Code=[{_content.Code}]: {Code}";
            }
            return $"Code=[{_content.Code}]: {Code} - {description}";
        }

        /// <summary>
        /// Updates the content of this instance.
        /// </summary>
        /// <param name="code">The OPC status code.</param>
        [CLSCompliant(false)]
        public void Update(OpcStatusCode code)
        {
            // Keeps the current symbology so the description context stays the same.
            SetCode(code, _symbology);
        }

        /// <summary>
        /// Updates the content of this instance.
        /// </summary>
        /// <param name="other">The OPC status code.</param>
        public void Update(OpcStatus other)
        {
            // A null other is ignored; otherwise both the code and the other's symbology are taken
            // over.
            if (other != null)
                SetCode(other.Code, other._symbology);
        }

        internal void SetCode(OpcStatusCode code, ServiceId? symbology)
        {
            // The symbology changes even when the code is equal, but Changed fires only when the
            // code differs.
            _symbology = symbology;
            // Only the Code field is replaced, so flag and info bits set with the same code
            // compare equal and raise no event.
            if (_content.Code != (uint)code)
            {
                _content.Code = (uint)code;
                OnChanged(EventArgs.Empty);
            }
        }

        internal void SetStatus(Opc.Ua.StatusCode content)
        {
            Assign(content, _symbology);
        }

        /// <summary>
        /// Replaces the whole status, bits included, and always raises Changed even if nothing
        /// differs.
        /// </summary>
        internal void Assign(Opc.Ua.StatusCode content, ServiceId? symbology)
        {
            _content = content;
            _symbology = symbology;
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="Changed" /> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnChanged(EventArgs e)
        {
            // The handler is read once so a concurrent unsubscribe cannot cause a null call.
            Changed?.Invoke(this, e);
        }
    }
}
