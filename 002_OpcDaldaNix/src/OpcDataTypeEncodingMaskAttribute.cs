using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Speciﬁes the presence and size of a variable-length encoding mask for an OPC-custom data type.
    /// </summary>
    /// <remarks>
    /// 	<para>By default, decoding is automatically done if an encoding mask
    /// definition exists as first member in an OPC-custom data type.</para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    public class OpcDataTypeEncodingMaskAttribute : Attribute
    {
        /// <summary>
        /// Readonly; only the constructors set it. The parameterless one uses Auto.
        /// </summary>
        private readonly OpcEncodingMaskKind kind;
        private int size;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingMaskAttribute"/>.
        /// </summary>
        public OpcDataTypeEncodingMaskAttribute()
        {
            this.kind = OpcEncodingMaskKind.Auto;
            // -1 marks an unknown size; GetEncodingMask then builds the mask without a size.
            this.size = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingMaskAttribute"/>
        /// with a <see cref="OpcEncodingMaskKind"/> value.
        /// </summary>
        public OpcDataTypeEncodingMaskAttribute(OpcEncodingMaskKind kind) : this()
        {
            this.kind = kind;
        }

        /// <summary>Gets the encoding mask kind.</summary>
        public OpcEncodingMaskKind Kind
        {
            get
            {
                return this.kind;
            }
        }

        /// <summary>Gets or sets the size, in bytes, of the encoding
        /// mask maximum IDs defined for an OPC-custom data type.</summary>
        public int Size
        {
            get
            {
                return this.size;
            }
            set
            {
                // The raw value is stored first and then clamped, so Size always ends up as -1 or
                // within 0 to 8.
                this.size = value;

                // Verifies that the size is valid.
                if (this.size < 0)
                {
                    // A size of less than 0 indicates an unknown size.
                    // Therefore we use -1 to indicate an unknown size.
                    this.size = -1;
                    return;
                }

                // Values above 8 are capped, so setting 12 gives 8 bytes, the largest mask size
                // supported here.
                if (this.size > 8)
                {
                    // The maximum supported size is 8 bytes.
                    this.size = 8;
                }
            }
        }

        /// <summary>Gets or sets the size, in bits, of the encoding
        /// mask maximum IDs defined for an OPC-custom data type.</summary>
        public int SizeInBits
        {
            get
            {
                // Bits are derived from the byte count, so the result is -1 or a multiple of 8 up
                // to 64.
                int size = this.size;

                if (size == -1)
                {
                    // A size of -1 indicates an unknown size.
                    return -1;
                }

                return size * 8;
            }
            set
            {
                // Negative values become -1 (unknown) and values above 64 are capped at 64 before
                // rounding to bytes.
                int size = value;

                if (size < 0)
                {
                    // A size of less than 0 indicates an unknown size.
                    // Therefore we use -1 to indicate an unknown size.
                    size = -1;
                }
                else if (size > 64)
                {
                    // The maximum supported size is 64 bits.
                    size = 64;
                }

                // The unknown marker is stored directly and is not divided by 8.
                if (size == -1)
                {
                    // A size of -1 indicates an unknown size.
                    this.size = -1;
                    return;
                }

                // Rounds the supplied size up to its nearest byte size.
                this.size = (int)Math.Ceiling(size / 8d);
            }
        }

        /// <summary>
        /// Returns the <see cref="OpcEncodingMask"/> instance from the attribute properties.
        /// </summary>
        /// <returns>
        ///     Returns an <see cref="OpcEncodingMask"/> instance from the attribute.
        /// </returns>
        public OpcEncodingMask GetEncodingMask()
        {
            // An unknown size yields a mask with only the kind; otherwise the size is passed in
            // bits, for example Size 2 gives 16.
            return this.Size == -1
                ? new OpcEncodingMask(this.Kind)
                : new OpcEncodingMask(this.Kind, this.SizeInBits);
        }
    }
}
