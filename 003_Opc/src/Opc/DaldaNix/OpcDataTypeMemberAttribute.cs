using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Describes a data type member or data field.
	/// </summary>
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field,
		AllowMultiple = false, Inherited = false )]
	public class OpcDataTypeMemberAttribute : Attribute
	{
		/// <summary>
		/// Used for fields and properties; each member may carry it once, and it is not inherited
		/// by overrides.
		/// </summary>
		private string description;
		private readonly string name;
		private Type type;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberAttribute"/> class.
		/// </summary>
		public OpcDataTypeMemberAttribute()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberAttribute"/> class.
		/// </summary>
		/// <param name="name">
		/// The name of the member.
		/// </param>
		public OpcDataTypeMemberAttribute(string name) : this()
		{
			// A name that is given must not be empty; the parameterless constructor leaves the
			// name null.
			Guard.ThrowIfNullOrEmpty( name, "name" );

			this.name = name;
		}

		#region Properties

		/// <summary>
		/// Gets the description of the member.
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		/// <summary>
		/// Gets the name of the member.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Gets the type of the member.
		/// </summary>
		public Type Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
		#endregion
	}
}
