using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Specifies the length of a data type member that is an array or string.
	/// </summary>
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field,
		AllowMultiple = false, Inherited = false )]
	public class OpcDataTypeMemberLengthAttribute : Attribute
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberLengthAttribute"/>
		/// using an actual member length.
		/// </summary>
		/// <param name="length">
		/// The length of the member or the dimension.
		/// </param>        
		public OpcDataTypeMemberLengthAttribute(long length)
		{
			// A fixed length is limited to 0 through Int32.MaxValue, so -1 can only come from the
			// name-based constructor.
			Guard.ThrowIfOutOfRange( length, "length", 0L, Int32.MaxValue );

			this.length = length;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberLengthAttribute"/>
		/// using the name of a data field.
		/// </summary>
		/// <param name="name">
		/// The name of the field containing the length.
		/// </param>
		public OpcDataTypeMemberLengthAttribute(string name)
		{
			Guard.ThrowIfNullOrEmpty( name, "name" );

			// -1 shows the length is read from the field with this name at runtime.
			this.length = -1L;
			this.name = name;
		}
		#endregion

		#region Properties

		private readonly long length;

		/// <summary>
		/// Gets the length of the data type member.
		/// </summary>
		public long Length
		{
			get
			{
				return this.length;
			}
		}

		private readonly string name;      

		/// <summary>
		/// Gets the optional name of a data type member.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}
		#endregion

		/// <summary>
		/// Returns a <see cref="OpcMemberLength"/> instance that
		/// represents this attribute.
		/// </summary>
		/// <returns>
		/// A <see cref="OpcMemberLength"/> instance.
		/// </returns>
		public OpcMemberLength GetLength()
		{
			// The name is checked rather than the length, so name-based lengths always use the
			// field reference.
			if (this.name == null)
			{
				return new OpcMemberLength( this.length );
			}

			return new OpcMemberLength( this.name );
		}
	}
}
