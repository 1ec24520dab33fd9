using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Describes a method input or output argument.
	/// </summary>
	[DebuggerDisplay("Name = {" + nameof(Name) + "}")]
	public class OpcArgument : IOpcContainer<Argument>
	{
		#region Fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Argument content;

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private OpcNodeId dataTypeId;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private OpcText description;
		#endregion

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public OpcArgument(String name)
			: this(name, typeof(Object), (String)null)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		public OpcArgument(String name, OpcDataType dataType)
			: this(name, dataType, false)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId)
			: this(name, dataTypeId, false)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="isArray">if set to <c>true</c> the argument is an array.</param>
		public OpcArgument(String name, OpcDataType dataType, Boolean isArray)
			: this(name, dataType, isArray, (String)null)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="arrayDimensions">The array dimensions.</param>
		public OpcArgument(String name, OpcDataType dataType, params UInt32[] arrayDimensions)
			: this(name, dataType, arrayDimensions, (String)null)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="isArray">if set to <c>true</c> the argument is an array.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, Boolean isArray)
			: this(name, dataTypeId, isArray, (String)null)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="arrayDimensions">The array dimensions.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, params UInt32[] arrayDimensions)
			: this(name, dataTypeId, arrayDimensions, (String)null)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcDataType dataType, String description)
			: this(name, dataType, false, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, String description)
			: this(name, dataTypeId, false, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="isArray">if set to <c>true</c> the argument is an array.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcDataType dataType, Boolean isArray, String description)
			: this(name, dataType, isArray, (Object)null, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="arrayDimensions">The array dimensions.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcDataType dataType, UInt32[] arrayDimensions, String description)
			: this(name, dataType, arrayDimensions, (Object)null, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="isArray">if set to <c>true</c> the argument is an array.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, Boolean isArray, String description)
			: this(name, dataTypeId, isArray, (Object)null, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="arrayDimensions">The array dimensions.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, UInt32[] arrayDimensions, String description)
			: this(name, dataTypeId, arrayDimensions, (Object)null, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcDataType dataType, Object defaultValue, String description)
			: this(name, dataType, false, defaultValue, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, Object defaultValue, String description)
			: this(name, dataTypeId, false, defaultValue, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="isArray">if set to <c>true</c> the argument is an array.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcDataType dataType, Boolean isArray, Object defaultValue, String description)
			: this(name, OpcDataTypes.GetNodeId(dataType), isArray, defaultValue, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="arrayDimensions">The array dimensions.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcDataType dataType, UInt32[] arrayDimensions, Object defaultValue, String description)
			: this(name, OpcDataTypes.GetNodeId(dataType), arrayDimensions, defaultValue, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="isArray">if set to <c>true</c> the argument is an array.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, Boolean isArray, Object defaultValue, String description)
			: this(new Argument())
		{
			Guard.ThrowIfNullDeep(dataTypeId, nameof(dataTypeId), false);

			this.dataTypeId = dataTypeId;
			// An array value is rejected when the argument is declared scalar.
			if (defaultValue != null && defaultValue.GetType().IsArray && isArray == false)
			{
				throw new ArgumentException("The default value specified is not an array.");
			}

			this.content.Name = name;
			this.content.Description = description;
			// The stack node ID is taken from the wrapper's container interface. A null ID was
			// already rejected above.
			this.content.DataType = ObjectExtensions.Identity<IOpcContainer<NodeId>>(dataTypeId).Content;
			this.content.Value = defaultValue;
			if (isArray)
			{
				// A single dimension of length 0 marks a one-dimensional array of unspecified
				// length.
				this.content.ArrayDimensions = new UInt32Collection(new UInt32[] { 0 });
				this.content.ValueRank = ValueRanks.OneDimension;
			}
			else
			{
				this.content.ArrayDimensions = null;
				this.content.ValueRank = ValueRanks.Scalar;
			}
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataTypeId">The data type identifier.</param>
		/// <param name="arrayDimensions">The array dimensions.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, OpcNodeId dataTypeId, UInt32[] arrayDimensions, Object defaultValue, String description)
			: this(name, dataTypeId, (arrayDimensions != null && arrayDimensions.Length > 0), defaultValue, description)
		{
			// This overrides the single dimension set by the chained constructor with the given
			// lengths and matches the rank to them. For example, {3,4} gives two dimensions.
			if (arrayDimensions != null && arrayDimensions.Length > 0)
			{
				this.content.ArrayDimensions = new UInt32Collection(arrayDimensions);
				// This branch never runs, because the outer check already guarantees a non-empty
				// array.
				if (arrayDimensions == null || arrayDimensions.Length == 0)
				{
					this.content.ValueRank = ValueRanks.Scalar;
				}
				else if (arrayDimensions.Length == 1)
				{
					this.content.ValueRank = ValueRanks.OneDimension;
				}
				else if (arrayDimensions.Length == 2)
				{
					this.content.ValueRank = ValueRanks.TwoDimensions;
				}
				else
				{
					this.content.ValueRank = arrayDimensions.Length;
				}
			}
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="type">The type.</param>
		public OpcArgument(String name, Type type)
			: this(name, type, (String)null)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="type">The type.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, Type type, String description)
			: this(name, type, (Object)null, description)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="type">The type.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public OpcArgument(String name, Type type, Object defaultValue, String description)
			: this(new Argument())
		{
			Guard.ThrowIfNullDeep(type, nameof(type), false);

			// The node ID comes from the CLR type. The null-conditional below allows for a type
			// that has no mapping.
			this.dataTypeId = OpcDataTypes.GetNodeId(type);

			this.content.Name = name;
			this.content.Description = description;
			this.content.DataType = ObjectExtensions.Identity<IOpcContainer<NodeId>>(this.dataTypeId)?.Content;
			this.content.Value = defaultValue;
			// Rank and dimensions come from the type, and from the default value when there is
			// one.
			this.content.ValueRank = OpcDataTypes.GetValueRank(type, defaultValue);

			var arrayDimensions = OpcDataTypes.GetArrayDimensions(type, defaultValue);
			if (arrayDimensions == null)
			{
				this.content.ArrayDimensions = null;
			}
			else
			{
				this.content.ArrayDimensions = new UInt32Collection(arrayDimensions);
			}
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcArgument" /> class.
		/// </summary>
		/// <param name="content">The content.</param>
		internal OpcArgument(Argument content)
		{
			Guard.ThrowIfNullDeep(content, nameof(content), false);
			this.content = content;
		}

		#endregion

		/// <summary>
		///     Gets the array dimensions.
		/// </summary>
		public UInt32[] ArrayDimensions
		{
			get => this.content.ArrayDimensions?.ToArray();
		}

		/// <summary>
		///     Gets the length of the array.
		/// </summary>
		public Int64 ArrayLength
		{
			get
			{
				Int64 arrayLength = 0;

				var dimensions = this.ArrayDimensions;
				if (dimensions != null)
				{
					arrayLength = dimensions.Length > 0 ? 1 : 0;
					for (Int32 i = 0; i < dimensions.Length; i++)
					{
						// Dimensions are multiplied. For example, {3,4} gives 12.
						arrayLength *= (Int64)dimensions[i];
					}
				}

				return arrayLength;
			}
		}

		/// <summary>
		///     Gets the array rank.
		/// </summary>
		public Int32 ArrayRank =>
			this.content.ValueRank;


		#region - Interface: IOpcContainer<Argument> -

		Argument IOpcContainer<Argument>.Content =>
			this.content;

		object IOpcContainer.Content =>
			this.content;

		#endregion

		/// <summary>
		///     Gets the type of the data.
		/// </summary>
		public OpcDataType DataType =>
			OpcDataTypes.GetDataType(this.content.DataType);

		/// <summary>
		///     Gets the type of the data.
		/// </summary>
		public OpcNodeId DataTypeId =>
			this.content.DataType;

		/// <summary>
		///     Gets the default value.
		/// </summary>
		public Object DefaultValue =>
			this.content.Value;

		/// <summary>
		///     Gets the description.
		/// </summary>
		public OpcText Description
		{
			get
			{
				// The wrapper is refreshed whenever the underlying description text changes.
				if (this.description.GetContent() != this.content.Description)
				{
					this.description = this.content.Description;
				}

				return this.description;
			}
		}

		/// <summary>
		///     Gets an value indicating whether this instance is an array.
		/// </summary>
		/// <value>
		///     <c>true</c> if this instance is array; otherwise, <c>false</c>.
		/// </value>
		public Boolean IsArray
		{
			get
			{
				// The one-or-more rank and any rank of one or more dimensions count as arrays.
				// Scalar and the other special ranks do not.
				switch (this.content.ValueRank)
				{
					case ValueRanks.OneDimension:
					case ValueRanks.TwoDimensions:
					case ValueRanks.OneOrMoreDimensions:
						return true;
				}

				return this.content.ValueRank > ValueRanks.TwoDimensions;
			}
		}

		/// <summary>
		///     Gets the name.
		/// </summary>
		public String Name =>
			this.content.Name;

		/// <summary>
		///     Gets the type.
		/// </summary>
		internal Type ResolveClrType()
		{
			Type type = OpcDataTypes.GetUnderlyingType(this.DataTypeId);
			if (this.IsArray)
			{
				Int32 arrayRank = this.ArrayRank;
				// OneOrMoreDimensions carries no count, so the stored dimensions give the rank.
				if (arrayRank == ValueRanks.OneOrMoreDimensions)
				{
					arrayRank = this.content.ArrayDimensions?.Count > 0 ? this.content.ArrayDimensions.Count : 1;
				}

				// MakeArrayType() gives a vector such as int[]. MakeArrayType(1) would give a
				// multidimensional rank-1 type instead.
				if (arrayRank == 1)
				{
					type = type.MakeArrayType();
				}
				else
				{
					type = type.MakeArrayType(arrayRank);
				}
			}

			return type;
		}

		/// <summary>
		///     Gets the length of the array.
		/// </summary>
		public Int64 GetArrayLength(Int32 dimension)
		{
			if (this.IsArray == false)
			{
				throw new InvalidOperationException("The argument is not an array.");
			}

			// The allowed range is 0 to rank-1. The lower- and upper-bound methods below allow up
			// to rank.
			Guard.ThrowIfOutOfRange(dimension, nameof(dimension), 0, this.ArrayRank - 1);

			return this.ArrayDimensions[dimension];
		}

		/// <summary>
		///     Gets the array lower bound (at the specified dimension).
		/// </summary>
		public Int64 GetArrayLowerBound(Int32 dimension)
		{
			if (this.IsArray == false)
			{
				throw new InvalidOperationException("The argument is not an array.");
			}

			Guard.ThrowIfOutOfRange(dimension, nameof(dimension), 0, this.ArrayRank);

			// Lower bounds are always 0.
			return 0;
		}

		/// <summary>
		///     Gets the array upper bound (at the specified dimension).
		/// </summary>
		public Int64 GetArrayUpperBound(Int32 dimension)
		{
			if (this.IsArray == false)
			{
				throw new InvalidOperationException("The argument is not an array.");
			}

			Guard.ThrowIfOutOfRange(dimension, nameof(dimension), 0, this.ArrayRank);

			// A declared length of 0 gives -1. The cast to Int64 keeps the subtraction from
			// wrapping the UInt32.
			return (Int64)this.ArrayDimensions[dimension] - 1;
		}

		/// <summary>
		///     Gets the native argument of the specified context.
		/// </summary>
		internal Argument ToNativeArgument(ISystemContext context)
		{
			// The context is not used. The wrapped instance itself is returned, so callers share
			// its state.
			return this.content;
		}

		/// <summary>
		///     Resolves the data type using the specified namespace resolver.
		/// </summary>
		internal void ResolveNamespace(IOpcNamespaceResolver resolver)
		{
			this.dataTypeId = this.dataTypeId.Resolve(resolver);
			// The stack data type is kept in sync with the resolved node ID.
			this.content.DataType = ObjectExtensions.Identity<IOpcContainer<NodeId>>(this.dataTypeId)?.Content;
		}
	}
}
