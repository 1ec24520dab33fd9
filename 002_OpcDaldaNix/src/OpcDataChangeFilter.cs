using System.Xml.Serialization;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Defines a filter used by a <see cref="OpcMonitoredItem"/> to determine
    /// when a data change notification is generated.
    /// </summary>
    public class OpcDataChangeFilter : OpcMonitoringFilter, IOpcContainer<DataChangeFilter>
    {
        private readonly DataChangeFilter content;

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataChangeFilter"/> class.
        /// </summary>
        public OpcDataChangeFilter()
            : this(new DataChangeFilter())
        {
            // The parameterless filter reports on a change of status or value by default. The
            // trigger constructor chains here and then overwrites this.
            Trigger = OpcDataChangeTrigger.StatusValue;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataChangeFilter"/> class.
        /// </summary>
        public OpcDataChangeFilter(OpcDataChangeTrigger trigger)
            : this()
        {
            Trigger = trigger;
        }

        /// <summary>
        /// The wrapped filter is kept by reference, so every property below reads and writes it
        /// directly and holds no copy.
        /// </summary>
        internal OpcDataChangeFilter(DataChangeFilter content)
            : base(content)
        {
            this.content = content;
        }

        /// <summary>
        /// Specifies the criteria used to determine if a data change for a monitored item modelItem.
        /// </summary>
        public OpcDeadbandType DeadbandType
        {
            get => (OpcDeadbandType)this.content.DeadbandType;
            // Stored as the stack's unsigned code, which is why the enum values must match the
            // stack's deadband type numbers.
            set => this.content.DeadbandType = (uint)value;
        }

        /// <summary>
        /// A limit used when evaluating deadband filters.
        /// </summary>
        public double DeadbandValue
        {
            get => this.content.DeadbandValue;
            set => this.content.DeadbandValue = value;
        }

        /// <summary>
        /// Specifies what constitutes a data change for the purposes of reporting
        /// a data change notification.
        /// </summary>
        public OpcDataChangeTrigger Trigger
        {
            get => (OpcDataChangeTrigger)this.content.Trigger;
            // A plain cast between the enums, so both must keep the same numeric values.
            set => this.content.Trigger = (DataChangeTrigger)value;
        }

        DataChangeFilter IOpcContainer<DataChangeFilter>.Content => this.content;
    }
}
