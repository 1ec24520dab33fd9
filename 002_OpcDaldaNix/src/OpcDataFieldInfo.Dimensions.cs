using System;

namespace Opc.DaldaNix
{
    public partial class OpcDataFieldInfo
    {
        /// <summary>
        /// Gets the array length of the specified dimension of the field; a field that declares no
        /// dimensions reports 0.
        /// </summary>
        /// <param name="dimension">The index of the dimension to return.</param>
        public virtual int GetLength(int dimension)
        {
            ValidateDimension(dimension);
            return 0;
        }

        /// <summary>
        /// Throws an <see cref="ArgumentOutOfRangeException"/> for a negative dimension index.
        /// </summary>
        protected static void ValidateDimension(int dimension)
        {
            if (dimension < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(dimension));
            }
        }

        /// <summary>
        /// Converts a declared array dimension to a length, capped at <see cref="int.MaxValue"/>.
        /// </summary>
        protected static int ToLength(uint dimension)
        {
            return dimension > int.MaxValue ? int.MaxValue : (int)dimension;
        }
    }
}
