using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Marks a type as encoding mask for automatic value setting based on available test cases.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class OpcDataTypeEncodingMaskAttribute : Attribute
    {
        private readonly OpcEncodingMaskKind m_kind;
        private int m_size;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingMaskAttribute"/>.
        /// </summary>
        public OpcDataTypeEncodingMaskAttribute()
        {
            this.m_kind = OpcEncodingMaskKind.Auto;
            // -1 means "size not specified" and makes GetEncodingMask use the kind alone.
            this.m_size = -1;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingMaskAttribute"/>.
        /// </summary>
        /// <param name="kind">The <see cref="OpcEncodingMaskKind"/>.</param>
        public OpcDataTypeEncodingMaskAttribute(OpcEncodingMaskKind kind) : this()
        {
            this.m_kind = kind;
        }

        /// <summary>
        /// Gets the <see cref="OpcEncodingMaskKind"/>.
        /// </summary>
        public OpcEncodingMaskKind Kind => this.m_kind;

        /// <summary>
        /// Gets or sets the size in bytes of the <see cref="OpcEncodingMask"/>.
        /// </summary>
        public int Size
        {
            get { return this.m_size; }
            set
            {
                this.m_size = value;
                // Any negative value collapses to -1, the unspecified marker.
                if (this.m_size < 0)
                {
                    this.m_size = -1;
                    return;
                }

                // Clamped to 8 bytes, the widest mask, 64 bits.
                if (this.m_size > 8)
                    this.m_size = 8;
            }
        }

        /// <summary>
        /// Gets or sets the size in bits of the <see cref="OpcEncodingMask"/>.
        /// </summary>
        public int SizeInBits
        {
            get
            {
                int size = this.m_size;
                return size == -1 ? -1 : size*8;
            }
            set
            {
                int size = value;
                // Negative bit counts become unspecified, counts above 64 are clamped to 64.
                if (size < 0)
                {
                    size = -1;
                }
                else if (size > 64)
                {
                    size = 64;
                }

                if (size == -1)
                {
                    this.m_size = -1;
                    return;
                }

                // Rounds up to whole bytes: 12 bits gives 2 bytes, which reads back as 16 bits; 0
                // bits gives 0 bytes.
                this.m_size = (int) Math.Ceiling(size/8d);
            }
        }

        /// <summary>
        /// Gets the size and kind of the encoding mask as <see cref="OpcEncodingMask"/>.
        /// </summary>
        /// <returns>The size and kind of the encoding mask.</returns>
        public OpcEncodingMask GetEncodingMask()
        {
            // SizeInBits is always a multiple of 8, so a bit size set earlier is returned rounded
            // up.
            return this.m_size == -1
                ? new OpcEncodingMask(this.Kind)
                : new OpcEncodingMask(this.Kind, this.SizeInBits);
        }
    }
}
