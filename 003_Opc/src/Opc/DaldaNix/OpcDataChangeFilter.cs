/*
 * Wraps a DataChangeFilter for monitored items, exposing its trigger, deadband type and deadband
 * value. The properties read and write the wrapped filter directly, so every change is seen by
 * anyone holding the raw filter.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcDataChangeFilter
        : OpcMonitoringFilter,
          IOpcContainer<DataChangeFilter>
    {
        private readonly DataChangeFilter m_content;

        public OpcDataChangeFilter()
            : this(new DataChangeFilter())
        {
            this.Trigger = OpcDataChangeTrigger.StatusValue;
        }

        /// <summary>
        /// Chains through the parameterless constructor, so the StatusValue default is set first
        /// and then overwritten with trigger.
        /// </summary>
        public OpcDataChangeFilter(OpcDataChangeTrigger trigger)
            : this()
        {
            this.Trigger = trigger;
        }

        internal OpcDataChangeFilter(DataChangeFilter content)
            : base(content)
        {
            this.m_content = content;
        }

        DataChangeFilter IOpcContainer<DataChangeFilter>.Content
        {
            get { return this.m_content; }
        }

        public OpcDeadbandType DeadbandType
        {
            // The stored uint and DataChangeTrigger are converted by plain casts with no range
            // check. Numbers that match no enum member pass through unchanged in both directions.
            get { return (OpcDeadbandType)this.m_content.DeadbandType; }
            set { this.m_content.DeadbandType = (uint)value; }
        }

        public double DeadbandValue
        {
            get { return this.m_content.DeadbandValue; }
            set { this.m_content.DeadbandValue = value; }
        }

        public OpcDataChangeTrigger Trigger
        {
            get { return (OpcDataChangeTrigger)this.m_content.Trigger; }
            set { this.m_content.Trigger = (DataChangeTrigger)value; }
        }
    }
}
