// Stand-in of the OPC UA stack, written from the callers in this project.
namespace Opc.Ua.Server
{
    public partial class AggregateManager
    {
        /// <summary>The aggregate configuration the server uses by default (the defaults of the specification).</summary>
        public AggregateConfiguration GetDefaultConfiguration(NodeId variableId)
        {
            return new AggregateConfiguration {
                UseServerCapabilitiesDefaults = false,
                TreatUncertainAsBad = true,
                PercentDataBad = 100,
                PercentDataGood = 100,
                UseSlopedExtrapolation = false
            };
        }
    }
}
