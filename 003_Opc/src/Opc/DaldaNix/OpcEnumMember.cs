using System;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents a name and value pair of a single enumeration constant in a
	///     <code><see cref="OpcEnumValue"/></code>.
	/// </summary>
	public class OpcEnumMember
	{
		private readonly String name;
		private readonly String description;
		private readonly Int64 value;

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEnumMember"/> class with the
		///     <paramref name="name"/> and <paramref name="value"/>.
		/// </summary>
		/// <param name="name">
		///     The name of the enumeration constant.
		/// </param>
		/// <param name="value">
		///     The value of the enumeration constant.
		/// </param>
		public OpcEnumMember(String name, Int64 value)
		{
			// The name is not validated, so null or duplicate names are accepted here.
			this.name = name;
			this.value = value;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEnumMember"/> class with the
		///     <paramref name="name"/>, <paramref name="value"/> and
		///     <paramref name="description"/>.
		/// </summary>
		/// <param name="name">
		///     The name of the enumeration constant.
		/// </param>
		/// <param name="value">
		///     The value of the enumeration constant.
		/// </param>
		/// <param name="description">
		///     The description of the enumeration constant.
		/// </param>
		public OpcEnumMember(String name, Int64 value, String description)
			: this(name, value)
		{
			// Without this constructor, Description stays null.
			this.description = description;
		}

		#region Public Properties

		/// <summary>
		///     Gets the description of the enumeration constant.
		/// </summary>
		public String Description => this.description;

		/// <summary>
		///     Gets the name of the enumeration constant.
		/// </summary>
		public String Name => this.name;

		/// <summary>
		///     Gets the value of the enumeration constant.
		/// </summary>
		public Int64 Value => this.value;
		#endregion
	}
}
