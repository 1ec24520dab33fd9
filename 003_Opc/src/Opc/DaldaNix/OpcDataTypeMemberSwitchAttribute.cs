using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Marks a property or field as a switched data type member.
	/// </summary>
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field,
		AllowMultiple = false, Inherited = false )]
	public class OpcDataTypeMemberSwitchAttribute : Attribute
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberSwitchAttribute"/> class.
		/// </summary>
		public OpcDataTypeMemberSwitchAttribute()
		{
			this.bit = -1;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberSwitchAttribute"/> class
		/// using a specific encoding mask bit.
		/// </summary>
		/// <param name="bit">
		/// The encoding mask bit indicating whether the property or field is in the data stream.
		/// </param>
		public OpcDataTypeMemberSwitchAttribute(int bit)
		{
			// Bits 0 through 64 are accepted; -1 is kept for switches that have no bit.
			Guard.ThrowIfOutOfRange( bit, "bit", 0, 64 );

			this.bit = bit;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberSwitchAttribute"/> class
		/// using a specific switch field.
		/// </summary>
		/// <param name="name">
		/// The name of the selector field containing the switch value.
		/// </param>
		public OpcDataTypeMemberSwitchAttribute(string name)
		{
			Guard.ThrowIfNullOrEmpty( name, "name" );

			this.name = name;
			// -1 shows a name-based switch, and EncodingMask on the type info treats it as having
			// no mask bit.
			this.bit = -1;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberSwitchAttribute"/> class
		/// using a specific switch field and switch value.
		/// </summary>
		/// <param name="name">
		/// The name of the selector field containing the switch value.
		/// </param>
		/// <param name="value">
		/// The switch value that indicates whether the switch is enabled or not.
		/// </param>
		public OpcDataTypeMemberSwitchAttribute(string name, long value) : this( name )
		{
			// Values are limited to 0 through UInt32.MaxValue even though they are stored as long.
			Guard.ThrowIfOutOfRange( value, "value", 0L, UInt32.MaxValue );

			this.value = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeMemberSwitchAttribute"/> class
		/// using a specific switch field and switch value.
		/// </summary>
		/// <param name="name">
		/// The name of the selector field containing the switch value.
		/// </param>
		/// <param name="value">
		/// The switch value that indicates whether the switch is enabled or not.
		/// </param>
		/// <param name="operator">
		/// The type of operation used to calculate whether the switch is enabled or not.
		/// </param>
		public OpcDataTypeMemberSwitchAttribute(string name, long value, OpcMemberSwitchOperator @operator)

			: this( name, value )
		{
			this.@operator = @operator;
		}

		#endregion

		#region Properties

		private readonly int bit;

		/// <summary>
		/// Gets the encoding mask bit indicating whether the property or field is in the data stream.
		/// </summary>
		public int Bit
		{
			get
			{
				return this.bit;
			}
		}

		private readonly string name;

		/// <summary>
		/// Gets the optional name of the selector switch field.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		private readonly OpcMemberSwitchOperator? @operator;

		/// <summary>
		/// Gets the type of operation used to calculate whether the switch is enabled or not
		/// or <see langword="null"/> if not specified.
		/// </summary>
		public OpcMemberSwitchOperator? Operator
		{
			get
			{
				return this.@operator;
			}
		}

		private readonly long? value;

		/// <summary>
		/// Gets the switch value that indicates whether the switch is enabled or not
		/// or <see langword="null"/> if not specified.
		/// </summary>
		public long? Value
		{
			get
			{
				return this.value;
			}
		}
		#endregion

		/// <summary>
		/// Returns a <see cref="OpcMemberSwitch"/> instance that
		/// represents the attribute.
		/// </summary>
		/// <param name="bit">
		/// The encoding mask bit specified when one has not been defined in the attribute.
		/// </param>
		/// <returns>
		/// A <see cref="OpcMemberSwitch"/> instance.
		/// </returns>
		public OpcMemberSwitch GetSwitch(int bit)
		{
			// Returns a bit switch when no name is set, otherwise a name switch, adding the value
			// and then the operator when they are present.
			var name = Name;
			var value = Value;
			var @operator = Operator;

			if (name == null)
			{
				// The parameterless constructor sets the bit to -1, so -1 makes the caller's bit
				// be used.
				if (Bit == -1)
				{
					return new OpcMemberSwitch( bit );
				}

				return new OpcMemberSwitch( Bit );
			}

			if (value == null && @operator == null)
			{
				return new OpcMemberSwitch( name );
			}

			// An operator is only set through the constructor that also sets a value, so
			// value.Value is present whenever the operator is.
			if (@operator == null)
			{
				return new OpcMemberSwitch( name, value.Value );
			}

			return new OpcMemberSwitch( name, value.Value, @operator.Value );
		}
	}
}
