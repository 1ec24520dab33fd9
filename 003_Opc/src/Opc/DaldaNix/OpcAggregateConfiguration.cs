using OPC = Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the OPC UA Aggregate Configuration content class
    /// </summary>
    public class OpcAggregateConfiguration :
        IOpcContainer<OPC::AggregateConfiguration>, IOpcContainer
    {
        /// <summary>
        /// Every property reads and writes this object directly, so changes show up in the stack
        /// configuration it wraps.
        /// </summary>
        private readonly OPC.AggregateConfiguration _content;

        internal OpcAggregateConfiguration(OPC.AggregateConfiguration content)
        {
            // A null content is rejected here, so the property accessors can assume it is present.
            ArgumentChecker.ThrowIfNull(content, "content", false);

            _content = content;
        }

        OPC::AggregateConfiguration IOpcContainer<OPC::AggregateConfiguration>.Content =>
            _content;

        object IOpcContainer.Content =>
            _content;

        /// <summary>
        /// Gets or sets the percent data bad.
        /// </summary>
        /// <value>
        /// The percent data bad.
        /// </value>
        public byte PercentDataBad
        {
            // Stored as a byte, so the value is limited to 0 to 255; the range is not checked
            // here.
            get => _content.PercentDataBad;
            set => _content.PercentDataBad = value;
        }

        /// <summary>
        /// Gets or sets the percent data good.
        /// </summary>
        /// <value>
        /// The percent data good.
        /// </value>
        public byte PercentDataGood
        {
            get => _content.PercentDataGood;
            set => _content.PercentDataGood = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether TreatUncertainAsBad
        /// </summary>
        /// <value>
        /// <c>true</c> if [treat uncertain as bad]; otherwise, <c>false</c>.
        /// </value>
        public bool TreatUncertainAsBad
        {
            get => _content.TreatUncertainAsBad;
            set => _content.TreatUncertainAsBad = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use UseServerCapabilitiesDefaults
        /// </summary>
        /// <value>
        /// <c>true</c> if [use server capabilities defaults]; otherwise, <c>false</c>.
        /// </value>
        public bool UseServerCapabilitiesDefaults
        {
            get => _content.UseServerCapabilitiesDefaults;
            set => _content.UseServerCapabilitiesDefaults = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use UseSlopedExtrapolation
        /// </summary>
        /// <value>
        /// <c>true</c> if [use sloped extrapolation]; otherwise, <c>false</c>.
        /// </value>
        public bool UseSlopedExtrapolation
        {
            get => _content.UseSlopedExtrapolation;
            set => _content.UseSlopedExtrapolation = value;
        }
    }
}
