using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a general status result with its corresponding OPC status code.
    /// </summary>
    public class OpcStatus : IOpcContainer<Opc.Ua.StatusCode>, IEquatable<OpcStatus>, IComparable, IComparable<OpcStatus>
    {
        /// <summary>
        /// Combines two <see cref="OpcStatus"/> instances to determine if the left value is greater than the right value.
        /// </summary>
        /// <param name="left">The left hand <see cref="OpcStatus"/> value.</param>
        /// <param name="right">The right hand <see cref="OpcStatus"/> value.</param>
        /// <returns>
        /// <code>true</code> if the left value is greater than the right value, false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >(OpcStatus left, OpcStatus right)
        {
            // Defined through < with the operands swapped, so the null check applies to right
            // here.
            return right < left;
        }

        /// <summary>
        /// Combines two <see cref="OpcStatus"/> instances to determine if the left value is less than the right value.
        /// </summary>
        /// <param name="left">The left hand <see cref="OpcStatus"/> value.</param>
        /// <param name="right">The right hand <see cref="OpcStatus"/> value.</param>
        /// <returns>
        /// <code>true</code> if the left value is less than the right value, false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <(OpcStatus left, OpcStatus right)
        {
            // Only left is validated; right is passed to CompareTo as is.
            ArgumentValidator.Arg(left, "left is null.", false);

            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Combines two <see cref="OpcStatus"/> instances to determine if the left value is greater than or equal to the right value.
        /// </summary>
        /// <param name="left">The left hand <see cref="OpcStatus"/> value.</param>
        /// <param name="right">The right hand <see cref="OpcStatus"/> value.</param>
        /// <returns>
        /// <code>true</code> if the left value is greater than or equal to the right value, false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >=(OpcStatus left, OpcStatus right)
        {
            // Same swap as >, so right is the operand that is checked.
            return right <= left;
        }

        /// <summary>
        /// Combines two <see cref="OpcStatus"/> instances to determine if the left value is less than or equal to the right value.
        /// </summary>
        /// <param name="left">The left hand <see cref="OpcStatus"/> value.</param>
        /// <param name="right">The right hand <see cref="OpcStatus"/> value.</param>
        /// <returns>
        /// <code>true</code> if the left value is less than or equal to the right value, false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <=(OpcStatus left, OpcStatus right)
        {
            ArgumentValidator.Arg(left, "left is null.", false);

            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Combines two <see cref="OpcStatus"/> instances to determine if the left value does not equal to the right value.
        /// </summary>
        /// <param name="left">The left hand <see cref="OpcStatus"/> value.</param>
        /// <param name="right">The right hand <see cref="OpcStatus"/> value.</param>
        /// <returns>
        /// <code>true</code> if the left value does not equal to the right value, false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcStatus left, OpcStatus right)
        {
            // Kept as the exact negation of ==.
            return !(left == right);
        }

        /// <summary>
        /// Combines two <see cref="OpcStatus"/> instances to determine if the left value equals to the right value.
        /// </summary>
        /// <param name="left">The left hand <see cref="OpcStatus"/> value.</param>
        /// <param name="right">The right hand <see cref="OpcStatus"/> value.</param>
        /// <returns>
        /// <code>true</code> if the left value equal to the right value, false otherwise.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcStatus left, OpcStatus right)
        {
            // Two null references are equal. A null left with a non-null right is not, and Equals
            // is never called on null.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            // Equality follows CompareTo through Equals.
            return left.Equals(right);
        }

        /// <summary>
        /// Converts an <see cref="OpcStatusCode"/> to an <see cref="OpcStatus"/>.
        /// </summary>
        /// <param name="value">The <see cref="OpcStatusCode"/> value to convert.</param>
        /// <returns>
        /// The <see cref="OpcStatus"/> value of the given <see cref="OpcStatusCode"/> value.
        /// </returns>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcStatus(OpcStatusCode value)
        {
            // Each conversion creates a new instance with no service kind, so handlers attached to
            // another OpcStatus never see its changes.
            return new OpcStatus(value);
        }

        /// <summary>
        /// Converts an <see cref="Opc.Ua.StatusCode"/> to an <see cref="OpcStatus"/>.
        /// </summary>
        /// <param name="value">The <see cref="Opc.Ua.StatusCode"/> value to convert.</param>
        /// <returns>
        /// The <see cref="OpcStatus"/> value of the given <see cref="Opc.Ua.StatusCode"/> value.
        /// </returns>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcStatus(Opc.Ua.StatusCode value)
        {
            // Also creates a new instance without a service kind.
            return new OpcStatus(value);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatus"/> with the status code
        /// <see cref="Opc.Ua.StatusCodes.Good"/>.
        /// </summary>
        public OpcStatus()
            : this(OpcStatusCode.Good)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatus"/> with the given status code.
        /// </summary>
        /// <param name="code">The <see cref="Opc.Ua.StatusCode"/> value of the status.</param>
        [CLSCompliant(false)]
        public OpcStatus(OpcStatusCode code)
            : this(new Opc.Ua.StatusCode((uint)code))
        {
        }

        /// <summary>
        /// Wraps a raw stack status; with no service kind, Description is looked up with null for
        /// it.
        /// </summary>
        internal OpcStatus(Opc.Ua.StatusCode content)
            : this(content, null)
        { }

        internal OpcStatus(Opc.Ua.StatusCode content, ServiceKind? serviceKind)
        {
            // The status code is validated before it is stored.
            ArgumentValidator.Arg(content, nameof(content), false);

            _statusCode = content;
            // Kept with the code so Description can resolve service-specific text. Update and
            // ApplyStatusWithInfo replace it.
            _serviceKind = serviceKind;
        }

        /// <summary>
        /// Occurs when the status has been changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Both container views return the same raw code, which is what value unwrapping on read
        /// hands to the stack.
        /// </summary>
        Opc.Ua.StatusCode IOpcContainer<Opc.Ua.StatusCode>.Content => _statusCode;
        object IOpcContainer.Content => _statusCode;

        
        /// <summary>
        /// Not readonly: ApplyCode assigns Code on this struct field in place, and
        /// ApplyStatusWithInfo replaces it whole.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Opc.Ua.StatusCode _statusCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ServiceKind? _serviceKind;

        /// <summary>
        /// Gets the aggregate bits of the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// The <see cref="OpcStatusAggregateBits"/> of the current <see cref="OpcStatus"/>.
        /// </value>
        public OpcStatusAggregateBits AggregateBits => (OpcStatusAggregateBits)_statusCode.AggregateBits;

        /// <summary>
        /// Gets the status code of the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// The <see cref="OpcStatusCode"/> of the current <see cref="OpcStatus"/>.
        /// </value>
        [CLSCompliant(false)]
        public OpcStatusCode Code => (OpcStatusCode)_statusCode.Code;

        /// <summary>
        /// Gets the status code bits of the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// The status code bits of the current <see cref="OpcStatus"/>.
        /// </value>
        [CLSCompliant(false)]
        public uint CodeBits => _statusCode.CodeBits;

        /// <summary>
        /// Gets a more detailed description of the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// The description of the current <see cref="OpcStatus"/>.
        /// </value>
        public string Description => StatusCodeMetadata.Get(_serviceKind, Code);

        /// <summary>
        /// Gets the flag bits of the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// The flag bits of the current <see cref="OpcStatus"/>.
        /// </value>
        [CLSCompliant(false)]
        public uint FlagBits => _statusCode.FlagBits;

        /// <summary>
        /// Gets a value indicating whether the status indicates
        /// that the semantics has changed.
        /// </summary>
        /// <value>
        /// <code>true</code> if the current <see cref="OpcStatus"/> indicates that
        /// the semantics has changed, <code>false</code> otherwise.
        /// </value>
        public bool HasSemanticsChanged => _statusCode.SemanticsChanged;

        /// <summary>
        /// Gets a value indicating whether the status indicates
        /// that the structure has changed.
        /// </summary>
        /// <value>
        /// <code>true</code> if the current <see cref="OpcStatus"/> indicates that
        /// the structure has changed, <code>false</code> otherwise.
        /// </value>
        public bool HasStructureChanged => _statusCode.StructureChanged;

        /// <summary>
        /// Gets a value indicating whether the status indicates
        /// that there is value information.
        /// </summary>
        /// <value>
        /// <code>true</code> if the current <see cref="OpcStatus"/> indicates that
        /// there is value information, <code>false</code> otherwise.
        /// </value>
        public bool HasValueInfo => _statusCode.HasDataValueInfo;

        /// <summary>
        /// Gets a value indicating whether the status indicates
        /// that the value may not be usable.
        /// If <code>true</code>, the <see cref="Opc.Ua.StatusCodes.Good"/>
        /// status may not be available depends on other status values found in the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// <code>true</code> if the current <see cref="OpcStatus"/> indicates that
        /// the value may not be usable, <code>false</code> otherwise.
        /// </value>
        public bool IsBad => Opc.Ua.StatusCode.IsBad(_statusCode);

        /// <summary>
        /// Gets a value indicating whether the status indicates
        /// that the value is usable.
        /// If <code>true</code>, the <see cref="Opc.Ua.StatusCodes.Good"/>
        /// status is available.
        /// </summary>
        /// <value>
        /// <code>true</code> if the current <see cref="OpcStatus"/> indicates that
        /// the value is usable, <code>false</code> otherwise.
        /// </value>
        public bool IsGood => Opc.Ua.StatusCode.IsGood(_statusCode);

        /// <summary>
        /// Gets a value indicating whether the status indicates
        /// that an overflow has occurred.
        /// </summary>
        /// <value>
        /// <code>true</code> if the current <see cref="OpcStatus"/> indicates that
        /// an overflow has occurred, <code>false</code> otherwise.
        /// </value>
        public bool IsOverflow => _statusCode.Overflow;

        /// <summary>
        /// Gets a value indicating whether the status indicates
        /// that the value may not be useable.
        /// If <code>true</code>, the <see cref="Opc.Ua.StatusCodes.Good"/>
        /// status may not be available depends on other status values found in the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// <code>true</code> if the current <see cref="OpcStatus"/> indicates that
        /// the value may not be usable, <code>false</code> otherwise.
        /// </value>
        public bool IsUncertain => Opc.Ua.StatusCode.IsUncertain(_statusCode);

        /// <summary>
        /// Gets the limit bits of the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// The <see cref="OpcStatusLimitBits"/> of the current <see cref="OpcStatus"/>.
        /// </value>
        public OpcStatusLimitBits LimitBits => (OpcStatusLimitBits)_statusCode.LimitBits;

        /// <summary>
        /// Gets the status sub-code of the current <see cref="OpcStatus"/>.
        /// </summary>
        /// <value>
        /// The status sub-code of the current <see cref="OpcStatus"/>.
        /// </value>
        [CLSCompliant(false)]
        public uint SubCode => _statusCode.SubCode;

        /// <summary>
        /// Compares the current <see cref="OpcStatus"/> value with another in the sort order.
        /// </summary>
        /// <param name="other">An object to compare with the current <see cref="OpcStatus"/>.</param>
        /// <returns>
        /// A signed number indicating the relative values of this instance and the value parameter.
        /// Less than zero: This instance precedes the valueparameter in the sort order.
        /// Zero: This instance occurs in the same position in the sort order as the value parameter.
        /// Greater than zero: This instance follows the valueparameter in the sort order.
        /// </returns>
        public int CompareTo(object other)
        {
            // Any argument that is not an OpcStatus is compared as null.
            return CompareTo(other as OpcStatus);
        }

        public int CompareTo(OpcStatus other)
        {
            // Equals, ==, !=, <, <=, > and >= all route through this method, so changing it
            // changes all of them.
            return _statusCode.CompareTo(other?._statusCode);
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal
        /// to the given other object.
        /// </summary>
        /// <param name="other">The other object this instance should be compared to.</param>
        /// <returns>
        /// <code>true</code> if this instance equals the value of the <paramref name="other"/> parameter,
        /// <code>false</code> otherwise.
        /// </returns>
        public override bool Equals(object other)
        {
            return Equals(other as OpcStatus);
        }

        public bool Equals(OpcStatus other)
        {
            // Equal means comparing as zero. GetHashCode must hash the same status code to stay
            // consistent with this.
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Gets the hash code for this instance.
        /// </summary>
        /// <returns>
        /// The hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // The service kind plays no part in equality or hashing, so two statuses with
            // different descriptions can still be equal.
            return _statusCode.GetHashCode();
        }

        /// <summary>
        /// Gets a <see cref="String"/> formatted status to information to represent this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> formatted status to information to represent this instance.
        /// </returns>
        public override string ToString()
        {
            // Passes both the raw numeric code and the enum value to the format.
            var statusCode = _statusCode.Code;
            var statusDescription = Description;

            // Without a description the shorter format is used, so a code with no resource text
            // still formats.
            var statusMessage = statusDescription != null
                ? String.Format(Strings.OpcStatusToStringResult, statusCode, Code, statusDescription)
                : String.Format(Strings.OpcStatusToStringResultWithoutInfo, statusCode, Code);

            return statusMessage;
        }

        /// <summary>
        /// Updates the content of the current <see cref="OpcStatus"/> object which override the current stored status code and description.
        /// </summary>
        /// <param name="code">The status code to update with.</param>
        [CLSCompliant(false)]
        public void Update(OpcStatusCode code)
        {
            // Keeps the current service kind; only the code changes.
            ApplyCode(code, _serviceKind);
        }

        /// <summary>
        /// Updates the content of the current <see cref="OpcStatus"/> object which override the current stored status code and description.
        /// </summary>
        /// <param name="other">The status code and description to update with.</param>
        public void Update(OpcStatus other)
        {
            // A null argument leaves this status untouched and raises nothing.
            if (other == null)
            {
                return;
            }

            // Takes over the other's service kind as well as its code.
            ApplyCode(other.Code, other._serviceKind);
        }

        /// <summary>
        /// Sets the status code given as its raw number, as <see cref="Update(OpcStatusCode)"/> does.
        /// </summary>
        /// <param name="code">The raw status code to set.</param>
        internal void PrivateSetCode(uint code)
        {
            Update((OpcStatusCode)code);
        }

        internal void ApplyCode(OpcStatusCode code, ServiceKind? serviceKind)
        {
            // The service kind is replaced even when the code is equal, and that raises no
            // Changed.
            _serviceKind = serviceKind;

            // Changed fires only on an actual code change; setting the same code is silent.
            if (_statusCode.Code != (uint)code)
            {
                _statusCode.Code = (uint)code;
                OnChanged(EventArgs.Empty);
            }
        }

        internal void ApplyStatus(Opc.Ua.StatusCode content)
        {
            // Takes the whole status but keeps the current service kind.
            ApplyStatusWithInfo(content, _serviceKind);
        }

        internal void ApplyStatusWithInfo(Opc.Ua.StatusCode content, ServiceKind? serviceKind)
        {
            _statusCode = content;
            _serviceKind = serviceKind;
            // Unlike ApplyCode, this raises Changed unconditionally, even when the new status
            // equals the old one.
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the <see cref="Changed"/> event has been raised. Inheritors
        /// can override this method to add additional behavior without the need to
        /// hook to event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> to hold the event data.</param>
        protected virtual void OnChanged(EventArgs e)
        {
            // Handlers run synchronously on the thread that changed the status.
            Changed?.Invoke(this, e);
        }
    }
}
