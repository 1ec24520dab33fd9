/*
 * Exposes the engineering unit, engineering unit range and instrument range of an analog item
 * node, and loads all three together on first use. Each public getter calls EnsurePropertiesRead.
 * That method walks the node's HasProperty children once, matches each child by name and stores
 * the cast values in fields. Later reads return those fields without browsing the children again.
 */
namespace Opc.DaldaNix.Client
{
    using System.Diagnostics;

    public class OpcAnalogItemNodeInfo : OpcVariableNodeInfo
    {
        #region Private Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcEngineeringUnitInfo m_engineeringUnit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcValueRange m_engineeringUnitRange;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcValueRange m_instrumentRange;
        /// <summary>
        /// Set after the children have been scanned, even if none of the three properties was
        /// found. It is never reset, so a missing property stays null for the life of this object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool m_propertiesRead;
        #endregion

        #region Constructors
        internal OpcAnalogItemNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
            : base(context, reference) { }

        internal OpcAnalogItemNodeInfo(OpcNodeInfo owningNode, OpcReferenceDescription reference)
            : base(owningNode, reference) { }
        #endregion

        #region Public Properties
        public OpcEngineeringUnitInfo EngineeringUnit
        {
            get
            {
                this.EnsurePropertiesRead();

                return m_engineeringUnit;
            }
        }

        public OpcValueRange EngineeringUnitRange
        {
            get
            {
                this.EnsurePropertiesRead();

                return m_engineeringUnitRange;
            }
        }

        public OpcValueRange InstrumentRange
        {
            get
            {
                this.EnsurePropertiesRead();

                return m_instrumentRange;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs the scan only while m_propertiesRead is false. For each HasProperty child it reads
        /// the Value attribute and keeps the inner value if it has the expected type.
        /// </summary>
        private void EnsurePropertiesRead()
        {
            if (!m_propertiesRead)
            {
                foreach (var property in this.Children(OpcReferenceType.HasProperty))
                {
                    switch (property.Name.Value)
                    {
                        case "EngineeringUnits":
                            // The null-conditional chain and the as cast leave the field null when
                            // the property has no Value attribute, holds no value, or holds a
                            // value of another type.
                            m_engineeringUnit = property.Attribute(
                                OpcAttribute.Value)?.Value?.Value as OpcEngineeringUnitInfo;
                            break;
                        case "EURange":
                            m_engineeringUnitRange = property.Attribute(
                                OpcAttribute.Value)?.Value?.Value as OpcValueRange;
                            break;
                        case "InstrumentRange":
                            m_instrumentRange = property.Attribute(
                                OpcAttribute.Value)?.Value?.Value as OpcValueRange;
                            break;
                        // Other property names are skipped. Here continue moves to the next child
                        // just as break would.
                        default: continue;
                    }
                }

                // Set only after the loop completes, so an exception during browsing leaves the
                // flag false and the scan runs again on the next getter call.
                m_propertiesRead = true;
            }
        }
        #endregion
    }
}
