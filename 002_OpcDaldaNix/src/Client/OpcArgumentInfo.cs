using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Specifies the name, description, and data type of the argument to
    ///  pass to a method.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public class OpcArgumentInfo : IOpcContainer<Argument>, IOpcContainer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Argument _argument;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcBrowseNodeContext _context;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo _dataType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcText _description;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcArgumentInfo"/> for
        /// the specified node and underlying <see cref="Argument"/>.
        /// </summary>
        /// <param name="context">The node browsing context with client connection information
        ///  to build the type node information.</param>
        /// <param name="argument">The underlying node argument description.</param>
        internal OpcArgumentInfo(OpcBrowseNodeContext context, Argument argument)
        {
            ArgumentGuard.NotNull(context, nameof(context), false);
            ArgumentGuard.NotNull(argument, nameof(argument), false);

            _context = context;
            _argument = argument;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcArgumentInfo"/> for the argument that the
        /// reference names, of the data type node and value rank specified.
        /// </summary>
        /// <param name="context">The node browsing context with client connection information.</param>
        /// <param name="reference">The description of the argument, named by its browse name.</param>
        /// <param name="dataType">The node of the argument's data type.</param>
        /// <param name="valueRanks">The value rank of the argument, as its one element.</param>
        internal OpcArgumentInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference, OpcNodeInfo dataType, Int32[] valueRanks)
            : this(context, new Argument
            {
                Name = reference.Name.Value,
                DataType = (NodeId)dataType.NodeId,
                ValueRank = valueRanks[0],
            })
        {
            _dataType = dataType as OpcTypeNodeInfo;
        }

        /// <summary>
        /// Gets <see cref="Array"/> of limits for each array dimension if the
        /// node is an array node.
        /// </summary>
        public UInt32[] ArrayDimensions
        {
            // Each call returns a new copy, so callers cannot change the argument's dimensions
            // through the array they receive.
            get => _argument.ArrayDimensions.ToArray();
        }

        /// <summary>
        /// Gets the total length of the array as the product of all dimensions if
        /// the node is an array node.
        /// </summary>
        public Int64 ArrayLength
        {
            get
            {
                // This is a type pattern, so a null dimensions array falls to the return 0 below.
                if (ArrayDimensions is UInt32[] dimensions)
                {
                    // Dimension lengths are multiplied, so dimensions {3, 4} give a length of 12.
                    Int64 length = dimensions.Length > 0 ? 1 : 0;

                    for (int i = 0; i < dimensions.Length; i++)
                    {
                        length *= dimensions[i];
                    }

                    return length;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the number of dimensions if the node is an array node.
        /// </summary>
        public Int32 ArrayRank
        {
            get => _argument.ValueRank;
        }

        Argument IOpcContainer<Argument>.Content 
            => _argument;

        /// <summary>
        /// Gets the data type node information of the argument.
        /// </summary>
        public OpcTypeNodeInfo DataType
        {
            get
            {
                // The browse runs only on the first successful lookup; a null result is not cached
                // and is retried on the next access.
                if (_dataType == null)
                {
                    OpcNodeId dataTypeId = DataTypeId;

                    if (!OpcNodeId.IsNullOrEmpty(dataTypeId))
                    {
                        // The result is null when the browsed node is not a type node.
                        _dataType = _context.Client.BrowseNode(
                            dataTypeId,
                            OpcReferenceType.HasTypeDefinition) as OpcTypeNodeInfo;
                    }
                }

                return _dataType;
            }
        }

        /// <summary>
        /// Gets the node identifier of the data type node of the argument.
        /// </summary>
        public OpcNodeId DataTypeId
        {
            get => _argument.DataType;
        }

        /// <summary>
        /// Gets the default value of the argument.
        /// </summary>
        public object DefaultValue
        {
            get => _argument.Value;
        }

        /// <summary>
        /// Gets the description of the argument.
        /// </summary>
        public OpcText Description
        {
            get
            {
                // The cached text is replaced only when the argument's description no longer
                // matches it, so repeated reads keep returning the same wrapper.
                if (ContainerUnwrapper.ContentOrDefault<LocalizedText>(_description) != _argument.Description)
                {
                    _description = _argument.Description;
                }

                return _description;
            }
        }

        Object IOpcContainer.Content
            => _argument;

        /// <summary>
        /// Gets whether the argument is an array.
        /// </summary>
        public Boolean IsArray
        {
            get
            {
                Int32 arrayValueRank = _argument.ValueRank;

                // The array check is based on ValueRank alone: ranks above two count as arrays,
                // the Any or Scalar-or-one rank does not.
                return arrayValueRank == ValueRanks.OneDimension ||
                    arrayValueRank == ValueRanks.TwoDimensions ||
                    arrayValueRank == ValueRanks.OneOrMoreDimensions ||
                    arrayValueRank > ValueRanks.TwoDimensions;
            }
        }

        /// <summary>
        /// Gets the browse name of the argument.
        /// </summary>
        public String Name
        {
            get => _argument.Name;
        }

        /// <summary>
        /// Gets the length of the dimension.
        /// </summary>
        /// <param name="dimension">The dimension whose length to get.</param>
        /// <returns>The length of the specified dimension.</returns>
        public Int64 GetArrayLength(Int32 dimension)
        {
            if (!IsArray)
            {
                throw new InvalidOperationException(StringResources.Lookup(414793857));
            }

            // The valid index range is 0 to ArrayRank - 1; for example, with a rank of 2 the
            // indices 0 and 1 are accepted.
            ArgumentGuard.InRange(dimension, "dimension", 0, this.ArrayRank - 1);

            return this.ArrayDimensions[dimension];
        }

        /// <summary>
        /// Retrieves the lower bound for the specified dimension.
        /// </summary>
        /// <param name="dimension">The dimension whose lower bound to get.</param>
        /// <returns>The lower bound for the specified dimension.</returns>
        public Int64 GetArrayLowerBound(Int32 dimension)
        {
            if (!IsArray)
            {
                throw new InvalidOperationException(StringResources.Lookup(414793857));
            }

            // Lower bounds are always zero; this guard also accepts dimension == ArrayRank.
            ArgumentGuard.InRange(dimension, "dimension", 0, this.ArrayRank);

            return 0;
        }

        /// <summary>
        /// Retrieves the upper bound for the specified dimension.
        /// </summary>
        /// <param name="dimension">The dimension whose upper bound to get.</param>
        /// <returns>The upper bound for the specified dimension.</returns>
        public Int64 GetArrayUpperBound(Int32 dimension)
        {
            if (!IsArray)
            {
                throw new InvalidOperationException(StringResources.Lookup(414793857));
            }

            ArgumentGuard.InRange(dimension, "dimension", 0, this.ArrayRank);

            // The upper bound is the length minus one, so a dimension of length 5 gives an upper
            // bound of 4.
            return (long)this.ArrayDimensions[dimension] - 1;
        }
    }
}
