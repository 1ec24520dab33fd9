using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a node in the address space of an OPC UA information model that describes
    /// variables.
    /// </summary>
    public class OpcVariableNodeInfo : OpcInstanceNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo dataType;

        internal OpcVariableNodeInfo(OpcBrowseNodeContext nodeContext, OpcReferenceDescription description)
            : base(nodeContext, description)
        {
        }

        internal OpcVariableNodeInfo(OpcNodeInfo parent, OpcReferenceDescription description)
            : base(parent, description)
        {
        }

        /// <summary>
        /// Gets the <see cref="OpcAccessLevel"/> bitmask that specifies whether the current
        /// value of the variable is readable, writable, or both and whether current and
        /// historical values are subscribable or even fetchable in past.
        /// </summary>
        public OpcAccessLevel AccessLevel
        {
            get
            {
                // Both a missing attribute and a value that does not convert fall back to None, so
                // no access is reported.
                OpcAccessLevel accessLevel = this.Attribute(OpcAttribute.AccessLevel)?.Value?.As<OpcAccessLevel>(OpcAccessLevel.None)
                    ?? OpcAccessLevel.None;
                return accessLevel;
            }
        }

        /// <summary>
        /// Gets the dimensions of the variable's value.
        /// </summary>
        /// <returns>
        /// A <see langword="null"/> reference if the variable is a scalar or contains a single
        /// value; otherwise, an array of the same size as the number of dimensions the value
        /// has. The first element describes the highest dimension increasing the next lower
        /// dimension.
        /// </returns>
        public uint[] ArrayDimensions
        {
            get
            {
                // A null result means the attribute is missing or not a uint array; this is
                // treated as a scalar.
                return this.Attribute(OpcAttribute.ArrayDimensions)?.Value?.As<uint[]>(null);
            }
        }

        /// <summary>
        /// Gets the length of this variable's value.
        /// </summary>
        /// <returns>The number of elements the value of this variable contains.</returns>
        public long ArrayLength
        {
            get
            {
                // The length multiplies the dimensions: dimensions {3, 4} give 12 elements.
                long arrayLength = 0;
                uint[] arrayDimensions = this.ArrayDimensions;

                if (arrayDimensions != null)
                {
                    arrayLength = arrayDimensions.Length > 0 ? 1 : 0;
                    for (int index = 0; index < arrayDimensions.Length; index++)
                    {
                        arrayLength *= arrayDimensions[index];
                    }
                }

                return arrayLength;
            }
        }

        /// <summary>
        /// Gets the rank of this variable's value.
        /// </summary>
        /// <returns>
        /// The rank or number of dimensions of the value. A value of <c>0</c> states that the
        /// variable is a scalar variable.
        /// </returns>
        public int ArrayRank => this.ArrayDimensions?.Length ?? 0;

        /// <summary>
        /// Gets the data type information node that describes the values of this variable.
        /// </summary>
        public OpcTypeNodeInfo DataType
        {
            get
            {
                if (this.dataType == null)
                {
                    OpcNodeId relatedId = this.DataTypeId;
                    if (!OpcNodeId.IsNullOrEmpty(relatedId))
                    {
                        // The as cast gives null for a node that is not a type; that null is not
                        // cached, so the browse is made again on the next read.
                        this.dataType = Context.Client.BrowseNode(relatedId, OpcReferenceType.HasTypeDefinition) as OpcTypeNodeInfo;
                    }
                }

                return this.dataType;
            }
        }

        /// <summary>
        /// Gets the node ID of the data type information node that describes the values
        /// of this variable.
        /// </summary>
        public OpcNodeId DataTypeId
        {
            get
            {
                // A missing attribute gives OpcNodeId.Null rather than null, so callers can test
                // it with IsNullOrEmpty.
                OpcNodeId nodeId = this.Attribute(OpcAttribute.DataType)?.Value?.As<OpcNodeId>(null)
                    ?? OpcNodeId.Null;
                return nodeId;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the value of this variable is an array.
        /// </summary>
        public bool IsArray => this.ArrayDimensions != null;

        /// <summary>
        /// Gets a value that indicates whether historical data of this node is being
        /// collected.
        /// </summary>
        public bool IsHistorizing
        {
            get
            {
                // A missing attribute counts as not historizing.
                bool isHistorizing = this.Attribute(OpcAttribute.IsHistorizing)?.Value.As<bool>(false) == true;
                return isHistorizing;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcAccessLevel"/> bitmask that specifies the access the current
        /// user is granted on the value of this variable.
        /// </summary>
        public OpcAccessLevel UserAccessLevel
        {
            get
            {
                OpcAccessLevel accessLevel = this.Attribute(OpcAttribute.UserAccessLevel)?.Value?.As<OpcAccessLevel>(OpcAccessLevel.None)
                    ?? OpcAccessLevel.None;
                return accessLevel;
            }
        }

        /// <summary>
        /// Gets the flags of write access permissions the current user is granted with on this node.
        /// </summary>
        public OpcAttributeWriteAccess UserWriteAccess
        {
            get
            {
                OpcAttributeWriteAccess writeFlags = this.Attribute(OpcAttribute.UserWriteAccess)?.Value.As<OpcAttributeWriteAccess>(OpcAttributeWriteAccess.None) ?? OpcAttributeWriteAccess.None;
                return writeFlags;
            }
        }

        /// <summary>
        /// Gets the flags of write access permissions this node is enabled for.
        /// </summary>
        public OpcAttributeWriteAccess WriteAccess
        {
            get
            {
                OpcAttributeWriteAccess writeFlags = this.Attribute(OpcAttribute.WriteAccess)?.Value.As<OpcAttributeWriteAccess>(OpcAttributeWriteAccess.None) ?? OpcAttributeWriteAccess.None;
                return writeFlags;
            }
        }

        /// <summary>
        /// Gets the length of the variable's value in the specified <paramref name="dimension"/>.
        /// </summary>
        /// <param name="dimension">The dimension of the variable's value to get the length for.
        /// </param>
        /// <returns>The length of the variable's value at the specified
        /// <paramref name="dimension"/>.</returns>
        public long GetArrayLength(int dimension)
        {
            if (!this.IsArray)
                throw new System.InvalidOperationException("The variable is not an array.");

            // The valid range is 0 to rank minus one, so a rank 2 array accepts only 0 or 1.
            ArgumentGuard.ThrowIfOutOfRange(dimension, "dimension", 0, this.ArrayRank - 1);
            return this.ArrayDimensions[dimension];
        }

        /// <summary>
        /// Gets the lower bound of the variable's value in the specified
        /// <paramref name="dimension"/>.
        /// </summary>
        /// <param name="dimension">The dimension of the variable's value to get the lower
        /// bound for.</param>
        /// <returns>The lower bound of the variable's value at the specified
        /// <paramref name="dimension"/>.</returns>
        public long GetArrayLowerBound(int dimension)
        {
            if (!this.IsArray)
                throw new System.InvalidOperationException("The variable is not an array.");

            ArgumentGuard.ThrowIfOutOfRange(dimension, "dimension", 0, this.ArrayRank - 1);
            // The lower bound is always zero for each valid dimension.
            return 0;
        }

        /// <summary>
        /// Gets the upper bound of the variable's value in the specified
        /// <paramref name="dimension"/>.
        /// </summary>
        /// <param name="dimension">The dimension of the variable's value to get the upper
        /// bound for.</param>
        /// <returns>The upper bound of the variable's value at the specified
        /// <paramref name="dimension"/>.</returns>
        public long GetArrayUpperBound(int dimension)
        {
            if (!this.IsArray)
                throw new System.InvalidOperationException("The variable is not an array.");

            ArgumentGuard.ThrowIfOutOfRange(dimension, "dimension", 0, this.ArrayRank - 1);
            // A dimension length of 0 gives an upper bound of -1, because the uint is widened to
            // long before the subtraction.
            return (long)this.ArrayDimensions[dimension] - 1;
        }
    }
}
