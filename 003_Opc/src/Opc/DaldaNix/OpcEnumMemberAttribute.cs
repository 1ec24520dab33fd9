using System;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Specifies that the field is a member of an enumeration. 
	/// </summary>
	/// <seealso cref="OpcEnumValue"/>
	/// <seealso cref="OpcEnumValueCollection"/>
	/// <seealso cref="OpcEnumMember"/>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public class OpcEnumMemberAttribute : Attribute
	{
		/// <summary>
		/// Writable so it can be set as a named argument in the attribute usage; the name can only
		/// be given through the constructor.
		/// </summary>
		private String description;
		private readonly String name;

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEnumMemberAttribute"/> class
		///     with the <paramref name="name"/>.
		/// </summary>
		/// <param name="name">
		///     A <code><see cref="String"/></code> that specifies the name of the enumeration member.
		/// </param>
		public OpcEnumMemberAttribute(String name)
		{
			// Stored as given; null or empty names are not rejected here.
			this.name = name;
		}

		#region Public Properties

		/// <summary>
		///     Gets or sets the description of the enumeration member.
		/// </summary>
		/// <returns>
		///     The description of the enumeration member.
		/// </returns>
		public String Description
		{
			get => this.description;
			set => this.description = value;
		}

		/// <summary>
		///     Gets the name of the enumeration member.
		/// </summary>
		/// <returns>
		///     The name of the enumeration member.
		/// </returns>
		public String Name => this.name;
		#endregion
	}
}
