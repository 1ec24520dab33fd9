using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Speciﬁes the field offset for an OPC-custom data type.
    /// </summary>
    /// <remarks>
    /// Remarks section of <see cref="OpcDataType"/>.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class OpcDataTypeMemberOffsetAttribute : Attribute
    {
        /// <summary>
        /// Set only by the constructor; negative offsets are rejected there.
        /// </summary>
        private readonly int offset;

        /// <summary>
        /// Initializes a new instance using the specified offset
        /// of the <see cref="OpcDataTypeMemberOffsetAttribute"/>.
        /// </summary>
        /// <param name="offset">The member offset.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The <paramref name="offset"/> is outside the range 0 to <c>Int32.MaxValue</c>.
        /// </exception>
        public OpcDataTypeMemberOffsetAttribute(int offset)
        {
            if (offset < 0 || offset > Int32.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(offset));

            this.offset = offset;
        }

        /// <summary>Gets the member offset.</summary>
        public int Offset
        {
            get
            {
                return this.offset;
            }
        }
    }
}
