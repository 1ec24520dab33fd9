using System;
using System.Linq;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents a concrete OPC UA encoding, which is a named set of information plus an encoding algorithm for 
	/// serializing or deserializing that information to or from a stream.
	/// </summary>
	/// <remarks>
	/// The fundamental purpose of this class is to identify the encoding of aggregate values that can occur during 
	/// service invocation. this can include sending or receiving extensible parameters or results as structures, 
	/// reading or writing structured values to the address space or sending or receiving event payloads. While these 
	/// interactions involve structured objects, OPC UA applications only supports well known encodings such as OPC 
	/// UA Binary, OPC UA XML.
	/// </remarks>
	public class OpcEncoding : IEquatable<OpcEncoding>
	{
		/// <summary>
		/// Created on first read and then cached. Two threads reading at once may each build an
		/// instance, but they compare equal because equality looks only at type and id.
		/// </summary>
		private static volatile OpcEncoding defaultBinary;
		private static volatile OpcEncoding defaultXml;

		private readonly OpcNodeId id;
		private readonly OpcNamespace encodingNamespace;
		private readonly OpcEncodingType type;

		/// <summary>
		/// The namespace is taken from the node identifier.
		/// </summary>
		internal OpcEncoding( OpcNodeId id, OpcEncodingType type ) {
			ArgumentGuard.NotDefault( id, nameof( id ), false );

			this.id  = id;
			this.encodingNamespace = id.Namespace;
			this.type  = type;
		}

		internal OpcEncoding( OpcNodeId id, OpcNamespace encodingNamespace, OpcEncodingType type ) {
			ArgumentGuard.NotDefault( id, nameof( id ), false );

			this.id  = id;
			// A null namespace falls back to the namespace of the node identifier.
			this.encodingNamespace = encodingNamespace ?? id.Namespace;
			this.type  = type;
		}

		/// <summary>
		/// Gets the default binary encoding.
		/// </summary>
		public static OpcEncoding DefaultBinary {
			get {
				if ( defaultBinary == null ) {
					defaultBinary = new OpcEncoding( OpcNodeId.Null, OpcEncodingType.Binary );
				}
				return defaultBinary;
			}
		}

		/// <summary>
		/// Gets default XML encoding.
		/// </summary>
		public static OpcEncoding DefaultXml {
			get {
				if ( defaultXml == null ) {
					defaultXml = new OpcEncoding( OpcNodeId.Null, OpcEncodingType.Xml );
				}
				return defaultXml;
			}
		}

		/// <summary>
		/// Gets the node identifier of the encoding.
		/// </summary>
		public OpcNodeId Id => this.id;

		/// <summary>
		/// Gets the namespace of the encoding.
		/// </summary>
		public OpcNamespace Namespace => this.encodingNamespace;

		/// <summary>
		/// Gets the encoding type.
		/// </summary>
		public OpcEncodingType Type => this.type;

		/// <summary>
		/// Compares two <see cref="OpcEncoding"/> instances for inequality.
		/// </summary>
		public static bool operator != ( OpcEncoding left, OpcEncoding right ) {
			return !( left == right );
		}

		/// <summary>
		/// Compares two <see cref="OpcEncoding"/> instances for equality.
		/// </summary>
		public static bool operator == ( OpcEncoding left, OpcEncoding right ) {
			// The cast to object keeps this null check from calling this operator again.
			if ( (object)left == null ) {
				return (object)right == null;
			}

			return left.Equals( right );
		}

		/// <summary>
		/// Returns an array of all <see cref="OpcEncoding"/> implementations for the specified node identifier.
		/// </summary>
		/// <param name="id">Node identifier to create the encodings from.</param>
		/// <returns>
		/// An array of all <see cref="OpcEncoding"/> objects for the specified node identifier.
		/// </returns>
		public static OpcEncoding[] All( OpcNodeId id ) {
			ArgumentGuard.NotDefault( id, nameof( id ), false );

			// Binary is always at index 0 and XML at index 1. Both are named relative to the given
			// id.
			return new OpcEncoding[] {
				Binary( OpcNodeId.Of( (OpcName)"Default Binary", id ) ),
				Xml( OpcNodeId.Of( (OpcName)"Default XML", id ) )
			};
		}

		/// <summary>
		/// Returns an array of all <see cref="OpcEncoding"/> implementations.
		/// </summary>
		public static OpcEncoding[] All(
				OpcNodeId id,
				OpcNamespace encodingNamespace
			) {
			ArgumentGuard.NotDefault( id, nameof( id ), false );

			return new OpcEncoding[] {
				Binary( OpcNodeId.Of( (OpcName)"Default Binary", id ), encodingNamespace ),
				Xml( OpcNodeId.Of( (OpcName)"Default XML", id ), encodingNamespace )
			};
		}

		/// <summary>
		/// Creates a binary encoding from the specified node identifier. 
		/// </summary>
		/// <param name="id">The node identifier to create the encoding from.</param>
		/// <returns>
		/// The binary encoding with the specified node identifier.
		/// </returns>
		public static OpcEncoding Binary( OpcNodeId id ) {
			return new OpcEncoding(
				id: id,
				type: OpcEncodingType.Binary );
		}

		/// <summary>
		/// Creates a binary encoding from the specified node identifier.
		/// </summary>
		/// <param name="id">The node identifier to create the encoding from.</param>
		/// <param name="encodingNamespace">
		/// The namespace which defines the encoding.
		/// </param>
		/// <returns>
		/// The binary encoding with the specified node identifier.
		/// </returns>
		public static OpcEncoding Binary(
				OpcNodeId id,
				OpcNamespace encodingNamespace
			) {
			return new OpcEncoding(
				id: id,
				encodingNamespace: encodingNamespace,
				type: OpcEncodingType.Binary );
		}

		/// <summary>
		/// Returns from the specified encodings the binary encoding.
		/// </summary>
		/// <param name="encodings">
		/// An array of encodings to query for binary encodings. This can be 
		/// <c>null</c> in which case <c>null</c> is returned.
		/// </param>
		/// <returns>
		/// The first encoding that is a binary encoding. If there is no such element, 
		/// <c>null</c> is returned instead.
		/// </returns>
		public static OpcEncoding Binary( params OpcEncoding[] encodings ) {
			return QueryByType( encodings, OpcEncodingType.Binary );
		}

		/// <summary>
		/// Returns the default encoding for the specified encoding type.
		/// </summary>
		/// <param name="encodingType">
		/// The type of the encoding.
		/// </param>
		/// <returns>
		/// The default encoding for the specified encoding type.
		/// </returns>
		public static OpcEncoding Default( OpcEncodingType encodingType ) {
			// Every type other than Binary maps to the XML default.
			return ( encodingType == OpcEncodingType.Binary )
				? DefaultBinary // default BinaryEncoding
				: DefaultXml;   // default XmlEncoding
		}

		/// <summary>
		/// Returns an array with no encodings.
		/// </summary>
		/// <returns>
		/// An empty array of <see cref="OpcEncoding" /> instances.
		/// </returns>
		internal static OpcEncoding[] Empty() {
			return Array.Empty<OpcEncoding>();
		}

		/// <summary>
		/// Gets the type of the encoding from the encoding name.
		/// </summary>
		/// <param name="encodingName">Name of the encoding.</param>
		/// <returns>
		/// 	<c>null</c> if the encoding name is empty or <c>null</c> or is unknown; 
		///		otherwise an <see cref="OpcEncodingType"/> value.
		/// </returns>
		public static OpcEncodingType? GetType( string encodingName ) {
			// Null and empty names yield null rather than throwing.
			if ( string.IsNullOrEmpty( encodingName ) ) {
				return null;
			}

			// This is a case-insensitive substring match, and Binary is checked first. "Default
			// Binary" gives Binary, "Default XML" gives Xml, and a name containing both words
			// gives Binary.
			if ( encodingName.IndexOf( "Binary", StringComparison.OrdinalIgnoreCase ) != -1 ) {
				return OpcEncodingType.Binary;
			}

			if ( encodingName.IndexOf( "Xml", StringComparison.OrdinalIgnoreCase ) != -1 ) {
				return OpcEncodingType.Xml;
			}

			return null;
		}

		/// <summary>
		/// Returns an array of specified <see cref="OpcEncodingType" /> containing all 
		/// <see cref="OpcEncoding" /> instances of the specified encoding type.
		/// </summary>
		/// <param name="encodingType">The type of encoding to query.</param>
		/// <param name="encodings">
		/// An array of encodings to query for. This can be <c>null</c> in which case 
		/// an empty array is returned.
		/// </param>
		/// <returns>
		/// A array of encodings which is a subset of the specified list with only 
		/// encoding of the specified type.
		/// </returns>
		public static OpcEncoding[] Of( OpcEncodingType encodingType, params OpcEncoding[] encodings ) {
			return QueryAllByType( encodings, encodingType );
		}

		/// <summary>
		/// Creates a XML encoding from the specified node identifier.
		/// </summary>
		/// <param name="id">The node identifier to create the encoding from.</param>
		/// <returns>
		/// The XML encoding with the specified node identifier.
		/// </returns>
		public static OpcEncoding Xml( OpcNodeId id ) {
			return new OpcEncoding(
				id: id,
				type: OpcEncodingType.Xml );
		}

		/// <summary>
		/// Creates a XML encoding from the specified node identifier.
		/// </summary>
		/// <param name="id">The node identifier to create the encoding from.</param>
		/// <param name="encodingNamespace">
		/// The namespace which defines the encoding.
		/// </param>
		/// <returns>
		/// The XML encoding with the specified node identifier.
		/// </returns>
		public static OpcEncoding Xml(
				OpcNodeId id,
				OpcNamespace encodingNamespace
			) {
			return new OpcEncoding(
				id: id,
				encodingNamespace: encodingNamespace,
				type: OpcEncodingType.Xml );
		}

		/// <summary>
		/// Returns from the specified encodings the first XML encoding.
		/// </summary>
		/// <param name="encodings">
		/// An array of encodings to query for XML encodings. This can be 
		/// <c>null</c> in which case <c>null</c> is returned.
		/// </param>
		/// <returns>
		/// The first encoding that is a XML encoding. If there is no such element, 
		/// <c>null</c> is returned instead.
		/// </returns>
		public static OpcEncoding Xml( params OpcEncoding[] encodings ) {
			return QueryByType( encodings,OpcEncodingType.Xml);
		}

		private static OpcEncoding QueryByType(
				OpcEncoding[] encodings,
				OpcEncodingType type
		) {
			if (encodings == null) {
				return null;
			}

			// Array order decides: the first non-null entry of the requested type wins.
			for ( int i = 0; i < encodings.Length; i++ ) {
				OpcEncoding encoding = encodings[i];

				if ( encoding != null && encoding.Type == type ){
					return encoding;
				}
			}

			return null;
		}


		private static OpcEncoding[] QueryAllByType(
				OpcEncoding[] encodings,
				OpcEncodingType type
		) {
			if (encodings == null) {
				// A null input yields an empty array, never null, so callers can enumerate the
				// result directly.
				return Array.Empty<OpcEncoding>();
			}

			// Null entries are dropped, and the original order is kept.
			return encodings.Where( a => a != null && a.Type == type ).ToArray();
		}

		/// <summary>
		/// Determines whether the specified <see cref="object"/> is equal to the current instance.
		/// </summary>
		/// <param name="other"><see cref="object"/> to compare to the current instance.</param>
		/// <returns>
		/// 	<c>true</c> if the specified <see cref="object"/> is equal to the current instance, 
		///		otherwise <c>false</c>.
		/// </returns>
		public override bool Equals( Object other ) { 
			return Equals( other as OpcEncoding );
		}

		/// <summary>
		/// Determines whether the specified <see cref="OpcEncoding"/> is
		/// equal to the current instance.
		/// </summary>
		/// <param name="other">
		/// An <see cref="OpcEncoding"/> to compare to the current instance.
		/// </param>
		/// <returns>
		///     <c>true</c> if the specified <see cref="OpcEncoding"/> is
		///     equal to the current instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals( OpcEncoding other ) {
			if ( other == null ) {
				return false;
			}

			// The namespace is not part of equality. Two encodings that differ only in namespace
			// compare equal.
			return this.Type == other.Type && this.id == other.id;
		}

		/// <summary>Serves as a hash function for the current <see cref="object"/>.</summary>
		public override int GetHashCode() {
			// Uses the same two fields as Equals, so equal encodings always hash alike.
			return this.id.GetHashCode() ^ this.Type.GetHashCode();
		}

		/// <summary>
		/// Returns a <see cref="String"/> that represents the current 
		/// <see cref="OpcEncoding"/> with the type of the encoding, its 
		/// <see cref="OpcNodeId"/> and namespace.
		/// </summary>
		/// <returns>
		/// A <see cref="String"/> that represents the current <see cref="OpcEncoding"/> instance.
		/// </returns>
		public override String ToString() {
			string encodingNamespace = null;
			// The namespace is shown only when it is set and its value is non-empty.
			if ( !this.Namespace.IsDefault ) {
				encodingNamespace = this.Namespace.Value;

				if ( string.IsNullOrEmpty( encodingNamespace ) ) {
					encodingNamespace = null;
				}
			}

			// A null or empty id prints as "Binary" or "Binary (ns)". Otherwise the form is
			// "Binary (id)" or "Binary (id, ns)".
			if ( OpcNodeId.IsNullOrEmpty( this.Id ) ) {
				if ( encodingNamespace == null ) {
					return $"{this.Type}";
				} else {
					return $"{this.Type} ({encodingNamespace})";
				}
			} 

			string encodingId = this.Id.ToString(OpcNodeIdFormat.Foundation);

			if ( encodingNamespace == null ) {
				return $"{this.Type} ({encodingId})";
			} else {
				return $"{this.Type} ({encodingId}, {encodingNamespace})";
			}
		}
	}
}
