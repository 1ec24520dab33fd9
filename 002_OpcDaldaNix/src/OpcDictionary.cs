using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents strongly typed serializable key/value pairs.
    /// </summary>
    /// <typeparam name="TKey"> The type of keys in the dictionary.</typeparam>
    /// <typeparam name="TValue">The type of values in the dictionary.</typeparam>
    [OpcDataTypeMembers(OpcMemberOrigins.Field | OpcMemberOrigins.Explicit | OpcMemberOrigins.Private)]
    public sealed class OpcDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the OPC data type that represents the
        /// data type of the <c>TKey</c>.
        /// </summary>
        [OpcDataTypeMember("KeyType")]
        private OpcNodeId keyType;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the OPC data type that represents the
        /// data type of the <c>TValue</c>.
        /// </summary>
        [OpcDataTypeMember("ValueType")]
        private OpcNodeId valueType;

        /// <summary>
        /// Length fields are serialized before their arrays so a decoder knows how many elements to
        /// read.
        /// </summary>
        [OpcDataTypeMember("KeysLength")]
        private int keysLength;

        [OpcDataTypeMemberLength("KeysLength")]
        [OpcDataTypeMember("Keys")]
        private object[] keys;

        [OpcDataTypeMember("ValuesLength")]
        private int valuesLength;

        [OpcDataTypeMemberLength("ValuesLength")]
        [OpcDataTypeMember("Values")]
        private object[] values;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDictionary{TKey, TValue}"/> class that is empty.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// <c>TValue</c> is not a OPC data type.
        /// -or-
        /// <c>TKey</c> is not a OPC data type.
        /// </exception>
        public OpcDictionary()
        {
            // Both element types must map to an OPC data type id; otherwise construction fails
            // before anything is stored.
            this.keyType = OpcDataTypes.GetNodeId<TKey>();
            if (this.keyType == null)
            {
                throw new ArgumentException($"The element type '{UaTypeConverter.GetTypeDisplayName(typeof(TKey))}' is not an OPC type.");
            }

            this.valueType = OpcDataTypes.GetNodeId<TValue>();
            if (this.valueType == null)
            {
                throw new ArgumentException($"The element type '{UaTypeConverter.GetTypeDisplayName(typeof(TValue))}' is not an OPC type.");
            }
        }

        /// <summary>
        /// Registers the dictionary type as an OPC data type with an identifier derived from its type name.
        /// </summary>
        public static void RegisterType()
            => OpcDictionary<TKey, TValue>.RegisterType(
                new OpcNodeId(UaTypeConverter.GetTypeDisplayName(typeof(OpcDictionary<TKey, TValue>)), 2)
            );

        /// <summary>
        /// Registers the dictionary type as an OPC data type with the specified identifier.
        /// </summary>
        /// <param name="dataTypeId">
        /// The identifier that uniquely identifies the OPC data type.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dataTypeId"/> is <see langword="null"/>.
        /// </exception>
        public static void RegisterType(OpcNodeId dataTypeId)
        {
            ArgumentGuard.NotNull(dataTypeId, nameof(dataTypeId), false);

            OpcDictionary<TKey, TValue>.RegisterType(dataTypeId, OpcEncoding.All(dataTypeId));
        }

        /// <summary>
        /// Registers the dictionary type as an OPC data type with the specified identifier and encodings.
        /// </summary>
        /// <param name="dataTypeId">
        /// The identifier that uniquely identifies the OPC data type.
        /// </param>
        /// <param name="dataTypeEncodings">
        /// The collection of supported encodings for the specified data type; must not be <see langword="null"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dataTypeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="dataTypeEncodings"/> is <see langword="null"/>.
        /// </exception>
        public static void RegisterType(OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings)
        {
            ArgumentGuard.NotNull(dataTypeId, nameof(dataTypeId), false);
            ArgumentGuard.NotNull(dataTypeEncodings, nameof(dataTypeEncodings), true);

            OpcData.RegisterType<OpcDictionary<TKey, TValue>>(dataTypeId, dataTypeEncodings);
        }

        /// <summary>
        /// After decoding, the stored type ids must resolve to TKey and TValue exactly, otherwise
        /// the payload is rejected.
        /// </summary>
        [OnDeserialized]
        private void CompleteDeserialization()
        {
            {
                var type = OpcData.GetType(this.keyType);
                if (type != typeof(TKey))
                {
                    throw new ArgumentException(
                        $"The element type '{type}' does not match the element type '{UaTypeConverter.GetTypeDisplayName(typeof(TKey))}'."
                    );
                }
            }

            {
                var type = OpcData.GetType(this.valueType);
                if (type != typeof(TValue))
                {
                    throw new ArgumentException(
                        $"The element type '{type}' does not match the element type '{UaTypeConverter.GetTypeDisplayName(typeof(TValue))}'."
                    );
                }
            }

            if (this.keys != null && this.values != null)
            {
                // Pairs are taken up to the shorter array; with 4 keys and 3 values only 3 entries
                // are added.
                for (var i = 0; i < Math.Min(this.keys.Length, this.values.Length); i++)
                {
                    var key = this.keys[i];
                    // A null key or value fails the is check and is rejected like a wrong type.
                    if (!(key is TKey))
                    {
                        throw new ArgumentException(
                            $"The key type at index '{i}' does not match the key type '{UaTypeConverter.GetTypeDisplayName(typeof(TKey))}'."
                        );
                    }

                    var value = this.values[i];
                    if (!(value is TValue))
                    {
                        throw new ArgumentException(
                            $"The value type at index '{i}' does not match the value type '{UaTypeConverter.GetTypeDisplayName(typeof(TValue))}'."
                        );
                    }

                    // Add throws on a duplicate key, so a payload with repeated keys fails
                    // deserialization.
                    this.Add((TKey)key, (TValue)value);
                }
            }
        }

        /// <summary>
        /// Snapshots keys and values into parallel arrays; both come from the same dictionary
        /// enumeration, so index i of keys matches index i of values.
        /// </summary>
        [OnSerializing]
        private void PrepareSerialization()
        {
            this.keys = this.Keys.Cast<object>().ToArray();
            this.keysLength = this.keys.Length;

            this.values = this.Values.Cast<object>().ToArray();
            this.valuesLength = this.values.Length;
        }
    }
}
