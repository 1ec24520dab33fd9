using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>Variable metadata.</summary>
    public abstract class OpcVariableTypeInfo : OpcNodeTypeInfo
    {
        private protected OpcVariableTypeInfo(OpcNodeTypeSystem context, OpcNodeId nodeId, OpcName bn) : base(context, nodeId, bn)
        {
        }
        /// <summary>Gets the length of the array.</summary>
        /// <value>The length of the array.</value>
        public long ArrayLength {
            get {
              // This is the product of the dimensions. For example, dimensions {3, 4}
              // give 12, and null or empty dimensions give 0.
              long length = 0L;
              uint[] dimensions = this.ArrayDimensions;
              if (dimensions != null)
              for (int index = 0; index < dimensions.Length; index++) {
                length = (index == 0) ? dimensions[index] : length * dimensions[index];}
              return length;
            }
        }

        /// <summary>Gets the rank of the array.</summary>
        /// <value>The rank of the array.</value>
        public int ArrayRank {
            get {
                // A null ArrayDimensions gives rank 0. An empty array also gives 0, even though
                // IsArray is true for it.
                return (this.ArrayDimensions != null) ? this.ArrayDimensions.Length : 0;
            }
        }
        /// <summary>Array dimensions of the items.</summary>
        public abstract uint[] ArrayDimensions {
            get;
        }

        /// <summary>Gets a value indicating whether items are arrays.</summary>
        /// <value>
        /// <c>true</c> if items are arrays; otherwise, <c>false</c>.
        /// </value>
        public bool IsArray {
            get {
                // Only null counts as not an array, so an empty dimension array still counts as an
                // array.
                return this.ArrayDimensions != null;
            }
        }
        /// <summary>Gets the node category.</summary>
        /// <value>The node class.</value>
        public sealed override OpcNodeCategory Category
        {
            get
            {
                return OpcNodeCategory.VariableType;
            }
        }
        /// <summary>Gets the data type.</summary>
        /// <value>The data type.</value>
        public OpcDataType DataType
        {
            get
            {
                return OpcDataTypes.GetDataType(this.DataTypeId);
            }
        }

        /// <summary>Gets the <see cref="P:Opc.DaldaNix.OpcVariableTypeInfo.DataType" /> identifier.</summary>
        /// <value>The data type identifier.</value>
        public abstract OpcNodeId DataTypeId {
            get;
        }
        /// <summary>Gets the Value Rank information.</summary>
        /// <value>The rank.</value>
        public abstract int ValueRank {
            get;
        }

        /// <summary>Returns the information related to this attribute.</summary>
        /// <param name="attribute">The target node attribute.</param>
        /// <returns>The attribute information.</returns>
        public override object AttributeValue(OpcAttribute attribute)
        {
            // The attributes specific to variable types are answered here, and every other
            // attribute goes to the node-level base.
            if (attribute == OpcAttribute.ArrayDimensions) {
                return ArrayDimensions;
            }
            if (attribute == OpcAttribute.DataType) {
                return this.DataTypeId;
            }
            if (attribute == OpcAttribute.IsAbstract) {
                return this.IsAbstract;
            }
            if (attribute == OpcAttribute.ValueRank) {
                return this.ValueRank;
            }
            return base.AttributeValue(attribute);
        }
        /// <summary>Returns length of the array by dimensions.</summary>
        /// <param name="dimension">The dimension index of the array</param>
        /// <returns>The array length for specified dimension index.</returns>
        public long GetArrayLength(int dimension)
        {
            if (!this.IsArray) {
                throw new InvalidOperationException("The variable type is not an array.");
            }
            // The valid range is 0 to ArrayRank - 1. With an empty dimension array this becomes 0
            // to -1, so every index is rejected.
            Guard.ThrowIfOutOfRange<int>(dimension, "dimension", 0, this.ArrayRank - 1);
            return (long)this.ArrayDimensions[dimension];
        }

        /// <summary>Returns low bound of the array by dimensions.</summary>
        /// <param name="dimension">The dimension index of the array</param>
        /// <returns>The array low bound for specified dimension index.</returns>
        public long GetArrayLowerBound(int dimension)
        {
            if (!this.IsArray) {
                throw new InvalidOperationException("The variable type is not an array.");
            }
            // The lower bound is always 0 for any dimension that passes the checks.
            Guard.ThrowIfOutOfRange<int>(dimension, "dimension", 0, this.ArrayRank);
            return 0L;
        }

        /// <summary>Returns high bound of the array by dimensions.</summary>
        /// <param name="dimension">The dimension index of the array</param>
        /// <returns>The array high bound for specified dimension index.</returns>
        public long GetArrayUpperBound(int dimension)
        {
            if (!this.IsArray) {
                throw new InvalidOperationException("The variable type is not an array.");
            }
            // This range allows ArrayRank itself. For dimensions {5}, upper bound index 0 returns
            // 4; 5 - 1 is computed in long, so a length of 0 gives -1.
            Guard.ThrowIfOutOfRange<int>(dimension, "dimension", 0, this.ArrayRank);
            return (long)this.ArrayDimensions[dimension] - 1;
        }
    }
}
