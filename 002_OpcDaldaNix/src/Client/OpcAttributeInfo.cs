using System.Diagnostics;
using Opc.Ua;
using UaAttributes = Opc.Ua.Attributes;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an attribute of an OPC node, including the attribute's value(s),
    ///  status and timestamp.
    /// </summary>
    [DebuggerDisplay("Identifier = {Identifier}, Name = {Name}")]
    public class OpcAttributeInfo
    {
        /// <summary>
        /// Only the attribute identifier is stored; the data type, data type id, name and value
        /// rank are looked up from it in the stack tables the first time each is read.
        /// </summary>
        private readonly int _identifier;
        private OpcDataType? _dataType;
        private OpcNodeId _dataTypeId;
        private string _name;
        private int? _valueRank;
        private readonly OpcValue _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeInfo"/> class.
        /// </summary>
        internal OpcAttributeInfo(int identifier)
            : this(identifier, new OpcValue(null))
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeInfo"/> class.
        /// </summary>
        internal OpcAttributeInfo(int identifier, OpcValue value)
        {
            _identifier = identifier;
            _value = value;
        }

        /// <summary>
        /// Gets the native data type of the attribute.
        /// </summary>
        public OpcDataType DataType
        {
            get
            {
                if (!_dataType.HasValue)
                {
                    // The built-in type id is cast directly, which assumes OpcDataType mirrors the
                    // stack's BuiltInType numbering.
                    _dataType = (OpcDataType)UaAttributes.GetBuiltInType((uint)_identifier);
                }

                return _dataType.Value;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> for the native data type of the attribute.
        /// </summary>
        public OpcNodeId DataTypeId
        {
            get
            {
                if (_dataTypeId == null)
                {
                    _dataTypeId = UaAttributes.GetDataTypeId((uint)_identifier);
                }

                return _dataTypeId;
            }
        }

        /// <summary>
        /// Gets the identifier of the attribute information.
        /// </summary>
        public OpcAttribute Identifier => (OpcAttribute)_identifier;

        /// <summary>
        /// Gets the browse name of the attribute.
        /// </summary>
        public string Name
        {
            get
            {
                if (_name == null)
                {
                    _name = UaAttributes.GetBrowseName((uint)_identifier);
                }

                return _name;
            }
        }

        /// <summary>
        /// Gets the value of the attribute including timestamp and read
        /// error of the operation that read the attribute.
        /// </summary>
        public OpcValue Value => _value;

        /// <summary>
        /// Gets the value rank of the attribute value.
        /// </summary>
        public int ValueRank
        {
            get
            {
                if (!_valueRank.HasValue)
                {
                    _valueRank = UaAttributes.GetValueRank((uint)_identifier);
                }

                return _valueRank.Value;
            }
        }

        /// <summary>
        /// Gets the write accessibility rights of the attribute.
        /// </summary>
        public OpcAttributeWriteAccess WriteAccess => (OpcAttributeWriteAccess)UaAttributes.GetMask((uint)_identifier);
    }
}
