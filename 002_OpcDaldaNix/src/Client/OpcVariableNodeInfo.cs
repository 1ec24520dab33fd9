using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides information about a variable node defined within an OPC UA server's address space.
    /// </summary>
    public class OpcVariableNodeInfo : OpcInstanceNodeInfo
    {
        /// <summary>
        /// The browsed data type node is cached after the first successful lookup.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo dataType;

        internal OpcVariableNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
            : base(context, reference)
        { }
        internal OpcVariableNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference)
            : base(source, reference)
        { }

        /// <summary>Gets the declared data type of the variable.</summary>
        /// <returns><see cref="OpcTypeNodeInfo"/> that represents the data type node.</returns>
        public OpcTypeNodeInfo DataType
        {
            get
            {
                // A null lookup result is not cached, so it is tried again on every access.
                if (dataType is null)
                {
                    OpcNodeId id = DataTypeId;

                    if (!OpcNodeId.IsNullOrEmpty(id))
                    {
                        // The 'as' cast yields null when the browsed node is not a type node.
                        dataType = Context.Client.BrowseNode(id, OpcReferenceType.HasTypeDefinition) as OpcTypeNodeInfo;
                    }
                }

                return dataType;
            }
            internal set
            {
                dataType = value;
            }
        }

        /// <summary>Gets the node id of the node representing declared data type.</summary>
        /// <returns><see cref="OpcNodeId"/> that represents the data type node.</returns>
        public OpcNodeId DataTypeId
        {
            get
            {
                // Falls back to OpcNodeId.Null, never null, so callers can use IsNullOrEmpty.
                return Attribute(OpcAttribute.DataType)?.Value?.As<OpcNodeId>(null) ?? OpcNodeId.Null;
            }
        }

        /// <summary>Gets the access level of the node.</summary>
        /// <returns><see cref="OpcAccessLevel"/> value indicating a boolean flag bitmask.</returns>
        public OpcAccessLevel AccessLevel
        {
            get
            {
                OpcAttributeInfo attribute = Attribute(OpcAttribute.AccessLevel);
                OpcValue? value = attribute?.Value;
                OpcAccessLevel? result = value?.As<OpcAccessLevel>();

                // A missing attribute gives the enum's zero value, meaning no access flags.
                return result.GetValueOrDefault();
            }
        }

        /// <summary>Gets the dimension of the variable if it's represents an array.</summary>
        /// <returns>An array containing the the 32-bit unsigned integer values for each dimension of the variable if it represents an array, otherwise <c>null</c>.</returns>
        public uint[] ArrayDimensions
        {
            get
            {
                OpcAttributeInfo attribute = Attribute(OpcAttribute.ArrayDimensions);
                OpcValue? value = attribute?.Value;
                // Null means the variable has no array dimensions, which IsArray and ArrayRank
                // rely on.
                uint[] result = value?.As<uint[]>(null);

                return result;
            }
        }

        /// <summary>Gets the length of the variable if it represents an array.</summary>
        /// <returns>The total 32-bit unsigned integer values for all dimensions of the variable if it represents an array, otherwise <c>0</c>.</returns>
        public long ArrayLength
        {
            get
            {
                // Zero when no dimensions are given. Each dimension multiplies the length, so
                // dimensions of 2 and 3 give 6.
                long arrayLength = 0L;

                uint[] arrayDimensions = ArrayDimensions;

                if (arrayDimensions != null)
                {
                    arrayLength = arrayDimensions.Length > 0 ? 1L : 0L;
                    for (int i = 0; i < arrayDimensions.Length; i++)
                    {
                        arrayLength *= arrayDimensions[i];
                    }
                }

                return arrayLength;
            }
        }

        /// <summary>Gets the number of dimensions of the variable if it represents an array.</summary>
        /// <returns>The total number of dimensions of the variable if it represents an array, otherwise <c>0</c>.</returns>
        public int ArrayRank
        {
            get
            {
                // Zero for scalars, so the range checks below have an upper limit of -1 or 0.
                return ArrayDimensions?.Length ?? 0;
            }
        }

        /// <summary>Determines whether the variable represents an array.</summary>
        /// <returns><c>true</c> if the variable is use to store an array of data; otherwise, <c>false</c>.</returns>
        public bool IsArray => ArrayDimensions != null;

        /// <summary>Determines whether historical data for the node is stored and can be retrieved.</summary>
        /// <returns><c>true</c> if the data is being historized, otherwise <c>false</c>.</returns>
        public bool IsHistorizing
        {
            get
            {
                OpcAttributeInfo attribute = Attribute(OpcAttribute.IsHistorizing);
                OpcValue? value = attribute?.Value;
                bool? result = value?.As(false);

                return result.GetValueOrDefault();
            }
        }

        /// <summary>Gets the user access level of the node.</summary>
        /// <returns><see cref="OpcAccessLevel"/> value that represents the user's access level to the node.</returns>
        public OpcAccessLevel UserAccessLevel
        {
            get
            {
                OpcAttributeInfo attribute = Attribute(OpcAttribute.UserAccessLevel);
                OpcValue? value = attribute?.Value;
                OpcAccessLevel? result = value?.As<OpcAccessLevel>();

                return result.GetValueOrDefault();
            }
        }

        /// <summary>Gets the defined user attribute write level of the node.</summary>
        /// <returns><see cref="OpcAttributeWriteAccess"/> value that represents the user's write level to the node.</returns>
        public OpcAttributeWriteAccess UserWriteAccess
        {
            get
            {
                OpcAttributeInfo attribute = Attribute(OpcAttribute.UserWriteAccess);
                OpcValue? value = attribute?.Value;
                OpcAttributeWriteAccess? result = value?.As<OpcAttributeWriteAccess>();

                return result.GetValueOrDefault();
            }
        }

        /// <summary>Gets the attribute write level of the node.</summary>
        /// <returns><see cref="OpcAttributeWriteAccess"/> value that represents the attribute write level to the node.</returns>
        public OpcAttributeWriteAccess WriteAccess
        {
            get
            {
                OpcAttributeInfo attribute = Attribute(OpcAttribute.WriteAccess);
                OpcValue? value = attribute?.Value;
                OpcAttributeWriteAccess? result = value?.As<OpcAttributeWriteAccess>();

                return result.GetValueOrDefault();
            }
        }

        /// <summary>Gets the length of the specified dimension of the variable if it represents an array.</summary>
        /// <param name="dimension">The dimension within the variable for which to get the length.</param>
        /// <returns>The total 32-bit unsigned integer values for the specified dimension of the variable if it represents an array.</returns>
        public long GetArrayLength(int dimension)
        {
            // Scalars throw before the dimension check, so this error takes precedence over the
            // range error.
            if (!IsArray)
            {
                throw new InvalidOperationException(SR.Text_VariableIsNotAnArray);
            }

            // Valid dimensions run from 0 to ArrayRank - 1; for two dimensions, 0 and 1.
            dimension.CheckArgumentRange(nameof(dimension), 0, ArrayRank - 1);

            return ArrayDimensions[dimension];
        }

        /// <summary>Gets the value of the lower bound for the specified dimension of the variable if it represents an array.</summary>
        /// <param name="dimension">The dimension within the variable for which to get the lower bound. Currently, the default dimension is 0.</param>
        /// <returns>The value of the lower bound for the specified dimension of the variable.</returns>
        public long GetArrayLowerBound(int dimension)
        {
            if (!IsArray)
            {
                throw new InvalidOperationException(SR.Text_VariableIsNotAnArray);
            }

            dimension.CheckArgumentRange(nameof(dimension), 0, ArrayRank);

            // Always zero once the checks pass.
            return 0;
        }

        /// <summary>Gets the value of the upper bound for the specified dimension of the variable if it represents an array.</summary>
        /// <param name="dimension">The dimension within the variable for which to get the upper bound.</param>
        /// <returns>The value of the upper bound for the specified dimension of the variable.</returns>
        public long GetArrayUpperBound(int dimension)
        {
            if (!IsArray)
            {
                throw new InvalidOperationException(SR.Text_VariableIsNotAnArray);
            }

            dimension.CheckArgumentRange(nameof(dimension), 0, ArrayRank);

            // Upper bound is the length minus one: for a length of 4 it returns 3.
            return (long)ArrayDimensions[dimension] - 1;
        }
    }
}
