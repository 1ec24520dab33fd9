using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>Provides an OPC status with optional description.</summary>
    public class OpcResult : IOpcContainer<Opc.Ua.ServiceResult>, IComparable
    {
        /// <summary>Wraps the content to support the optional <see cref="Description"/> and <see cref="InnerResult"/> parameters.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Opc.Ua.ServiceResult content;

        /// <summary>The description provided by the server or client.</summary>
        private OpcText description;

        /// <summary>The optional inner result.</summary>
        private OpcResult innerResult;

        /// <summary>
        /// The service kind used to pick a status description when the server did not send one; it
        /// is passed down to the inner results.
        /// </summary>
        private ServiceKind? context;


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResult"/> class.
        /// </summary>
        /// <param name="statusCode">The OPC status code.</param>
        [CLSCompliant(false)]
        public OpcResult(OpcStatusCode statusCode) : this(new Opc.Ua.ServiceResult((uint)statusCode)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResult"/> class.
        /// </summary>
        /// <param name="statusCode">The OPC status code.</param>
        /// <param name="description">The description of the result.</param>
        [CLSCompliant(false)]
        public OpcResult(OpcStatusCode statusCode, String description) : this(new Opc.Ua.ServiceResult((Opc.Ua.StatusCode)(uint)statusCode, (Opc.Ua.LocalizedText)description)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResult"/> class.
        /// </summary>
        /// <param name="exception">The error exception.</param>
        /// <param name="description">The description of the exception.</param>
        public OpcResult(Exception exception, String description) : this(new Opc.Ua.ServiceResult((Opc.Ua.StatusCode)(uint)OpcStatusCode.Bad, (Opc.Ua.LocalizedText)description, exception)) { }


        internal OpcResult(Opc.Ua.ServiceResult content) : this(content, default) { }

        internal OpcResult(Opc.Ua.ServiceResult content, ServiceKind? context) {
            ArgumentGuard.NotNull(content, nameof(content), false);

            this.content = content;

            // The inner chain is wrapped eagerly with the same context, so GetBaseResult can walk
            // it without touching the native result again.
            if (this.content.InnerResult != null) {
                this.innerResult = new OpcResult(this.content.InnerResult, context);
            }

            this.SetContext(context);
        }

        internal OpcResult(OpcStatusCode statusCode, ServiceKind? context) : this(statusCode) {
            this.SetContext(context);
        }


        /// <summary>
        /// Gets the optional result info.
        /// </summary>
        /// <value>The result info.</value>
        public virtual String Addition => this.content.AdditionalInfo;

        /// <summary>
        /// Gets the result OPC status code.
        /// </summary>
        /// <value>The result OPC status code.</value>
        [CLSCompliant(false)]
        public virtual OpcStatusCode Code => (OpcStatusCode)this.content.Code;

        Opc.Ua.ServiceResult IOpcContainer<Opc.Ua.ServiceResult>.Content => this.content;

        Object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the result description.
        /// </summary>
        /// <value>The result description.</value>
        public virtual OpcText Description {
            // Cached on first read. A missing or null text falls back to a description resolved
            // from the context and status code, so later context changes do not alter a
            // description already cached.
            get {
                if (this.description == null) {
                    this.description = this.content.LocalizedText;
                }

                if (this.description == null || this.description.IsNull) {
                    this.description = StatusDescriptions.Resolve(this.GetContext(), this.Code);
                }

                return this.description;
            }
        }

        /// <summary>
        /// Gets the optional inner result.
        /// </summary>
        /// <value>The optional inner result.</value>
        public OpcResult InnerResult => this.innerResult;

        /// <summary>
        /// Gets a value indicating whether the result is bad.
        /// </summary>
        /// <value>True, if the result is bad; otherwise, false.</value>
        public virtual Boolean IsBad => Opc.Ua.ServiceResult.IsBad(this.content);

        /// <summary>
        /// Gets a value indicating whether the result is good.
        /// </summary>
        /// <value>True, if the result is good; otherwise, false.</value>
        public virtual Boolean IsGood => Opc.Ua.ServiceResult.IsGood(this.content);

        /// <summary>
        /// Gets a value indicating whether the result is uncertain.
        /// </summary>
        /// <value>True, if the result is uncertain; otherwise, false.</value>
        public virtual Boolean IsUncertain => Opc.Ua.ServiceResult.IsUncertain(this.content);

        internal ServiceKind? GetContext() {
            return this.context;
        }

        internal void SetContext(ServiceKind? context) {
            this.context = context;
        }


        [DebuggerStepThrough]
        public static Boolean operator <(OpcResult left, OpcResult right) {
            // Only the left operand is checked; a null right operand compares as smaller, so (x <
            // null) is false.
            ArgumentGuard.NotNull(left, nameof(left), false);
            return left.CompareTo(right) < 0;
        }

        [DebuggerStepThrough]
        public static Boolean operator <=(OpcResult left, OpcResult right) {
            ArgumentGuard.NotNull(left, nameof(left), false);
            return left.CompareTo(right) <= 0;
        }

        [DebuggerStepThrough]
        public static Boolean operator !=(OpcResult left, OpcResult right) {
            return !(left == right);
        }

        /// <summary>
        /// Equality compares only the status code; description, additional info and inner result
        /// are ignored.
        /// </summary>
        [DebuggerStepThrough]
        public static Boolean operator ==(OpcResult left, OpcResult right) {
            if ((object)left == null) {
                return (object)right == null;
            }
            else {
                return left.Equals(right);
            }
        }

        /// <summary>
        /// Swaps the operands, so a null left operand here triggers the guard on the right side of
        /// '&lt;'.
        /// </summary>
        [DebuggerStepThrough]
        public static Boolean operator >(OpcResult left, OpcResult right) {
            return right < left;
        }

        [DebuggerStepThrough]
        public static Boolean operator >=(OpcResult left, OpcResult right) {
            return right <= left;
        }


        [DebuggerStepThrough]
        public static implicit operator OpcResult(Boolean value) {
            return value
                ? new OpcResult(OpcStatusCode.Good)
                : new OpcResult(OpcStatusCode.Bad);
        }

        /// <summary>
        /// A null value maps to Uncertain, true to Good and false to Bad.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(Boolean? value) {
            return value != null
                ? (value.Value ? new OpcResult(OpcStatusCode.Good) : new OpcResult(OpcStatusCode.Bad))
                : new OpcResult(OpcStatusCode.Uncertain);
        }

        /// <summary>
        /// Numeric conversions cast the value straight to a status code, so no range check is made.
        /// Nullable versions map null to Uncertain through the Boolean? conversion.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(Byte value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Byte? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(SByte value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(SByte? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Decimal value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Decimal? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Double value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Double? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Single value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Single? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Int32 value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Int32? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(UInt32 value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(UInt32? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Int64 value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(Int64? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(UInt64 value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(UInt64? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Int16 value) {
            return new OpcResult((OpcStatusCode)value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcResult(Int16? value) {
            return value != null ? (OpcResult)value.Value : (OpcResult)(Boolean?)null;
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(UInt16 value) {
            return new OpcResult((OpcStatusCode)value);
        }

        /// <summary>
        /// Keeps the status code and description; the result comes through the ServiceResult
        /// conversion with no service context.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(OpcStatus value) {
            if (value == null) {
                return null;
            }

            return new Opc.Ua.ServiceResult(OpcContainerExtensions.ContentOrDefault<Opc.Ua.StatusCode>(value), (Opc.Ua.LocalizedText)value.Description);
        }

        /// <summary>Performs an implicit conversion from <see cref="OpcStatusCode"/> to <see cref="OpcResult"/>.</summary>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(OpcStatusCode value) {
            return new OpcResult(value);
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(Opc.Ua.StatusCode value) {
            return (OpcStatusCode)value.Code;
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcResult(Opc.Ua.ServiceResult value) {
            if (value == null) {
                return null;
            }

            return new OpcResult(value);
        }

        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static explicit operator Opc.Ua.ServiceResult(OpcResult value) {
            if (value == null) {
                return null;
            }

            return value.content;
        }


        /// <summary>Compares the current <see cref="OpcResult"/> to a specified <see cref="OpcResult"/>.</summary>
        /// <param name="other">The object to compare to the current instance.</param>
        /// <returns>A value indicating the relative order of the compared objects.</returns>
        /// <remarks>Result info and description are explicitly not used for the comparison.</remarks>
        public Int32 CompareTo(Object other) {
            return this.CompareTo(other as OpcResult);
        }

        /// <summary>Compares the current <see cref="OpcResult"/> to a specified <see cref="OpcResult"/>.</summary>
        /// <param name="other">The object to compare to the current instance.</param>
        /// <returns>A value indicating the relative order of the compared objects.</returns>
        public Int32 CompareTo(OpcResult other) {
            // Any instance sorts above null, and non-results passed to CompareTo(Object) count as
            // null.
            if (other == null) {
                return +1;
            }

            // Orders by the raw 32-bit code, so within the library's codes Good (0x00000000) sorts
            // below Uncertain (0x40000000), which sorts below Bad (0x80000000).
            if (this.content.StatusCode.Code != other.content.StatusCode.Code) {
                if (this.content.StatusCode.Code > other.content.StatusCode.Code) {
                    return +1;
                }

                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"></see> is equal to this instance.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>True, if the specified <see cref="System.Object"></see> is equal to this instance; otherwise, false.</returns>
        public override Boolean Equals(Object other) {
            return this.Equals(other as OpcResult);
        }

        /// <summary>Compares the current <see cref="OpcResult"/> to a specified <see cref="OpcResult"/>.</summary>
        /// <param name="other">The object to compare to the current instance.</param>
        /// <returns>True, if the two objects are equal; otherwise, false.</returns>
        public Boolean Equals(OpcResult other) {
            return this.CompareTo(other) == 0;
        }

        /// <summary>Gets the base result (with resolved inner status object).</summary>
        /// <returns>A <see cref="OpcResult"/> representing the base result.</returns>
        public OpcResult GetBaseResult() {
            var baseResult = this;

            while (baseResult.innerResult != null) {
                baseResult = baseResult.innerResult;
            }

            return baseResult;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override Int32 GetHashCode() {
            // Hashing uses only the code, as Equals does, so equal results give equal hash codes.
            return this.content.StatusCode.Code.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"></see> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"></see> that represents this instance.</returns>
        public override String ToString() {
            var description = this.Description;

            if (description == null) {
                // Prints, for example, "0x80000000-Bad [description]", with the raw code as eight
                // hex digits followed by the enum name.
                return $"0x{this.content.Code:X8}-{this.Code}";
            }
            else {
                return $"0x{this.content.Code:X8}-{this.Code} [{description}]";
            }
        }
    }
}
