using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Marks a data type and specifies its property and field member origins.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct,
		AllowMultiple = false, Inherited = true )]
	public class OpcDataTypeMembersAttribute : Attribute
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMembersAttribute"/> class
		/// using the specified member locations.
		/// </summary>
		/// <param name="origins">
		/// The origin locations of nonstatic property and field data type members.
		/// </param>
		public OpcDataTypeMembersAttribute(OpcMemberOrigins origins)
		{
			// Inherited is true, so derived classes get these origins unless they declare their
			// own.
			this.origins = origins;
		}
		#endregion

		#region Properties

		private readonly OpcMemberOrigins origins;

		/// <summary>
		/// Gets the origin locations of nonstatic property and field data type members.
		/// </summary>
		public OpcMemberOrigins Origins
		{
			get
			{
				return this.origins;
			}
		}
		#endregion
	}
}
