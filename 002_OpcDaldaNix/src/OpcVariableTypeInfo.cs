using System;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides the system type information for <see cref="OpcVariableNode" />.
    /// </summary>
    public abstract class OpcVariableTypeInfo : OpcNodeTypeInfo
    {
        /// <summary>
        ///     Gets the array dimensions.
        /// </summary>
        /// <value>
        ///     An array of the available dimensions within the array or <see langword="null" />
        ///     if the OPC UA variable is not a structured OPC UA array.
        /// </value>
        public abstract uint[] ArrayDimensions { get; }

        /// <summary>
        ///     Gets the OPC UA data type identifier.
        /// </summary>
        public abstract OpcNodeId DataTypeId { get; }

        /// <summary>
        ///     Gets the rank for the OPC UA variable.
        /// </summary>
        /// <value>
        ///     <list type="table">
        ///         <listheader>
        ///             <term>Value</term>
        ///             <description>Description</description>
        ///         </listheader>
        ///         <item>
        ///             <term>-3</term>
        ///             <description>ScalarOrOneDimension - Scalars or array with one dimension.</description>
        ///         </item>
        ///         <item>
        ///             <term>-2</term>
        ///             <description>Any - Scalars, arrays with any numbers of dimensions. </description>
        ///         </item>
        ///         <item>
        ///             <term>-1</term>
        ///             <description>Scalar - Scalar.</description>
        ///         </item>
        ///         <item>
        ///             <term>&gt; 0</term>
        ///             <description>ArrayDimensions (X = Integer) - Array with X dimensions.</description>
        ///         </item>
        ///     </list>
        /// </value>
        public abstract int ValueRank { get; }

        /// <summary>
        /// Private protected, so only derived types in this assembly can create type info objects.
        /// </summary>
        private protected OpcVariableTypeInfo(OpcNodeTypeSystem system, OpcNodeId identifier, OpcName name)
            : base(system, identifier, name)
        {
        }

        /// <summary>
        ///     Gets the array length.
        /// </summary>
        /// <value>
        ///     The array length of the OPC UA variable; otherwise, <c>0</c> if the
        ///     OPC UA variable is not an array.
        /// </value>
        public long ArrayLength
        {
            // Yields 0 when the variable is not an array, matching the documented value.
            get
            {
                var length = 0L;
                var dimensions = ArrayDimensions;

                // Null dimensions mean a non-array, so the loop is skipped and 0 is returned.
                if (dimensions != null)
                {
                    length = dimensions.Length > 0 ? 1L : 0L;
                    for (var i = 0; i < dimensions.Length; i++)
                    {
                        length *= dimensions[i];
                    }
                }

                return length;
            }
        }

        /// <summary>
        ///     Gets the array rank.
        /// </summary>
        /// <value>
        ///     The array rank of the OPC UA variable; otherwise, <c>0</c> if the
        ///     OPC UA variable is not an array.
        /// </value>
        public int ArrayRank
        {
            // A null dimension array gives rank 0, the same non-array result ArrayLength uses.
            get { return ArrayDimensions?.Length ?? 0; }
        }

        /// <summary>
        ///     Gets a value indicating whether the variable instance is a structured OPC UA array.
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if the OPC UA variable is a structured array;
        ///     otherwise, <see langword="false" />.
        /// </value>
        public bool IsArray
        {
            // Array-ness is decided only by non-null dimensions, not by ValueRank.
            get { return ArrayDimensions != null; }
        }

        /// <summary>
        ///     Gets the OPC UA node category.
        /// </summary>
        public sealed override OpcNodeCategory Category
        {
            get { return OpcNodeCategory.VariableType; }
        }

        /// <summary>
        ///     Gets the OPC UA data type.
        /// </summary>
        public OpcDataType DataType
        {
            // Resolved again on every read, so a changed DataTypeId is always reflected.
            get { return OpcDataTypes.GetDataType(DataTypeId); }
        }

        /// <summary>
        ///     Gets the predefined attribute value for the specified OPC UA attribute identifier.
        /// </summary>
        /// <param name="attribute">The OPC UA attribute identifier.</param>
        /// <returns>
        ///     The predefined attribute value for the specified OPC UA attribute identifier.
        /// </returns>
        public override object AttributeValue(OpcAttribute attribute)
        {
            // Only the attributes this type defines are answered here; all others go to the base
            // lookup.
            if (attribute == OpcAttribute.ArrayDimensions)
            {
                return ArrayDimensions;
            }
            if (attribute == OpcAttribute.DataType)
            {
                return DataTypeId;
            }
            if (attribute == OpcAttribute.IsAbstract)
            {
                return IsAbstract;
            }
            if (attribute == OpcAttribute.ValueRank)
            {
                return ValueRank;
            }

            // Fallback for attributes not specific to variable types.
            return base.AttributeValue(attribute);
        }

        /// <summary>
        ///     Gets the array length for the specified dimension.
        /// </summary>
        /// <param name="dimension">
        ///     The dimension to be used in the specification
        ///     of the array length.
        /// </param>
        /// <returns>
        ///     The length of the array for the specified <paramref name="dimension" />.
        /// </returns>
        public long GetArrayLength(int dimension)
        {
            // Checked before the range guard, so a non-array fails with InvalidOperationException
            // rather than an argument error.
            if (!IsArray)
            {
                throw new InvalidOperationException("The variable is not a structured array.");
            }

            // Valid dimensions run from 0 to ArrayRank - 1; with rank 2, indexes 0 and 1 pass and
            // 2 is rejected.
            ArgumentGuard.InRange(dimension, ResourceStringCache.Lookup(414793893), 0, ArrayRank - 1);

            return ArrayDimensions[dimension];
        }

        /// <summary>
        ///     Gets the array lower bound for the specified dimension.
        /// </summary>
        /// <param name="dimension">
        ///     The dimension to be used in the specification
        ///     of the array length.
        /// </param>
        /// <returns>
        ///     The lower bound of the array for the specified <paramref name="dimension" />.
        /// </returns>
        public long GetArrayLowerBound(int dimension)
        {
            if (!IsArray)
            {
                throw new InvalidOperationException("The variable is not a structured array.");
            }

            // Validated even though the result is fixed, so bad indexes fail the same way as in
            // the other bound methods.
            ArgumentGuard.InRange(dimension, ResourceStringCache.Lookup(414793893), 0, ArrayRank - 1);

            // Lower bounds are always zero here.
            return 0;
        }

        /// <summary>
        ///     Gets the array upper bound for the specified dimension.
        /// </summary>
        /// <param name="dimension">
        ///     The dimension to be used in the specification
        ///     of the array length.
        /// </param>
        /// <returns>
        ///     The upper bound of the array for the specified <paramref name="dimension" />.
        /// </returns>
        public long GetArrayUpperBound(int dimension)
        {
            if (!IsArray)
            {
                throw new InvalidOperationException("The variable is not a structured array.");
            }

            // Same guard as GetArrayLength, so the indexing below cannot go out of range.
            ArgumentGuard.InRange(dimension, ResourceStringCache.Lookup(414793893), 0, ArrayRank - 1);

            // Widened to long before subtracting, so a zero-length dimension yields -1 instead of
            // wrapping the uint. A dimension of 5 gives an upper bound of 4.
            return (long)ArrayDimensions[dimension] - 1;
        }
    }
}
