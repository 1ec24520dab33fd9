using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a value of the ByteString built-in type of the OPC UA specification (a sequence of bytes
    /// that is a scalar value, unlike an array of bytes).
    /// </summary>
    public readonly struct ByteString : IOpcContainer<byte[]>
    {
        #region Fields

        private readonly byte[] value;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ByteString"/> class with the bytes specified.
        /// </summary>
        /// <param name="value">The bytes of the value.</param>
        public ByteString(byte[] value)
        {
            this.value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of bytes of the value.
        /// </summary>
        public int Length => this.value == null ? 0 : this.value.Length;

        byte[] IOpcContainer<byte[]>.Content => this.value;

        object IOpcContainer.Content => this.value;

        #endregion

        #region Operators

        /// <summary>
        /// Converts the bytes specified to a <see cref="ByteString"/>.
        /// </summary>
        public static explicit operator ByteString(byte[] value) => new ByteString(value);

        /// <summary>
        /// Gets the bytes of the <see cref="ByteString"/> specified.
        /// </summary>
        public static explicit operator byte[](ByteString value) => value.value;

        #endregion
    }
}
