/*
 * Wraps a native EUInformation unit record and reads and writes its fields directly, so changes
 * reach the wrapped object. Constructors fill it from names and a namespace or from a numeric unit
 * id. A unit id of -1 marks no id. GetCommonCode turns a positive id back into its packed short
 * code, which the id-only constructor uses as both name and description.
 */
using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Provides information about units of a system of measurement.
	/// </summary>
	[OpcDataType( DataTypes.EUInformation )]
	public class OpcEngineeringUnitInfo : IOpcContainer<EUInformation>, IOpcContainer
	{
		public static readonly String DefaultNamespaceUri = Namespaces.OpcUa;

		private readonly EUInformation content;

		public OpcEngineeringUnitInfo() : this( new EUInformation() ) {
			// -1 is the value HasUnitId and IsUndefined test as "no id", so every public
			// constructor chained through here starts without one.
			this.content.UnitId = -1;
		}

		public OpcEngineeringUnitInfo( String displayName ) : this( displayName, displayName, DefaultNamespaceUri ) {
		}

		public OpcEngineeringUnitInfo( String displayName, String namespaceUri ) : this( displayName, displayName, namespaceUri ) {
		}

		public OpcEngineeringUnitInfo( String displayName, String description, String namespaceUri ) : this() {
			this.content.DisplayName = new LocalizedText( displayName );
			this.content.Description = new LocalizedText( description );
			this.content.NamespaceUri = namespaceUri;
		}

		/// <summary>
		/// If the id does not decode, GetCommonCode returns null and both texts are built from
		/// null.
		/// </summary>
		public OpcEngineeringUnitInfo( Int32 unitId ) : this( unitId, GetCommonCode( unitId ) ) {
		}

		public OpcEngineeringUnitInfo( Int32 unitId, String displayName ) : this( unitId, displayName, displayName ) {
		}

		/// <summary>
		/// The chained name constructor resets UnitId to -1, so the id must be assigned afterwards
		/// here.
		/// </summary>
		public OpcEngineeringUnitInfo( Int32 unitId, String displayName, String description ) : this( displayName, description, DefaultNamespaceUri ) {
			this.content.UnitId = unitId;
		}

		internal OpcEngineeringUnitInfo( EUInformation content ) {
			ArgumentGuard.NotDefault( content, nameof( content ), false );

			// The native UnitId is kept as given, not reset to -1.
			this.content = content;
		}

		EUInformation IOpcContainer<EUInformation>.Content {
			get { return this.content; }
		}

		object IOpcContainer.Content {
			get { return this.content; }
		}

		public String CommonCode {
			// Gives an empty string rather than null when the id is -1, zero, negative or does not
			// decode.
			get { return GetCommonCode( this.content.UnitId ) ?? String.Empty; }
		}

		public String Description {
			get { return this.content.Description?.Text; }
			set { this.content.Description = (LocalizedText)value; }
		}

		public String DisplayName {
			get { return this.content.DisplayName?.Text; }
			set { this.content.DisplayName = (LocalizedText)value; }
		}

		public Boolean HasUnitId {
			get { return this.content.UnitId != -1; }
		}

		public Boolean IsUndefined {
			// True only for a record with no id and all three texts null.
			get { return !this.HasUnitId && this.DisplayName == null && this.Description == null && this.NamespaceUri == null; }
		}

		public String NamespaceUri {
			get { return this.content.NamespaceUri; }
			set { this.content.NamespaceUri = value; }
		}

		public Int32 UnitId {
			get { return this.content.UnitId; }
			set { this.content.UnitId = value; }
		}

		[DebuggerStepThrough]
		public static implicit operator OpcEngineeringUnitInfo( EUInformation value ) {
			if ( value == null ) {
				return null;
			}
			// The wrapper shares the given object, so its setters modify that EUInformation.
			return new OpcEngineeringUnitInfo( value );
		}

		[DebuggerStepThrough]
		public static explicit operator EUInformation( OpcEngineeringUnitInfo value ) {
			if ( value == null ) {
				return null;
			}
			// Returns the wrapped object itself, not a copy.
			return value.content;
		}

		/// <summary>
		/// Reads up to three bytes from the low end, each of which must be a letter or digit, and
		/// places them right to left. Example: an id whose low byte is 'B', next byte 'A' and
		/// higher bits zero returns "AB". A zero byte below a non-zero one fails the test and gives
		/// null, and zero or negative ids give null.
		/// </summary>
		public static String GetCommonCode( Int32 unitId ) {
			if ( unitId > 0 ) {
				var chars = new char[3];

				for ( var index = chars.Length - 1; index >= 0; index-- ) {

					var c = (char)( unitId & 0xFF );

					if ( !Char.IsLetter( c ) && !Char.IsNumber( c ) ) {
						return null;
					}

					chars[index] = c;
					unitId = unitId >> 8;

					// Stops as soon as no higher bytes remain and returns only the filled tail of
					// the buffer.
					if ( unitId == 0 ) {
						return new String( chars, index, chars.Length - index );
					}
				}

				// After three bytes all three characters are returned, whatever bits lie above
				// them.
				return new String( chars );
			}

			return null;
		}

		public override String ToString() {
			String displayName = this.DisplayName;
			String description = this.Description;

			// Both texts give "(name, description)"; otherwise the first non-null of name,
			// description and unit id is returned, then "undefined".
			if ( displayName != null && description != null ) {
				return "(" + displayName + ", " + description + ")";
			}

			if ( displayName != null ) {
				return displayName;
			}

			if ( description != null ) {
				return description;
			}

			if ( this.HasUnitId ) {
				return this.UnitId.ToString();
			}

			return "undefined";
		}
	}
}
