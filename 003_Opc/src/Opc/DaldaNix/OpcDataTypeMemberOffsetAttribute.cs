using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Marks a property or field as a data type member and defines its byte position in
	/// the OPC UA binary encoded stream.
	/// </summary>
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field,
		AllowMultiple = false, Inherited = false )]
	public class OpcDataTypeMemberOffsetAttribute : Attribute
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberOffsetAttribute"/> class.
		/// </summary>
		/// <param name="offset">
		/// The position in the OPC UA binary encoded stream.
		/// </param>
		public OpcDataTypeMemberOffsetAttribute(int offset)
		{
			// Offsets are 0 through Int32.MaxValue; negative positions are rejected.
			Guard.ThrowIfOutOfRange( offset, "offset", 0, Int32.MaxValue );

			this.offset = offset;
		}
		#endregion

		#region Properties

		private readonly int offset;

		/// <summary>
		/// Gets the byte position in the OPC UA binary encoded stream.
		/// </summary>
		public int Offset
		{
			get
			{
				return this.offset;
			}
		}
		#endregion
	}
}
