using System;
using System.Diagnostics;
using Opc.Ua;
namespace Opc.DaldaNix
{
    /// <summary>Represents a status code with an optional user-readable description.</summary>
    /// <remarks>Provides information about the implication of the code returned.</remarks>
    public class OpcResult : IOpcContainer<ServiceResult>, IOpcContainer, IComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private readonly ServiceResult content;

        /// <summary>
        /// Filled in lazily by Description and kept after that. It is never reset, so a later
        /// SetLocale does not change a description that was already resolved.
        /// </summary>
        private OpcText description;

        private OpcResult innerResult;

        /// <summary>
        /// Used only to resolve a description when the stack result has no localized text of its
        /// own.
        /// </summary>
        private ServiceId? locale;

        /// <summary>Initializes an instance of the <see cref="Opc.DaldaNix.OpcResult" /> class.</summary>
        /// <param name="statusCode">The status code to initialize with.</param>
        [CLSCompliant(false)]
        public OpcResult(OpcStatusCode statusCode)
        : this(new ServiceResult((uint)statusCode))
        {
        }

        /// <summary>Initializes an instance of the <see cref="Opc.DaldaNix.OpcResult" /> class.</summary>
        /// <param name="statusCode">The status code to initialize with.</param>
        /// <param name="description">The description to initialize with.</param>
        [CLSCompliant(false)]
        public OpcResult(OpcStatusCode statusCode, string description)
        : this(new ServiceResult((StatusCode)(uint)statusCode, (LocalizedText)description))
        {
        }

        /// <summary>
        /// The code given is the Bad severity bit alone, the top bit of the status code, so every
        /// result built from an exception is bad.
        /// </summary>
        public OpcResult(Exception exception, string description) : this(new ServiceResult((StatusCode)2147483648u, (LocalizedText)description, exception))
        {
        }

        internal OpcResult(ServiceResult content) : this(content, default(ServiceId?))
        {
        }

        /// <summary>
        /// The inner result chain is wrapped recursively and each level gets the same locale. This
        /// stops when the stack result has no inner result.
        /// </summary>
        internal OpcResult(ServiceResult content, ServiceId? locale)
        {
            Guard.ThrowIfNullDeep(content, "content", false);
            this.content = content;
            if (this.content.InnerResult != null)
            {
                // The inner result is wrapped once at construction, so InnerResult always returns
                // the same object. A very deep chain recurses as deep as it goes.
                this.innerResult = new OpcResult(this.content.InnerResult, locale);
            }
            this.SetLocale(locale);
        }

        /// <summary>
        /// Calls SetLocale again after the chained constructor, which has already stored a null
        /// locale.
        /// </summary>
        internal OpcResult(OpcStatusCode code, ServiceId? locale) : this(code)
        {
            this.SetLocale(locale);
        }

        /// <summary>Gets an optional additional information associated.</summary>
        /// <value>The additional information associated with the instance.</value>
        public virtual String Addition
        {
            get
            {
                return this.content.AdditionalInfo;
            }
        }

        /// <summary>Gets the status code identifying the condition.</summary>
        /// <value>The <see cref="Opc.DaldaNix.OpcStatusCode" /> value of the status code associated with the condition.</value>
        [CLSCompliant(false)]
        public virtual OpcStatusCode Code
        {
            get
            {
                return (OpcStatusCode)this.content.Code;
            }
        }

        ServiceResult IOpcContainer<ServiceResult>.Content
        {
            get
            {
                return this.content;
            }
        }

        object IOpcContainer.Content
        {
            get
            {
                return this.content;
            }
        }

        /// <summary>Gets a localized description of the condition.</summary>
        /// <value>An <see cref="Opc.DaldaNix.OpcText" /> value containing a localized description of the condition;
        /// or <see cref="Opc.DaldaNix.OpcText.Empty" />, if there is no description. The description usually is an explanation of the <see cref="P:Opc.DaldaNix.OpcResult.Code" />.</value>
        public virtual OpcText Description
        {
            get
            {
                // First read: takes the text from the stack result.
                if (this.description == null)
                {
                    this.description = (OpcText)this.content.LocalizedText;
                }
                if (this.description == null || this.description.IsNull)
                {
                    // Falls back to a text looked up by locale and code when the stack result
                    // carries none. The result is cached like any other text.
                    this.description = (OpcText)LocalizedTextResolver.Resolve(this.GetLocale(), this.Code);
                }
                return this.description;
            }
        }

        /// <summary>Gets an optional nested result object that caused this result.</summary>
        /// <value>An <see cref="Opc.DaldaNix.OpcResult" /> value containing the nested result.</value>
        public OpcResult InnerResult
        {
            get
            {
                return this.innerResult;
            }
        }

        /// <summary>Gets a value indicating whether the status masks condition is bad.</summary>
        /// <value>true, if the status code masks condition is bad; otherwise, false.</value>
        ///   <seealso href="https://reference.opcfoundation.org/v104/Core/docs/Part4/7.34/#table-177">Status Codes, Status Code Bit Assignments</seealso>
        public virtual bool IsBad
        {
            get
            {
                return ServiceResult.IsBad(this.content);
            }
        }

        /// <summary>Gets a value indicating whether the status masks condition is good.</summary>
        /// <value>true, if the status code masks condition is good; otherwise, false.</value>
        ///   <seealso href="https://reference.opcfoundation.org/v104/Core/docs/Part4/7.34/#table-177">Status Codes, Status Code Bit Assignments</seealso>
        public virtual bool IsGood
        {
            get
            {
                return ServiceResult.IsGood(this.content);
            }
        }

        /// <summary>Gets a value indicating whether the status masks condition is uncertain.</summary>
        /// <value>true, if the status code masks condition is uncertain; otherwise, false.</value>
        ///   <seealso href="https://reference.opcfoundation.org/v104/Core/docs/Part4/7.34/#table-177">Status Codes, Status Code Bit Assignments</seealso>
        public virtual bool IsUncertain
        {
            get
            {
                return ServiceResult.IsUncertain(this.content);
            }
        }

        internal ServiceId? GetLocale()
        {
            return this.locale;
        }

        internal void SetLocale(ServiceId? locale)
        {
            this.locale = locale;
        }

        /// <summary>Determines whether the left result object preceding the right result object.</summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>true, if the <paramref name="left" /> object preceding the <paramref name="right" /> object; otherwise, false.</returns>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="left" /> is null.</exception>
        [DebuggerStepThrough]
        public static bool operator <(OpcResult left, OpcResult right)
        {
            // A null right side is allowed: CompareTo ranks any instance after null, so left <
            // null is always false.
            Guard.ThrowIfNullDeep(left, "left", false);
            return left.CompareTo(right) < 0;
        }

        /// <summary>Determines whether the left result object preceding or in the same order position as the right result object.</summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>true, if the <paramref name="left" /> object preceding or
        /// in the same order position as the <paramref name="right" /> result object; otherwise, false.</returns>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="left" /> is null.</exception>
        [DebuggerStepThrough]
        public static bool operator <=(OpcResult left, OpcResult right)
        {
            Guard.ThrowIfNullDeep(left, "left", false);
            return left.CompareTo(right) <= 0;
        }

        /// <summary>Determines whether two specified result objects have different values.</summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>true if the value of <paramref name="left" />
        /// is different from the value of <paramref name="right" />; otherwise, false.</returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcResult left, OpcResult right)
        {
            return !(left == right);
        }

        /// <summary>Determines whether two specified result objects have same value.</summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>true if the value of <paramref name="left" /> is the same as the value of <paramref name="right" />; otherwise, false.</returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcResult left, OpcResult right)
        {
            // The object casts skip this operator and so avoid recursing into itself. Two nulls
            // are equal; null and an instance are not.
            if ((object)left == null)
            {
                return (object)right == null;
            }
            return left.Equals(right);
        }

        /// <summary>Determines whether the left result object after the right result object.</summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>true, if the <paramref name="left" /> object follows the <paramref name="right" /> object; otherwise, false.</returns>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="left" /> is null.</exception>
        [DebuggerStepThrough]
        public static bool operator >(OpcResult left, OpcResult right)
        {
            // Swapped onto <, so here it is right that must not be null, whatever the
            // documentation says about left.
            return right < left;
        }

        /// <summary>Determines whether the left result object follows or appears in the same position in the sort order as the right result object.</summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>true, if the <paramref name="left" /> object follows or
        /// occurs in the same position in the sorting order as the <paramref name="right" /> object; otherwise, false.</returns>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="left" /> is null.</exception>
        [DebuggerStepThrough]
        public static bool operator >=(OpcResult left, OpcResult right)
        {
            // Swapped onto <=, so a null right throws here, not a null left.
            return right <= left;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(bool value)
        {
            if (value)
            {
                return new OpcResult(OpcStatusCode.Good);
            }
            // false maps to the bare Bad code, not to any more specific code.
            return new OpcResult(OpcStatusCode.Bad);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(bool? value)
        {
            if (!value.HasValue)
            {
                // A null bool maps to Uncertain. All the nullable numeric conversions below use
                // this same path for null.
                return new OpcResult(OpcStatusCode.Uncertain);
            }
            return value.Value;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(byte value)
        {
            // Numbers are taken as raw status code values, not as severities. For example, 0 is
            // Good, and most small values match no defined code.
            return new OpcResult((OpcStatusCode)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(byte? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(sbyte value)
        {
            // A negative value is sign-extended first, so -1 becomes 0xFFFFFFFF, a value with the
            // Bad bit set.
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(sbyte? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(decimal value)
        {
            // An explicit decimal-to-uint conversion of a value outside the uint range throws
            // OverflowException, whatever the checked context.
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(decimal? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(double value)
        {
            // Fractions are dropped. NaN or values outside the uint range give an unspecified
            // result in an unchecked context.
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(double? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(float value)
        {
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(float? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(int value)
        {
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(int? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(uint value)
        {
            return new OpcResult((OpcStatusCode)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(uint? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(long value)
        {
            // Only the low 32 bits are kept. For example, 0x1_00000000 becomes 0, which is Good.
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(long? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(ulong value)
        {
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(ulong? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(short value)
        {
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from a nullable object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(short? value)
        {
            if (value.HasValue)
            {
                return value.Value;
            }
            return (bool?)null;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(ushort value)
        {
            return new OpcResult((OpcStatusCode)(uint)value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcResult(OpcStatus value)
        {
            if (value == null)
            {
                return null;
            }
            // Goes through the implicit ServiceResult conversion, so the status code and
            // description are both kept. A null status gives a null result.
            return new ServiceResult(ContainerExtensions.GetContent<StatusCode>(value), (LocalizedText)value.Description);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(OpcStatusCode value)
        {
            return new OpcResult(value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(StatusCode value)
        {
            // Only the code is kept; StatusCode carries no description.
            return (OpcStatusCode)value.Code;
        }

        /// <summary>Converts the specified <paramref name="value" /> to an <see cref="Opc.DaldaNix.OpcResult" /> value.</summary>
        /// <param name="value">The value to convert to an <see cref="Opc.DaldaNix.OpcResult" /> value.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value that has been converted from an object.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcResult(ServiceResult value)
        {
            if (value == null)
            {
                return null;
            }
            return new OpcResult(value);
        }

        /// <summary>Converts the specified <paramref name="value" /> to an object.</summary>
        /// <param name="value">The value to convert to an object.</param>
        /// <returns>An object that has been converted from an <see cref="Opc.DaldaNix.OpcResult" /> value.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static explicit operator ServiceResult(OpcResult value)
        {
            if (value == null)
            {
                return null;
            }
            return value.content;
        }

        /// <summary>Compares the current instance with another <see cref="Opc.DaldaNix.OpcResult" /> object and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>Less than zero, if this instance precedes the <paramref name="other" /> result; zero, if this instance has the same position in the sort order as the <paramref name="other" /> result; greater than zero, if this instance follows the <paramref name="other" /> result.</returns>
        public int CompareTo(object other)
        {
            return this.CompareTo(other as OpcResult);
        }

        /// <summary>Compares the current instance with another <see cref="Opc.DaldaNix.OpcResult" /> object and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>Less than zero, if this instance precedes the <paramref name="other" /> result; zero, if this instance has the same position in the sort order as the <paramref name="other" /> result; greater than zero, if this instance follows the <paramref name="other" /> result.</returns>
        public int CompareTo(OpcResult other)
        {
            // Any instance ranks after null. A non-result object passed to CompareTo(object)
            // arrives here as null too.
            if (other == null)
            {
                return 1;
            }
            // Ordered by the raw unsigned code. Descriptions, inner results and locale are
            // ignored, so with the Bad bit set, bad codes rank after good and uncertain ones.
            if (this.content.StatusCode.Code != other.content.StatusCode.Code)
            {
                if (this.content.StatusCode.Code > other.content.StatusCode.Code)
                {
                    return 1;
                }
                return -1;
            }
            return 0;
        }

        /// <summary>Determines whether this instance and the specified <paramref name="other" /> result have the same value.</summary>
        /// <param name="other">The <see cref="Opc.DaldaNix.OpcResult" /> to compare to this instance.</param>
        /// <returns>true if the value of the <paramref name="other" /> parameter is the same as the value of this instance; otherwise, false. If other is not of type OpcResult, this method returns false.</returns>
        public override bool Equals(object other)
        {
            return this.Equals(other as OpcResult);
        }

        /// <summary>Determines whether this instance and the specified <paramref name="other" /> result have the same value.</summary>
        /// <param name="other">The <see cref="Opc.DaldaNix.OpcResult" /> to compare to this instance.</param>
        /// <returns>true if the value of the <paramref name="other" /> parameter is the same as the value of this instance; otherwise, false.</returns>
        public bool Equals(OpcResult other)
        {
            // Equality holds exactly when the codes are equal. Two results with the same code but
            // different descriptions are equal.
            return this.CompareTo(other) == 0;
        }

        /// <summary>Gets the base result on which this result based or caused.</summary>
        /// <returns>An <see cref="Opc.DaldaNix.OpcResult" /> value of the base result.</returns>
        public OpcResult GetBaseResult()
        {
            // Follows the inner results to the deepest one. A result with no inner result returns
            // itself.
            OpcResult opcResult = this;
            while (opcResult.innerResult != null)
            {
                opcResult = opcResult.innerResult;
            }
            return opcResult;
        }

        /// <summary>Serves as a hash function for a particular class, suitable for use in hashing algorithms and data structures like a hash table.</summary>
        /// <returns>A hash code for the current instance.</returns>
        public override int GetHashCode()
        {
            // Uses only the code, as Equals does, so equal results give equal hash codes.
            return this.content.StatusCode.Code.GetHashCode();
        }

        /// <summary>Returns a text that represents the current result.</summary>
        /// <returns>A text that represents the status code including the <see cref="P:Opc.DaldaNix.OpcResult.Description" /> if available.</returns>
        public override string ToString()
        {
            OpcText description = this.Description;
            // Description is never null as written, since the resolver fallback always assigns it.
            // This line guards the overridable property.
            if (description == null)
            {
                return string.Format("Code=[{0}]: {1}", this.content.Code, this.Code);
            }
            return string.Format("Code=[{0}]: {1} - {2}", this.content.Code, this.Code, description);
        }
    }
}
