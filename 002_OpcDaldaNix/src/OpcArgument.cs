#pragma warning disable CS1591

using System;
using System.ComponentModel;
using System.Diagnostics;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes an argument that may be passed to or returned from a method.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public partial class OpcArgument
        : IOpcContainer<Argument>, IOpcContainer
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Argument _argument;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private OpcNodeId _dataTypeId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private OpcText _description;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcArgumentGlobalization _descriptions;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        public OpcArgument(string name)
            : this(name, typeof(object), description: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType)
            : this(name, dataType, isArray: false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId)
            : this(name, dataTypeId, isArray: false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="isArray">
        /// <c>true</c> if the argument value is an array;
        /// otherwise, <c>false</c>.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, bool isArray)
            : this(name, dataType, isArray, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="arrayDimensions">
        /// The array dimensions that help to determine whether the argument is
        /// an array and the dimensions of that array; or <c>null</c> if the
        /// argument is not an array.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, params uint[] arrayDimensions)
            : this(name, dataType, arrayDimensions, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="isArray">
        /// <c>true</c> if the argument value is an array;
        /// otherwise, <c>false</c>.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, bool isArray)
            : this(name, dataTypeId, isArray, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="arrayDimensions">
        /// The array dimensions that help to determine whether the argument is
        /// an array and the dimensions of that array; or <c>null</c> if the
        /// argument is not an array.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, params uint[] arrayDimensions)
            : this(name, dataTypeId, arrayDimensions, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, string description)
            : this(name, dataType, isArray: false, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, string description)
            : this(name, dataTypeId, isArray: false, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="isArray">
        /// <c>true</c> if the argument value is an array;
        /// otherwise, <c>false</c>.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, bool isArray, string description)
            : this(name, dataType, isArray, null, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="arrayDimensions">
        /// The array dimensions that help to determine whether the argument is
        /// an array and the dimensions of that array; or <c>null</c> if the
        /// argument is not an array.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, uint[] arrayDimensions, string description)
            : this(name, dataType, arrayDimensions, null, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="isArray">
        /// <c>true</c> if the argument value is an array;
        /// otherwise, <c>false</c>.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, bool isArray, string description)
            : this(name, dataTypeId, isArray, null, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="arrayDimensions">
        /// The array dimensions that help to determine whether the argument is
        /// an array and the dimensions of that array; or <c>null</c> if the
        /// argument is not an array.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, uint[] arrayDimensions, string description)
            : this(name, dataTypeId, arrayDimensions, null, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="defaultValue">
        /// The default value of the argument.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, object defaultValue, string description)
            : this(name, dataType, isArray: false, defaultValue, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="defaultValue">
        /// The default value of the argument.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, object defaultValue, string description)
            : this(name, dataTypeId, isArray: false, defaultValue, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="isArray">
        /// <c>true</c> if the argument value is an array;
        /// otherwise, <c>false</c>.
        /// </param>
        /// <param name="defaultValue">
        /// The default value of the argument.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, bool isArray, object defaultValue, string description)
            : this(name, OpcDataTypes.GetNodeId(dataType), isArray, defaultValue, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataType">
        /// The data type of the argument value.
        /// </param>
        /// <param name="arrayDimensions">
        /// The array dimensions that help to determine whether the argument is
        /// an array and the dimensions of that array; or <c>null</c> if the
        /// argument is not an array.
        /// </param>
        /// <param name="defaultValue">
        /// The default value of the argument.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcDataType dataType, uint[] arrayDimensions, object defaultValue, string description)
            : this(name, OpcDataTypes.GetNodeId(dataType), arrayDimensions, defaultValue, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="isArray">
        /// <c>true</c> if the argument value is an array;
        /// otherwise, <c>false</c>.
        /// </param>
        /// <param name="defaultValue">
        /// The default value of the argument.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, bool isArray, object defaultValue, string description)
            : this(new Argument())
        {
            // A data type is required; description, name and default value may be null.
            ArgumentGuard.NotNull(dataTypeId, ResourceStringCache.Lookup(414791715), false);

            _dataTypeId = dataTypeId;

            // A default value that is an array needs isArray, so the declared rank cannot
            // contradict the value. A scalar default with isArray set is allowed.
            if (defaultValue?.GetType()?.IsArray == true && !isArray)
            {
                throw new ArgumentException(ResourceStringCache.Lookup(414792656));
            }

            _argument.Name = name;
            _argument.Description = (LocalizedText)description;
            // The stack argument stores the unwrapped NodeId, while _dataTypeId keeps the wrapper
            // so ResolveNamespaces can resolve it later.
            _argument.DataType = ContainerUnwrapper.Unwrap<IOpcContainer<NodeId>>(dataTypeId).Content;
            _argument.Value = defaultValue;

            // isArray alone means one dimension of unknown length: ArrayDimensions is {0} and
            // ValueRank is OneDimension.
            if (isArray)
            {
                // new uint[1] holds a single zero, and a zero length means the size is not fixed.
                _argument.ArrayDimensions = new UInt32Collection(new uint[1]);
                _argument.ValueRank = ValueRanks.OneDimension;
            }
            else
            {
                _argument.ArrayDimensions = null;
                _argument.ValueRank = ValueRanks.Scalar;
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="dataTypeId">
        /// The data type identifier of the argument value.
        /// </param>
        /// <param name="arrayDimensions">
        /// The array dimensions that help to determine whether the argument is
        /// an array and the dimensions of that array; or <c>null</c> if the
        /// argument is not an array.
        /// </param>
        /// <param name="defaultValue">
        /// The default value of the argument.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, OpcNodeId dataTypeId, uint[] arrayDimensions, object defaultValue, string description)
            : this(name, dataTypeId, isArray: arrayDimensions != null && arrayDimensions.Length > 0, defaultValue, description)
        {
            // A null or empty array keeps the scalar setup made by the chained constructor.
            if (arrayDimensions != null && arrayDimensions.Length != 0)
            {
                _argument.ArrayDimensions = new UInt32Collection(arrayDimensions);

                if (arrayDimensions == null ||
                    arrayDimensions.Length == 0)
                {
                    _argument.ValueRank = ValueRanks.Scalar;
                }
                else if (arrayDimensions.Length == 1)
                {
                    _argument.ValueRank = ValueRanks.OneDimension;
                }
                else if (arrayDimensions.Length == 2)
                {
                    _argument.ValueRank = ValueRanks.TwoDimensions;
                }
                else
                {
                    _argument.ValueRank = arrayDimensions.Length;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="type">
        /// The type of the argument value.
        /// </param>
        public OpcArgument(string name, Type type)
            : this(name, type, description: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="type">
        /// The type of the argument value.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, Type type, string description)
            : this(name, type, null, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcArgument"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the argument.
        /// </param>
        /// <param name="type">
        /// The type of the argument value.
        /// </param>
        /// <param name="defaultValue">
        /// The default value of the argument.
        /// </param>
        /// <param name="description">
        /// The localized human readable description of the argument.
        /// </param>
        public OpcArgument(string name, Type type, object defaultValue, string description)
            : this(new Argument())
        {
            // Only the CLR type is required; rank and dimensions are derived from the type and the
            // default value.
            ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

            _dataTypeId = OpcDataTypes.GetNodeId(type);

            _argument.Name = name;
            _argument.Description = (LocalizedText)description;
            // The null-conditional here lets an unmapped CLR type leave DataType null instead of
            // throwing.
            _argument.DataType = ContainerUnwrapper.Unwrap<IOpcContainer<NodeId>>(_dataTypeId)?.Content;
            _argument.Value = defaultValue;
            _argument.ValueRank = OpcDataTypes.GetValueRank(type, defaultValue);

            // No dimensions means scalar, and ArrayDimensions is cleared explicitly.
            OpcArrayDimensions dimensions = OpcDataTypes.GetArrayDimensions(type, defaultValue);
            if (dimensions == null)
            {
                _argument.ArrayDimensions = null;
                return;
            }

            _argument.ArrayDimensions = new UInt32Collection(dimensions);
        }

        /// <summary>
        /// Wraps an existing stack argument without copying it. Changes made through this wrapper
        /// are visible in the original.
        /// </summary>
        internal OpcArgument(Argument argument)
        {
            ArgumentGuard.NotNull(argument, ResourceStringCache.Lookup(414809105), false);

            _argument = argument;
        }

        #endregion

        #region Public Properties

        public uint[] ArrayDimensions => _argument.ArrayDimensions.ToArray();

        /// <summary>
        /// Multiplies the dimension entries, for example {3, 4} gives 12. When no dimensions are
        /// stored the result is 0.
        /// </summary>
        public long ArrayLength
        {
            get
            {
                long length = 0L;
                uint[] dimensions = ArrayDimensions;
                if (dimensions != null)
                {
                    length = dimensions.Length > 0 ? 1L : 0L;
                    for (int i = 0; i < dimensions.Length; i++)
                    {
                        length *= dimensions[i];
                    }
                }
                return length;
            }
        }

        /// <summary>
        /// This is the stack ValueRank, so scalars and special ranks give values of 0 or below.
        /// </summary>
        public int ArrayRank => _argument.ValueRank;

        Argument IOpcContainer<Argument>.Content => _argument;

        object IOpcContainer.Content => _argument;

        public OpcDataType DataType => OpcDataTypes.GetDataType((OpcNodeId)_argument.DataType);

        public OpcNodeId DataTypeId => (OpcNodeId)_argument.DataType;

        public object DefaultValue => _argument.Value;

        public OpcText Description
        {
            get
            {
                // The description wrapper is rebuilt only when the underlying text changes, so
                // repeated reads return the same instance.
                if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(_description) != _argument.Description)
                {
                    _description = (OpcText)_argument.Description;
                }

                return _description;
            }
        }

        /// <summary>
        /// Created lazily. Reading this property alone makes ToStackArgument build a localized copy
        /// instead of returning the stored argument.
        /// </summary>
        public OpcArgumentGlobalization Descriptions
        {
            get
            {
                if (_descriptions == null)
                {
                    _descriptions = new OpcArgumentGlobalization();
                }
                return _descriptions;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this argument is an array.
        /// </summary>
        public bool IsArray
        {
            get
            {
                int rank = _argument.ValueRank;

                // Only fixed array ranks count, including ranks above two. Scalar and the other
                // special ranks are not treated as arrays.
                return
                    rank == ValueRanks.OneDimension ||
                    rank == ValueRanks.TwoDimensions ||
                    rank == ValueRanks.OneOrMoreDimensions ||
                    rank > ValueRanks.TwoDimensions;
            }
        }

        /// <summary>
        /// Gets the name of the argument.
        /// </summary>
        public string Name => _argument.Name;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Maps the data type to a CLR type and turns it into an array type of the argument's rank.
        /// </summary>
        internal Type GetSystemType()
        {
            Type type = OpcDataTypes.GetUnderlyingType(DataTypeId);

            if (IsArray)
            {
                int rank = ArrayRank;

                // OneOrMoreDimensions carries no count, so the stored dimensions give the rank.
                if (rank == ValueRanks.OneOrMoreDimensions)
                {
                    rank = _argument.ArrayDimensions?.Count > 0 ? _argument.ArrayDimensions.Count : 1;
                }

                // Rank 1 uses MakeArrayType() to get a vector type such as int[]. MakeArrayType(1)
                // would create a multi-dimensional type of rank 1 instead, which is a different
                // type.
                if (rank == 1)
                {
                    type = type.MakeArrayType();
                }
                else
                {
                    type = type.MakeArrayType(rank);
                }
            }

            return type;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Allowed only for array arguments. The dimension is zero-based and must be below
        /// ArrayRank.
        /// </summary>
        public long GetArrayLength(int dimension)
        {
            if (IsArray == false)
            {
                throw new InvalidOperationException(ResourceStringCache.Lookup(414793857));
            }

            ArgumentGuard.InclusiveBetween(dimension, ResourceStringCache.Lookup(414793893), 0, ArrayRank - 1);
            return ArrayDimensions[dimension];
        }

        /// <summary>
        /// Lower bounds are always 0 here; only the index range is checked.
        /// </summary>
        public long GetArrayLowerBound(int dimension)
        {
            if (IsArray == false)
            {
                throw new InvalidOperationException(ResourceStringCache.Lookup(414793857));
            }

            ArgumentGuard.InclusiveBetween(dimension, ResourceStringCache.Lookup(414793893), 0, ArrayRank);
            return 0;
        }

        /// <summary>
        /// The upper bound is the length minus 1, so a dimension of length 5 gives 4.
        /// </summary>
        public long GetArrayUpperBound(int dimension)
        {
            if (IsArray == false)
            {
                throw new InvalidOperationException(ResourceStringCache.Lookup(414793857));
            }

            ArgumentGuard.InclusiveBetween(dimension, ResourceStringCache.Lookup(414793893), 0, ArrayRank);
            return (long)ArrayDimensions[dimension] - 1;
        }

        /// <summary>
        /// Without globalization data the stored argument itself is returned and not a copy.
        /// Otherwise a copy carries the description localized for the context.
        /// </summary>
        internal Argument ToStackArgument(ISystemContext context)
        {
            if (_descriptions == null)
            {
                return _argument;
            }

            LocalizedText description = _descriptions.Localize(context, _argument.Description);
            return new Argument
            {
                Name = _argument.Name,
                Description = description,
                DataType = _argument.DataType,
                Value = _argument.Value,
                ValueRank = _argument.ValueRank,
                ArrayDimensions = new UInt32Collection(_argument.ArrayDimensions)
            };
        }

        /// <summary>
        /// The wrapper and the stack argument are updated together so DataTypeId and DataType stay
        /// in step.
        /// </summary>
        internal void ResolveNamespaces(IOpcNamespaceResolver resolver)
        {
            _dataTypeId = _dataTypeId.Resolve(resolver);
            _argument.DataType = ContainerUnwrapper.Unwrap<IOpcContainer<NodeId>>(_dataTypeId)?.Content;
        }

        #endregion
    }
}
