using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Describes an engineering unit.
	/// </summary>
	/// <remarks>
	///     <para>
	///         Specification: UA Part 8 - 1.03 Section 5.6.3.2
	///     </para>
	/// </remarks>
	[OpcDataType((UInt32)global::Opc.Ua.DataTypes.EUInformation)]
	public class OpcEngineeringUnitInfo : IOpcContainer<global::Opc.Ua.EUInformation>
	{
		/// <summary>
		///     Gets the default namespace URI of an engineering unit, which is
		///     "http://www.opcfoundation.org/UA/units/un/cefact".
		/// </summary>
		public static readonly String DefaultNamespaceUri = "http://www.opcfoundation.org/UA/units/un/cefact";

		private readonly global::Opc.Ua.EUInformation content;

		/// <summary>
		///     Initializes a new instance of the
		///     <see cref="OpcEngineeringUnitInfo"/> class.
		/// </summary>
		public OpcEngineeringUnitInfo()
			: this(new global::Opc.Ua.EUInformation())
		{
			// -1 marks the unit ID as undefined. HasUnitId and IsUndefined rely on this value.
			this.content.UnitId = -1;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEngineeringUnitInfo"/>
		///     class with the specified <code>displayName</code>.
		/// </summary>
		/// <param name="displayName">
		///     The locale independent symbol of the engineering unit.
		/// </param>
		public OpcEngineeringUnitInfo(String displayName)
			: this(displayName, displayName, DefaultNamespaceUri)
		{ }

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEngineeringUnitInfo"/>
		///     class with the specified <code>displayName</code> and the
		///     <code>namespaceUri</code>.
		/// </summary>
		/// <param name="displayName">
		///     The locale independent symbol of the engineering unit.
		/// </param>
		/// <param name="namespaceUri">
		///     The URI that identify the organization who defined this instance.
		/// </param>
		public OpcEngineeringUnitInfo(String displayName, String namespaceUri)
			: this(displayName, displayName, namespaceUri)
		{ }

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEngineeringUnitInfo"/>
		///     class with the specified <code>displayName</code>, <code>description</code> and the
		///     <code>namespaceUri</code>.
		/// </summary>
		/// <param name="displayName">
		///     The locale independent symbol of the engineering unit.
		/// </param>
		/// <param name="description">
		///     The localized description of the engineering unit.
		/// </param>
		/// <param name="namespaceUri">
		///     The URI that identify the organization who defined this instance.
		/// </param>
		public OpcEngineeringUnitInfo(String displayName, String description, String namespaceUri)
			: this()
		{
			// The strings are assigned to localized-text properties of the stack object, and the
			// getters read them back through .Text.
			this.content.DisplayName = displayName;
			this.content.Description = description;
			this.content.NamespaceUri = namespaceUri;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEngineeringUnitInfo"/>
		///     class with the specified <code>unitId</code>.
		/// </summary>
		/// <param name="unitId">
		///     The code that identifies the unit.
		/// </param>
		public OpcEngineeringUnitInfo(Int32 unitId)
			: this(unitId, OpcEngineeringUnitInfo.GetCommonCode(unitId))
		{ }

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEngineeringUnitInfo"/>
		///     class with the specified <code>unitId</code> and the
		///     <code>displayName</code>.
		/// </summary>
		/// <param name="unitId">
		///     The code that identifies the unit.
		/// </param>
		/// <param name="displayName">
		///     The locale independent symbol of the engineering unit.
		/// </param>
		public OpcEngineeringUnitInfo(Int32 unitId, String displayName)
			: this(unitId, displayName, displayName)
		{ }

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcEngineeringUnitInfo"/>
		///     class with the specified <code>unitId</code>, <code>displayName</code> and <code>description</code>.
		/// </summary>
		/// <param name="unitId">
		///     The code that identifies the unit.
		/// </param>
		/// <param name="displayName">
		///     The locale independent symbol of the engineering unit.
		/// </param>
		/// <param name="description">
		///     The localized description of the engineering unit.
		/// </param>
		public OpcEngineeringUnitInfo(Int32 unitId, String displayName, String description)
			: this(displayName, description, DefaultNamespaceUri)
		{
			// Set after the chained constructor has stored -1, so the given unitId replaces it,
			// even when it is -1 or 0.
			this.content.UnitId = unitId;
		}

		/// <summary>
		/// Wraps the given object without copying it, so later changes on either side are shared.
		/// </summary>
		internal OpcEngineeringUnitInfo(global::Opc.Ua.EUInformation content)
		{
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.content = content;
		}

		#region Public Properties

		global::Opc.Ua.EUInformation IOpcContainer<global::Opc.Ua.EUInformation>.Content => this.content;

		Object IOpcContainer.Content => this.content;

		/// <summary>
		///     Gets the common code (e.g. C3 I, m2/Hz ds⁻²) for a unit.
		/// </summary>
		/// <value>
		///     A <code><see cref="String"/></code> that is build with the letters or digits of <code><see cref="OpcEngineeringUnitInfo.UnitId"/></code>.
		///     If any of the letters or digets is invalid or the numeric value returns an empty <code><see cref="String"/></code>.
		/// </value>
		public String CommonCode => OpcEngineeringUnitInfo.GetCommonCode(this.UnitId) ?? String.Empty;

		/// <summary>
		///     Gets or sets the localized description of the engineering unit.
		/// </summary>
		/// <value>
		///     The localized description of the engineering unit.
		/// </value>
		/// <remarks>
		///     For example "degree Celsius".
		/// </remarks>
		public String Description
		{
			// A missing localized text reads back as null, not as an empty string.
			get => this.content.Description?.Text;
			set => this.content.Description = value;
		}

		/// <summary>
		///     Gets or sets the locale independent symbol of the engineering unit.
		/// </summary>
		/// <value>
		///     The locale independent symbol of the engineering unit.
		/// </value>
		/// <remarks>
		///     For example "°C".
		/// </remarks>
		public String DisplayName
		{
			get => this.content.DisplayName?.Text;
			set => this.content.DisplayName = value;
		}

		/// <summary>
		///     Gets a boolean indicating whether <see cref="UnitId"/> is a define
		///     value or undefined, e.g. has the value of <code>-1</code>.
		/// </summary>
		/// <value>
		///     One of the following values:
		///     <list type="bullet">
		///         <item>
		///             <code>true</code> if <see cref="UnitId"/> is a defined value; otherwise
		///             <code>false</code>.
		///         </item>
		///     </list>
		/// </value>
		public Boolean HasUnitId => this.content.UnitId != -1;

		/// <summary>
		///     Gets a boolean indicating whether this instance is undefined or defined.
		/// </summary>
		/// <value>
		///     One of the following values:
		///     <list type="bullet">
		///         <item>
		///             <code>true</code> if this instance is undefined; otherwise
		///             <code>false</code>.
		///         </item>
		///     </list>
		/// </value>
		public Boolean IsUndefined => !HasUnitId && DisplayName == null && Description == null && NamespaceUri == null;

		/// <summary>
		///     Gets or sets the URI that identify the organization who defined this instance.
		/// </summary>
		/// <value>
		///     A URI that identify the organization who defined this instance
		/// </value>
		/// <remarks>
		///     <para>
		///         For example a URI-UNECE unit is "http://www.opcfoundation.org/UA/units/un/cefact"
		///     </para>
		/// </remarks>
		public String NamespaceUri
		{
			get => this.content.NamespaceUri;
			set => this.content.NamespaceUri = value;
		}

		/// <summary>
		///     Get or sets the code that identifies the unit.
		/// </summary>
		/// <value>
		///     The code that identifies the unit. The value belongs to the domain denoted
		///     with the <code><see cref="OpcEngineeringUnitInfo.NamespaceUri"/></code> property.
		///     If not defined, this property is <code>-1</code>.
		/// </value>
		public Int32 UnitId
		{
			get => this.content.UnitId;
			set => this.content.UnitId = value;
		}
		#endregion

		#region Explicit Operator Overloads

		/// <summary>
		///     Converts an instance of <code>global::Opc.Ua.EUInformation</code> to an
		///     instance of <code><see cref="OpcEngineeringUnitInfo"/></code>.
		/// </summary>
		/// <param name="value">
		///     An instance of type <code>global::Opc.Ua.EUInformation</code> to convert.
		/// </param>
		/// <returns>
		///     An instance of <code><see cref="OpcEngineeringUnitInfo"/></code>.
		/// </returns>
		[DebuggerStepThrough]
		public static implicit operator OpcEngineeringUnitInfo(global::Opc.Ua.EUInformation value)
		{
			if (value == null)
			{
				return null;
			}

			return new OpcEngineeringUnitInfo(value);
		}

		/// <summary>
		///     Converts an instance of <code><see cref="OpcEngineeringUnitInfo"/></code> to an
		///     instance of <code>global::Opc.Ua.EUInformation</code>.
		/// </summary>
		/// <param name="value">
		///     An instance of <code><see cref="OpcEngineeringUnitInfo"/></code> to convert.
		/// </param>
		/// <returns>
		///     An instance of type <code>global::Opc.Ua.EUInformation</code>.
		/// </returns>
		[DebuggerStepThrough]
		public static explicit operator global::Opc.Ua.EUInformation(OpcEngineeringUnitInfo value)
		{
			if (value == null)
			{
				return null;
			}

			// Returns the wrapped object itself, not a copy.
			return value.content;
		}

		#endregion Explicit Operator Overloads

		#region Public Methods

		/// <summary>
		///     Gets the common code (e.g. C3 I, m2/Hz ds⁻²) for a unit.
		/// </summary>
		/// <param name="unitId">
		///     The code that identifies the unit.
		/// </param>
		/// <returns>
		///     A <code><see cref="String"/></code> that is build with the letters or digits of <see cref="OpcEngineeringUnitInfo.UnitId"/>.
		///     If any of the letters or digets is invalid or the numeric value returns null.
		/// </returns>
		public static String GetCommonCode(Int32 unitId)
		{
			// Zero and negative IDs have no common code.
			if (unitId > 0)
			{
				var buffer = new Char[3];
				var start = buffer.Length;
				// Reads up to three bytes, starting from the least significant byte, and fills the
				// buffer from the end so the most significant character comes first. For example,
				// 0x00433341 gives "C3A".
				for (var index = buffer.Length - 1; index >= 0; index--)
				{
					var letter = (Char)(unitId & 0xFF);
					// A byte that is not a letter or digit gives null. This includes a zero byte
					// between non-zero ones, such as 0x410041.
					if (!Char.IsLetter(letter) && !Char.IsNumber(letter))
					{
						return null;
					}

					buffer[index] = letter;
					start = index;
					unitId >>= 8;
					// Stops as soon as no higher bytes remain, so short codes fill only the tail
					// of the buffer. Any bits above the third byte are ignored.
					if (unitId == 0)
					{
						break;
					}
				}

				// Covers only the filled tail of the buffer, from start to the end.
				return new String(buffer, start, buffer.Length - start);
			}

			return null;
		}
		#endregion Public Methods

		#region Overrides

		/// <inheritdoc/>
		public override String ToString()
		{
			var displayName = this.DisplayName;
			var description = this.Description;

			if (displayName != null && description != null)
			{
				return displayName + " (" + description + ")";
			}
			else if (displayName != null)
			{
				return displayName;
			}
			else if (description != null)
			{
				return description;
			}
			else if (this.HasUnitId)
			{
				// Display text takes priority; the numeric ID is used only when both texts are
				// missing.
				return this.UnitId.ToString();
			}
			else
			{
				return "Undefined";
			}
		}
		#endregion Overrides
	}
}
