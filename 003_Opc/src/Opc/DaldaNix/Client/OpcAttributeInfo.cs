/*
 * Describes one node attribute by its numeric identifier, optionally with a value. It derives the
 * data type, data type id, browse name, value rank and write access mask from the Opc.Ua
 * Attributes lookups. The first four are looked up on first read and cached in nullable or
 * reference fields. The write access mask is looked up again on every read.
 */
namespace Opc.DaldaNix.Client
{
    using System.Diagnostics;
    using Opc.Ua;

    [DebuggerDisplay("Identifier = {Identifier}, Name = {Name}")]
    public class OpcAttributeInfo
    {
        #region Private Fields
        private readonly int m_identifier;
        /// <summary>
        /// Nullable so that "not yet looked up" stays distinct from every enum value, including
        /// zero.
        /// </summary>
        private OpcDataType? m_dataType;
        private OpcNodeId m_dataTypeId;
        private string m_name;
        private int? m_valueRank;
        private readonly OpcValue m_value;
        #endregion

        #region Constructors
        /// <summary>
        /// Without a value, the attribute holds an OpcValue wrapping a null DataValue, so Value
        /// itself returns an object rather than null.
        /// </summary>
        internal OpcAttributeInfo(int identifier) : this(identifier, new OpcValue((DataValue)null)) { }

        internal OpcAttributeInfo(int identifier, OpcValue value)
        {
            m_identifier = identifier;
            m_value = value;
        }
        #endregion

        #region Public Properties
        public OpcDataType DataType
        {
            get
            {
                if (!m_dataType.HasValue)
                {
                    // The identifier is cast to uint for the stack's lookup, and the result is
                    // cast to OpcDataType. It is cached, so the lookup runs once per instance.
                    m_dataType = (OpcDataType)Attributes.GetBuiltInType((uint)m_identifier);
                }
                return m_dataType.Value;
            }
        }

        public OpcNodeId DataTypeId
        {
            get
            {
                if (m_dataTypeId == null)
                {
                    m_dataTypeId = (OpcNodeId)Attributes.GetDataTypeId((uint)m_identifier);
                }
                return m_dataTypeId;
            }
        }

        public OpcAttribute Identifier => (OpcAttribute)m_identifier;

        public string Name
        {
            get
            {
                if (m_name == null)
                {
                    m_name = Attributes.GetBrowseName((uint)m_identifier);
                }
                return m_name;
            }
        }

        public OpcValue Value => m_value;

        public int ValueRank
        {
            get
            {
                if (!m_valueRank.HasValue)
                {
                    m_valueRank = Attributes.GetValueRank((uint)m_identifier);
                }
                return m_valueRank.Value;
            }
        }

        /// <summary>
        /// Not cached: the mask is fetched from the stack and cast to OpcAttributeWriteAccess each
        /// time the property is read.
        /// </summary>
        public OpcAttributeWriteAccess WriteAccess =>
            (OpcAttributeWriteAccess)Attributes.GetMask((uint)m_identifier);
        #endregion
    }
}
