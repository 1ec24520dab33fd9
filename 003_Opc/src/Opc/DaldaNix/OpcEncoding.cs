using System;
using System.Linq;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents a data type encoding supported by OPC UA for use in a collection.
	/// </summary>
	public class OpcEncoding : IEquatable<OpcEncoding>
	{
		/// <summary>
		/// The defaults are built lazily without a lock. Two threads may each build one, which is
		/// harmless because the two are equal by Id and Type.
		/// </summary>
		private static volatile OpcEncoding defaultBinary;
		private static volatile OpcEncoding defaultXml;
		private readonly OpcNodeId content;
		private readonly OpcNamespace @namespace;
		private readonly OpcEncodingType type;

		internal OpcEncoding(OpcNodeId id, OpcEncodingType type)
		{
			Guard.ThrowIfNullDeep(id, nameof(id), false);

			this.content = id;
			this.@namespace = id.Namespace;
			this.type = type;
		}

		internal OpcEncoding(OpcNodeId id, OpcNamespace encodingNamespace, OpcEncodingType type)
		{
			Guard.ThrowIfNullDeep(id, nameof(id), false);

			this.content = id;
			// A null encodingNamespace falls back to the namespace of the ID, so Namespace is
			// never left unset by this constructor.
			this.@namespace = encodingNamespace ?? id.Namespace;
			this.type = type;
		}

		#region Public Properties

		/// <summary>
		///     Gets a value specifying the default data encoding for binary encoding.
		/// </summary>
		/// <value>
		///     An instance of <code><see cref="OpcEncoding"/></code> whose <code><see cref="OpcEncoding.Id"/></code> is
		///     <code><see cref="OpcNodeId.Null"/></code> and <code><see cref="OpcEncoding.Type"/></code>
		///     is <code><see cref="OpcEncodingType.Binary"/></code>.
		/// </value>
		/// <seealso cref="DefaultXml"/>
		public static OpcEncoding DefaultBinary => defaultBinary ?? (defaultBinary = new OpcEncoding(OpcNodeId.Null, OpcEncodingType.Binary));

		/// <summary>
		///     Gets a value specifying the default data encoding for XML encoding.
		/// </summary>
		/// <value>
		///     An instance of <code><see cref="OpcEncoding"/></code> whose <code><see cref="OpcEncoding.Id"/></code> is
		///     <code><see cref="OpcNodeId.Null"/></code> and <code><see cref="OpcEncoding.Type"/></code>
		///     is <code><see cref="OpcEncodingType.Xml"/></code>.
		/// </value>
		/// <seealso cref="DefaultBinary"/>
		public static OpcEncoding DefaultXml => defaultXml ?? (defaultXml = new OpcEncoding(OpcNodeId.Null, OpcEncodingType.Xml));

		/// <summary>
		///     Gets the <code><see cref="OpcNodeId"/></code> of the encoding.
		/// </summary>
		/// <value>
		///     The node ID of the encoding.
		/// </value>
		public OpcNodeId Id => this.content;

		/// <summary>
		///     Gets the <code><see cref="OpcNamespace"/></code> giving the namespace of the encoding.
		/// </summary>
		/// <value>
		///     The namespace of the encoding. If this encoding does not define a explicit namespace,
		///     this returns the namespace of the <code>Id</code>.
		/// </value>
		public OpcNamespace Namespace => this.@namespace;

		/// <summary>
		///     Gets the type of the encoding.
		/// </summary>
		/// <value>
		///     One of the <code><see cref="OpcEncodingType"/></code> values indicating the
		///     encoding type.
		/// </value>
		public OpcEncodingType Type => this.type;
		#endregion Public Properties

		#region Operator Overloads

		/// <summary>
		///     Returns a value indicating whether <paramref name="left"/> and
		///     <paramref name="right"/> represent not the same encoding.
		/// </summary>
		/// <param name="left">
		///     The left variable to compare.
		/// </param>
		/// <param name="right">
		///     The right variable to compare.
		/// </param>
		/// <returns>
		///     <code>true</code> if <paramref name="left"/> and <paramref name="right"/>
		///     are not equal; otherwise <code>false</code>.
		/// </returns>
		/// <seealso cref="OpcEncoding.Equals(OpcEncoding)"/>
		public static Boolean operator !=(OpcEncoding left, OpcEncoding right)
		{
			// Delegates to == so that both operators treat null the same way.
			return !(left == right);
		}

		/// <summary>
		///     Returns a value indicating whether <paramref name="left"/> and <paramref name="right"/>
		///     represent the same encoding.
		/// </summary>
		/// <remarks>
		///     The <paramref name="left"/> and <paramref name="right"/> are considered equal if
		///     the <code><see cref="OpcEncoding.Id"/></code> and
		///     <code><see cref="OpcEncoding.Type"/></code> are the same. 
		/// </remarks>
		/// <param name="left">
		///     The left variable to compare.
		/// </param>
		/// <param name="right">
		///     The right variable to compare.
		/// </param>
		/// <returns>
		///     <code>true</code> if <paramref name="left"/> and <paramref name="right"/>
		///     are equal; otherwise <code>false</code>.
		/// </returns>
		/// <seealso cref="OpcEncoding.Equals(OpcEncoding)"/>
		public static Boolean operator ==(OpcEncoding left, OpcEncoding right)
		{
			// The cast to Object forces a reference check; without it this would call the
			// overloaded == and recurse forever.
			if ((Object)left == null)
			{
				return (Object)right == null;
			}

			return left.Equals(right);
		}

		#endregion Operator Overloads

		#region Public Methods

		/// <summary>
		///     Returns an array of <code><see cref="OpcEncoding"/></code> instances with all types of the
		///     supplied <code>id</code>.
		/// </summary>
		/// <param name="id">
		///     The node ID to get full encodings.
		/// </param>
		/// <returns>
		///     An array of <code><see cref="OpcEncoding"/></code> instances with the specified ID and
		///     all available encoding types.
		/// </returns>
		public static OpcEncoding[] All(OpcNodeId id)
		{
			Guard.ThrowIfNullDeep(id, nameof(id), false);

			// The encoding IDs are derived from id under the fixed names "Default Binary" and
			// "Default XML". The binary encoding is always at index 0 and XML at index 1.
			return new OpcEncoding[]
			{
				OpcEncoding.Binary(OpcNodeId.Of((OpcName)"Default Binary", id)),
				OpcEncoding.Xml(OpcNodeId.Of((OpcName)"Default XML", id))
			};
		}

		/// <summary>
		///     Returns an array of <code><see cref="OpcEncoding"/></code> instances with all types of the
		///     supplied <code>id</code>.
		/// </summary>
		/// <param name="id">
		///     The node ID to get full encodings.
		/// </param>
		/// <param name="encodingNamespace">
		///     The namespace that is applied to all encodings.
		/// </param>
		/// <returns>
		///     An array of <code><see cref="OpcEncoding"/></code> instances with the specified ID and
		///     all available encoding types.
		/// </returns>
		public static OpcEncoding[] All(OpcNodeId id, OpcNamespace encodingNamespace)
		{
			Guard.ThrowIfNullDeep(id, nameof(id), false);

			return new OpcEncoding[]
			{
				OpcEncoding.Binary(OpcNodeId.Of((OpcName)"Default Binary", id), encodingNamespace),
				OpcEncoding.Xml(OpcNodeId.Of((OpcName)"Default XML", id), encodingNamespace)
			};
		}

		/// <summary>
		///     Returns an <code><see cref="OpcEncoding"/></code> instance that specifies a data type
		///     encoding with <code>id</code> and is of the <code><see cref="OpcEncodingType.Binary"/></code>
		///     type.
		/// </summary>
		/// <param name="id">
		///     A node ID that specifies the encoding.
		/// </param>
		/// <returns>
		///     An instance of <code><see cref="OpcEncoding"/></code> for <code><see cref="OpcEncodingType.Binary"/></code>.
		/// </returns>
		public static OpcEncoding Binary(OpcNodeId id)
		{
			return new OpcEncoding(id, OpcEncodingType.Binary);
		}

		/// <summary>
		///     Returns an <code><see cref="OpcEncoding"/></code> instance that specifies a data type
		///     encoding with <code>id</code> and is of the <code><see cref="OpcEncodingType.Binary"/></code>
		///     type.
		/// </summary>
		/// <param name="id">
		///     A node ID that specifies the encoding.
		/// </param>
		/// <param name="encodingNamespace">
		///     A namespace that specifies the namespace of <code>id</code>.
		/// </param>
		/// <returns>
		///     An instance of <code><see cref="OpcEncoding"/></code> for <code><see cref="OpcEncodingType.Binary"/></code>.
		/// </returns>
		public static OpcEncoding Binary(OpcNodeId id, OpcNamespace encodingNamespace)
		{
			return new OpcEncoding(id, encodingNamespace, OpcEncodingType.Binary);
		}

		/// <summary>
		///     Gets the first and matching <code><see cref="OpcEncoding"/></code> from the
		///     list <code>encodings</code> that specifies an encoding of the
		///     <code><see cref="OpcEncodingType.Binary"/></code> type.
		/// </summary>
		/// <param name="encodings">
		///     The list of <code><see cref="OpcEncoding"/></code> instances to search in.
		/// </param>
		/// <returns>
		///     The first <code><see cref="OpcEncoding"/></code> of <paramref name="encodings"/>
		///     with the <code><see cref="OpcEncodingType.Binary"/></code> as encoding type.
		/// </returns>
		public static OpcEncoding Binary(params OpcEncoding[] encodings)
		{
			return OpcEncoding.First(encodings, OpcEncodingType.Binary);
		}

		/// <summary>
		///     Returns the default encoding instance for the <code>encodingType</code> type.
		/// </summary>
		/// <param name="encodingType">
		///     The data type.
		/// </param>
		/// <returns>
		///     An instance of <code><see cref="OpcEncoding"/></code> for the default encoding
		///     of the specified <code>encodingType</code> type.
		/// </returns>
		public static OpcEncoding Default(OpcEncodingType encodingType)
		{
			// Any type other than Binary, including values outside the enum, gets the XML default.
			if (encodingType == OpcEncodingType.Binary)
			{
				return OpcEncoding.DefaultBinary;
			}
			else
			{
				return OpcEncoding.DefaultXml;
			}
		}

		/// <summary>
		///     Gets the type specified by the encoding name (e.g. <code>Binary</code> or <code>Xml</code>).
		/// </summary>
		/// <param name="encodingName">
		///     The name specifying the type of the data encoding.
		/// </param>
		/// <returns>
		///     One of the <code><see cref="OpcEncodingType"/></code> values indicating the
		///     type of the supplied `encodingName`. 
		/// </returns>
		public static OpcEncodingType? GetType(String encodingName)
		{
			if (String.IsNullOrEmpty(encodingName))
			{
				return null;
			}
			else if (encodingName.IndexOf(OpcEncodingType.Binary.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
			{
				return OpcEncodingType.Binary;
			}
			else if (encodingName.IndexOf(OpcEncodingType.Xml.ToString(), StringComparison.OrdinalIgnoreCase) != -1)
			{
				return OpcEncodingType.Xml;
			}

			return null;
		}

		/// <summary>
		///     Returns only <code><see cref="OpcEncoding"/></code> instances that match
		///     with the <code>encodingType</code>.
		/// </summary>
		/// <param name="encodingType">
		///     The type of <code><see cref="OpcEncoding"/></code> instances to return.
		/// </param>
		/// <param name="encodings">
		///     The list of <code><see cref="OpcEncoding"/></code> instances to search in.
		/// </param>
		/// <returns>
		///     An array of <code><see cref="OpcEncoding"/></code> instances. If <paramref name="encodings"/>
		///     is null, returns an empty array; otherwise an array with all matching encodings.
		/// </returns>
		public static OpcEncoding[] Of(OpcEncodingType encodingType, params OpcEncoding[] encodings)
		{
			return Where(encodings, encodingType);
		}

		/// <summary>
		///     Returns an <code><see cref="OpcEncoding"/></code> instance that specifies a data type
		///     encoding with <code>id</code> and is of the <code><see cref="OpcEncodingType.Xml"/></code>
		///     type.
		/// </summary>
		/// <param name="id">
		///     A node ID that specifies the encoding.
		/// </param>
		/// <returns>
		///     An instance of <code><see cref="OpcEncoding"/></code> for <code><see cref="OpcEncodingType.Xml"/></code>.
		/// </returns>
		public static OpcEncoding Xml(OpcNodeId id)
		{
			return new OpcEncoding(id, OpcEncodingType.Xml);
		}

		/// <summary>
		///     Returns an <code><see cref="OpcEncoding"/></code> instance that specifies a data type
		///     encoding with <code>id</code> and is of the <code><see cref="OpcEncodingType.Xml"/></code>
		///     type.
		/// </summary>
		/// <param name="id">
		///     A node ID that specifies the encoding.
		/// </param>
		/// <param name="encodingNamespace">
		///     A namespace that specifies the namespace of <code>id</code>.
		/// </param>
		/// <returns>
		///     An instance of <code><see cref="OpcEncoding"/></code> for <code><see cref="OpcEncodingType.Xml"/></code>.
		/// </returns>
		public static OpcEncoding Xml(OpcNodeId id, OpcNamespace encodingNamespace)
		{
			return new OpcEncoding(id, encodingNamespace, OpcEncodingType.Xml);
		}

		/// <summary>
		///     Gets the first and matching <code><see cref="OpcEncoding"/></code> from the
		///     list <code>encodings</code> that specifies an encoding of the
		///     <code><see cref="OpcEncodingType.Xml"/></code> type.
		/// </summary>
		/// <param name="encodings">
		///     The list of <code><see cref="OpcEncoding"/></code> instances to search in.
		/// </param>
		/// <returns>
		///     The first <code><see cref="OpcEncoding"/></code> of <paramref name="encodings"/>
		///     with the <code><see cref="OpcEncodingType.Xml"/></code> as encoding type.
		/// </returns>
		public static OpcEncoding Xml(params OpcEncoding[] encodings)
		{
			return OpcEncoding.First(encodings, OpcEncodingType.Xml);
		}
		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Null array elements are skipped. The result is null when the array is null or has no
		/// element of the requested type.
		/// </summary>
		private static OpcEncoding First(OpcEncoding[] encodings, OpcEncodingType type)
		{
			if (encodings == null)
			{
				return null;
			}

			for (var index = 0; index < encodings.Length; index++)
			{
				var encoding = encodings[index];

				if (encoding == null)
				{
					continue;
				}

				if (encoding.Type == type)
				{
					return encoding;
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike First, this returns an empty array instead of null, and it also drops null
		/// elements.
		/// </summary>
		private static OpcEncoding[] Where(OpcEncoding[] encodings, OpcEncodingType type)
		{
			if (encodings == null)
			{
				return Array.Empty<OpcEncoding>();
			}

			return encodings.Where(p => p != null && p.Type == type).ToArray();
		}
		#endregion Private Methods

		#region Overrides

		/// <inheritdoc/>
		public override Boolean Equals(Object other)
		{
			return this.Equals(other as OpcEncoding);
		}

		/// <inheritdoc/>
		public Boolean Equals(OpcEncoding other)
		{
			if (other == null)
			{
				return false;
			}

			// Namespace is deliberately left out, so two encodings that differ only in namespace
			// compare equal. GetHashCode follows the same rule.
			return this.Type == other.Type && this.Id == other.Id;
		}

		/// <inheritdoc/>
		public override Int32 GetHashCode()
		{
			return this.Id.GetHashCode() ^ this.Type.GetHashCode();
		}

		/// <inheritdoc/>
		public override String ToString()
		{
			var encodingNs = (String)null;

			// A default or empty namespace is treated as absent, so no "(namespace)" suffix is
			// added.
			if (!this.Namespace.IsDefault)
			{
				encodingNs = this.Namespace.Value;

				if (String.IsNullOrEmpty(encodingNs))
				{
					encodingNs = null;
				}
			}

			// The default encodings have a null ID, so they print as just "Binary" or "Xml".
			if (OpcNodeId.IsNullOrEmpty(this.Id))
			{
				if (encodingNs == null)
				{
					return String.Format("{0}", this.Type);
				}
				else
				{
					return String.Format("{0} ({1})", this.Type, encodingNs);
				}
			}
			else
			{
				var encodingId = this.Id.ToString(OpcNodeIdFormat.Foundation);

				if (encodingNs == null)
				{
					return String.Format("{0}-Encoding = [{1}]", this.Type, encodingId);
				}
				else
				{
					return String.Format("{0}-Encoding = [{1}] ({2})", this.Type, encodingId, encodingNs);
				}
			}
		}
		#endregion Overrides
	}
}
