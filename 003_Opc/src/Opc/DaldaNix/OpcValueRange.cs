using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

using Opc.Ua;

namespace Opc.DaldaNix
{

    /// <summary>
    /// Represents a range of OPC node values on a UA server.
    /// </summary>

    public class OpcValueRange : IOpcContainer<Range>, IOpcContainer
    {

        /// <summary>
        /// Held by reference; High and Low read and write this Range directly.
        /// </summary>
        private readonly Range _content;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRange"/> class.
        /// </summary>

        public OpcValueRange() : this(new Range())
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRange"/> class.
        /// </summary>

        public OpcValueRange(double high) : this(high, 0)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRange"/> class.
        /// </summary>

        public OpcValueRange(double high, double low) : this(new Range(high, low))
        {

        }

        /// <summary>
        /// The given Range is wrapped without copying, so edits through this object change it.
        /// </summary>
        internal OpcValueRange(Range content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            _content = content;
        }

        Range IOpcContainer<Range>.Content => _content;

        object IOpcContainer.Content => _content;

        #region Properties

        /// <summary>
        /// Gets or sets the limit of the high value for the variable.
        /// </summary>

        public double High
        {
            get => _content.High;
            // No check keeps High above Low; any pair can be stored.
            set => _content.High = value;
        }

        /// <summary>
        /// Gets or sets the limit of the low value for the variable.
        /// </summary>

        public double Low
        {
            get => _content.Low;
            set => _content.Low = value;
        }

        /// <summary>
        /// Gets the magnitude of the range.
        /// </summary>

        public double Magnitude => _content.Magnitude;
        
        #endregion

        #region Convert Operators

        [DebuggerStepThrough]
        public static implicit operator OpcValueRange(Range value)
        {
            if (value == null)
                return null;
            return new OpcValueRange(value);
        }

        [DebuggerStepThrough]
        public static explicit operator Range(OpcValueRange value)
        {
            // Returns the wrapped Range itself, so changes to it show through this OpcValueRange.
            if (value == null)
                return null;
            return value._content;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns the <see cref="OpcValueRange"/> of the specified type.
        /// </summary>
        /// <typeparam name="T">The type for which the range is returned.</typeparam>
        /// <returns>The <see cref="OpcValueRange"/> if range is known;
        /// otherwise <see langword="null"/>.
        /// </returns>
        public static OpcValueRange Of<T>()
        {
            // For example Of<byte>() gives Low 0 and High 255.
            return Of(typeof(T));
        }

        /// <summary>
        /// Returns the <see cref="OpcValueRange"/> of the specified type.
        /// </summary>
        /// <param name="type">The type for which the range is returned.</param>
        /// <returns>The <see cref="OpcValueRange"/> if range is known;
        /// otherwise <see langword="null"/>.
        /// </returns>
        public static OpcValueRange Of(Type type)
        {
            if (type == null)
                return null;

            OpcValueRange range = null;

            // Looks for public static MinValue and MaxValue fields. Types without both, such as
            // string, give null. Both const and static readonly fields are found.
            var fieldMin = type.GetField("MinValue");
            var fieldMax = type.GetField("MaxValue");
            if (fieldMin != null && fieldMax != null)
            {
                // Both limits must implement IConvertible to be turned into double.
                if (fieldMin.GetValue(null) is IConvertible minimum && fieldMax.GetValue(null) is IConvertible maximum)
                {
                    // Limits are stored as double. For int, this gives Low -2147483648 and High
                    // 2147483647. For long and ulong, the limits are rounded to the nearest
                    // double.
                    try
                    {
                        range = new OpcValueRange(maximum.ToDouble(CultureInfo.InvariantCulture), minimum.ToDouble(CultureInfo.InvariantCulture));
                    }
                    catch (InvalidCastException)
                    {
                        // Limits such as char or DateTime cannot be turned into double.
                        range = null;
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Returns the <see cref="OpcValueRange"/> of the specified UA data type.
        /// </summary>
        /// <param name="type">The data type for which the range is returned.</param>
        /// <returns>The <see cref="OpcValueRange"/> if range is known;
        /// otherwise <see langword="null"/>.
        /// </returns>
        public static OpcValueRange Of(OpcDataType type)
        {
            return Of(OpcDataTypes.GetUnderlyingType(type));
        }

        /// <summary>
        /// Returns the <see cref="OpcValueRange"/> of the specified UA data type.
        /// </summary>
        /// <param name="typeId">The data type identifier for which the range is returned.</param>
        /// <returns>The <see cref="OpcValueRange"/> if range is known;
        /// otherwise <see langword="null"/>.
        /// </returns>
        public static OpcValueRange Of(OpcNodeId typeId)
        {
            // A null or empty id gives null before any data type lookup.
            if (OpcNodeId.IsNullOrEmpty(typeId))
                return null;

            return Of(OpcDataTypes.GetUnderlyingType(typeId));
        }
        
        #endregion

        #region System.Object Methods

        public override string ToString()
        {
            // Low is printed first; a range of 0 to 255 prints as "[0, 255]" in the current
            // culture's number format.
            return string.Format("[{0}, {1}]", this.Low, this.High);
        }

        #endregion

    }

}
