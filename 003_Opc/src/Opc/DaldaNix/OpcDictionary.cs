using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents a collection of keys and values. This class provides an extended version
	///     of the <code><see cref="System.Collections.Generic.Dictionary{TKey,TValue}"/></code>
	///     class in conjunction with the <code><see cref="OpcDataType"/></code> model.
	/// </summary>
	/// <typeparam name="TKey">
	///     The type of the keys in the dictionary.
	/// </typeparam>
	/// <typeparam name="TValue">
	///     The type of the values in the dictionary.
	/// </typeparam>
	[OpcDataTypeMembers(OpcMemberOrigins.Field | OpcMemberOrigins.Explicit | OpcMemberOrigins.Private)]
	public sealed class OpcDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		/// <summary>
		/// Serialized together with ValueType so a reader can check that the stored dictionary
		/// matches this TKey/TValue pair before it fills in any entries.
		/// </summary>
		[OpcDataTypeMember("KeyType")]
		private OpcNodeId keyType;

		[OpcDataTypeMember("ValueType")]
		private OpcNodeId valueType;

		[OpcDataTypeMember("KeysLength")]
		private Int32 keysLength;

		/// <summary>
		/// The length attribute ties this array to KeysLength, so PrepareSerialization must set
		/// both fields together or the count written will not match the elements.
		/// </summary>
		[OpcDataTypeMemberLength("KeysLength")]
		[OpcDataTypeMember("Keys")]
		private Object[] keys;

		[OpcDataTypeMember("ValuesLength")]
		private Int32 valuesLength;

		[OpcDataTypeMemberLength("ValuesLength")]
		[OpcDataTypeMember("Values")]
		private Object[] values;

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcDictionary{TKey,TValue}"/> class.
		/// </summary>
		/// <exception cref="ArgumentException">
		///     The type of <typeparamref name="TKey"/> or <typeparamref name="TValue"/> is not a data type which
		///     can be used for OPC UA.
		/// </exception>
		public OpcDictionary()
		{
			// A null node ID means TKey has no OPC UA data type mapping; rejecting it here stops a
			// dictionary from being built that could never be serialized.
			this.keyType = OpcDataTypes.GetNodeId<TKey>();

			if (this.keyType == null)
			{
				var message = "The type of key ('" + TypeHierarchy.GetFriendlyName(typeof(TKey)) + "') is not a data type which can be used for OPC UA.";
				throw new ArgumentException(message);
			}

			this.valueType = OpcDataTypes.GetNodeId<TValue>();

			if (this.valueType == null)
			{
				var message = "The type of value ('" + TypeHierarchy.GetFriendlyName(typeof(TValue)) + "') is not a data type which can be used for OPC UA.";
				throw new ArgumentException(message);
			}
		}

		/// <summary>
		///     Registers the type.
		/// </summary>
		public static void RegisterType()
		{
			// The default data type ID is the friendly generic type name in namespace index 2, so
			// each closed TKey/TValue pair gets its own ID.
			OpcDictionary<TKey, TValue>.RegisterType(new OpcNodeId(TypeHierarchy.GetFriendlyName(typeof(OpcDictionary<TKey, TValue>)), 2));
		}

		/// <summary>
		///     Registers the specified type with the specified data type ID.
		/// </summary>
		/// <param name="dataTypeId">
		///     The node ID of the data type for this custom data type.
		/// </param>
		public static void RegisterType(OpcNodeId dataTypeId)
		{
			Guard.ThrowIfNullDeep(dataTypeId, nameof(dataTypeId), false);

			// Registers both the "Default Binary" and "Default XML" encodings derived from
			// dataTypeId.
			OpcDictionary<TKey, TValue>.RegisterType(dataTypeId, OpcEncoding.All(dataTypeId));
		}

		/// <summary>
		///     Registers the type with the specified data type ID. Optionally you can supply data type encodings.
		/// </summary>
		/// <param name="dataTypeId">
		///     The node ID of the data type for this custom data type.
		/// </param>
		/// <param name="dataTypeEncodings">
		///     An array of <code><see cref="OpcEncoding"/></code> instances specifying data type encodings.
		/// </param>
		public static void RegisterType(OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings)
		{
			Guard.ThrowIfNullDeep(dataTypeId, nameof(dataTypeId), false);
			Guard.ThrowIfNullDeep(dataTypeEncodings, nameof(dataTypeEncodings), true);

			OpcData.RegisterType<OpcDictionary<TKey, TValue>>(dataTypeId, dataTypeEncodings);
		}

		/// <summary>
		/// Runs after the fields are filled in. The type IDs are checked before any entry is added,
		/// so a mismatched payload throws and leaves the dictionary empty.
		/// </summary>
		[OnDeserialized]
		private void CompleteDeserialization()
		{
			var keyType = OpcData.GetType(this.keyType);

			if (keyType != typeof(TKey))
			{
				var message = $"The type '{keyType}' deserialized does not match the type "
						      + "'" + TypeHierarchy.GetFriendlyName(typeof(TKey)) + "' used as type argument for the keys in the dictionary.";
				throw new ArgumentException(message);
			}

			var valueType = OpcData.GetType(this.valueType);

			if (valueType != typeof(TValue))
			{
				var message = $"The type '{valueType}' deserialized does not match the type "
						      + "'" + TypeHierarchy.GetFriendlyName(typeof(TValue)) + "' used as type argument for the values in the dictionary.";
				throw new ArgumentException(message);
			}

			// If either array is missing, no entries are restored and the dictionary stays empty.
			if (this.keys != null && this.values != null)
			{
				var dictionary = this as IDictionary;
				// Extra keys or values beyond the shorter array are silently dropped. For example,
				// 3 keys and 2 values give 2 entries.
				var length = Math.Min(this.keys.Length, this.values.Length);

				for (var index = 0; index < length; index++)
				{
					var key = this.keys[index];

					// A null key or value fails the pattern test and throws, so null entries never
					// make it through a round trip.
					if (!(key is TKey item1))
					{
						var message = $"The key at index = '{index}' is not of the type "
										+ "'" + TypeHierarchy.GetFriendlyName(typeof(TKey)) + "'.";
						throw new ArgumentException(message);
					}

					var value = this.values[index];

					if (!(value is TValue item2))
					{
						var message = $"The value at index = '{index}' is not of the type "
										+ "'" + TypeHierarchy.GetFriendlyName(typeof(TValue)) + "'.";
						throw new ArgumentException(message);
					}

					// Goes through the IDictionary Add, which throws on a duplicate key; a
					// repeated key in the payload aborts deserialization.
					dictionary.Add(item1, item2);
				}
			}
		}

		/// <summary>
		/// The arrays are rebuilt from the live entries on every serialization. Keys and Values
		/// enumerate in the same order, so index i of each array forms one pair.
		/// </summary>
		[OnSerializing]
		private void PrepareSerialization()
		{
			this.keys = this.Keys.Cast<Object>().ToArray();
			this.keysLength = this.keys.Length;
			this.values = this.Values.Cast<Object>().ToArray();
			this.valuesLength = this.values.Length;
		}
	}
}
