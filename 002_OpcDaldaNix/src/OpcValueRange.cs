using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a measurment range.
    /// </summary>
    public class OpcValueRange : IOpcContainer<global::Opc.Ua.Range>, IOpcContainer {
        /// <summary>
        /// Represents the underlying Range instance wrapped by the current OpcValueRange instance.
        /// </summary>
        private readonly global::Opc.Ua.Range range;
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRange"/> class.
        /// </summary>
        public OpcValueRange() : this(new global::Opc.Ua.Range()) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRange"/> class with the
        /// given high.
        /// </summary>
        /// 
        /// <param name="high">
        /// The high value.
        /// </param>
        /// 
        /// <remarks>
        /// The <see cref="OpcValueRange.Low"/> is set to <c>zero</c>.
        /// </remarks>
        public OpcValueRange(double high) : this(high, 0) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRange"/> class with the
        /// given high and low.
        /// </summary>
        /// 
        /// <param name="high">
        /// The high value.
        /// </param>
        /// 
        /// <param name="low">
        /// The low value.
        /// </param>
        public OpcValueRange(double high, double low) : this(new global::Opc.Ua.Range(high, low)) {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRange"/> class with the
        /// specified instance of the range type.
        /// </summary>
        /// 
        /// <param name="value">
        /// The underlying Range instance wrapped by the current OpcValueRange instance
        /// </param>
        internal OpcValueRange(global::Opc.Ua.Range value) {
            // A null Range is rejected because every property reads through the wrapped range.
            ArgumentGuard.Argument(value, ResourceStringCache.Lookup(414809105), false);

            // The Range is held by reference, so High and Low write through to the caller's
            // instance.
            this.range = value;
        }

        /// <summary>
        /// Gets the underlying <see cref="global::Opc.Ua.Range"/> instance wrapped by
        /// the current object.
        /// </summary>
        /// 
        /// <returns>
        /// The underlying <see cref="global::Opc.Ua.Range"/> instance wrapped by the
        /// current object.
        /// </returns>
        global::Opc.Ua.Range IOpcContainer<global::Opc.Ua.Range>.Content {
            // Returns the underlying metadata value wrapped the current object.
            get { return this.range; }
        }
        /// <summary>
        /// Gets the underlying instance wrapped by the current object.
        /// </summary>
        /// 
        /// <returns>
        /// The underlying instance wrapped by the current object.
        /// </returns>
        object IOpcContainer.Content {
            // Returns the underlying metadata value wrapped the current object.
            get { return this.range; }
        }

        /// <summary>
        /// Gets or sets the high value.
        /// </summary>
        public double High {
            get { return this.range.High; }
            set { this.range.High = value; }
        }
        /// <summary>
        /// Gets or sets the low value.
        /// </summary>
        public double Low {
            get { return this.range.Low; }
            set { this.range.Low = value; }
        }
        ///<summary>
        /// Gets the magnitude of the range.
        /// </summary>
        public double Magnitude  {
            // The magnitude is computed by the stack's Range type from the current High and Low.
            get { return this.range.Magnitude; }
        }

        /// <summary>
        /// Converts a <see cref="global::Opc.Ua.Range"/> to an <see cref="OpcValueRange"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The <see cref="global::Opc.Ua.Range"/> to convert.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcValueRange"/> that represents the converted input parameter.
        /// </returns>
        [DebuggerStepThrough]
        public static implicit operator OpcValueRange(global::Opc.Ua.Range value) {
            // A null Range becomes a null OpcValueRange instead of reaching the argument check.
            if (value == null) { return null; }
            return new OpcValueRange(value);
        }
        /// <summary>
        /// Converts a <see cref="OpcValueRange"/> to a <see cref="global::Opc.Ua.Range"/>.
        /// </summary>
        /// 
        /// <param name="value">
        /// The <see cref="OpcValueRange"/> to convert.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="global::Opc.Ua.Range"/> that represents the converted input parameter.
        /// </returns>
        [DebuggerStepThrough]
        public static explicit operator global::Opc.Ua.Range(OpcValueRange value) {
            if (value == null) { return null; }
            // The wrapped Range itself is returned, not a copy.
            return value.range;
        }

        /// <summary>
        /// Creates a measurement range of the type from the specified object type.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// The type of the object for which defines a measurement range.
        /// </typeparam>
        /// 
        /// <returns>
        /// An <see cref="OpcValueRange"/> for the type of the specified instance.
        /// </returns>
        public static OpcValueRange Of<T>() {
            return OpcValueRange.Of(typeof(T));
        }
        /// <summary>
        /// Creates a measurement range of the type from the specified object type.
        /// </summary>
        /// 
        /// <param name="type">
        /// The type of the object for which defines a measurement range.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcValueRange"/> for the specified type; otherwise <c>null</c>.
        /// </returns>
        public static OpcValueRange Of(Type type) {
            // A null type has no range, so null is returned.
            if (type == null) { return null; }

            OpcValueRange result = null;

            // The bounds are read from public static fields looked up by name; a type missing
            // either field gets no range.
            var lowField = type.GetField(ResourceStringCache.Lookup(414907321));
            var highField = type.GetField(ResourceStringCache.Lookup(414907304));
            if (lowField != null && highField != null) {
                // Both bounds must be IConvertible so they can be turned into doubles.
                var lowValue = (lowField.GetValue(null) as IConvertible);
                var highValue = (highField.GetValue(null) as IConvertible);
                if ((lowValue != null) && (highValue != null)) {
                    // The bounds are converted with the invariant culture; an unsigned 64-bit
                    // maximum becomes the nearest double and loses precision.
                    try {
                        result = new OpcValueRange(
                            high: highValue.ToDouble(CultureInfo.InvariantCulture),
                            low: lowValue.ToDouble(CultureInfo.InvariantCulture)
                        );
                    }
                    catch (InvalidCastException) {
                        // Bounds such as char or DateTime cannot be turned into double.
                        result = null;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Creates a measurement range of the type from the specified data type.
        /// </summary>
        /// 
        /// <param name="type">
        /// An <see cref="OpcDataType"/> that hosts the type of the object for
        /// which defines a measurement range.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcValueRange"/> for the specified data type; otherwise <c>null</c>.
        /// </returns>
        public static OpcValueRange Of(OpcDataType type) {
            // An OpcDataType is mapped to its CLR type; a type with no matching bound fields gives
            // null.
            return OpcValueRange.Of(
                OpcDataTypes.GetUnderlyingType(type)
            );
        }
        /// <summary>
        /// Creates a measurement range of the type from the specified data type node
        /// identifier.
        /// </summary>
        /// 
        /// <param name="typeId">
        /// An <see cref="OpcNodeId"/> that identifies the data type of the object for
        /// which defines a measurement range.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcValueRange"/> for the specified data type identifier;
        /// otherwise <c>null</c>.
        /// </returns>
        public static OpcValueRange Of(OpcNodeId typeId) {
            // A null or empty identifier has no data type and gives null.
            if (OpcNodeId.IsNullOrEmpty(typeId)) { return null; }
            return OpcValueRange.Of(
                OpcDataTypes.GetUnderlyingType(typeId)
            );
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// 
        /// <returns>
        /// The string representation of the value of this instance.
        /// </returns>
        public override string ToString() {
            // Low comes first in the format arguments, then High.
            return String.Format(ResourceStringCache.Lookup(414907227), this.Low, this.High);
        }
    }
}
