/*
 * A read-only exclusive deviation alarm whose SetpointNodeId is read from the supplied data store
 * under the standard SetpointNode name.
 */
namespace Opc.DaldaNix
{
    public class OpcExclusiveDeviationAlarm : OpcExclusiveLimitAlarm
    {
        [DataStoreConstructor]
        public OpcExclusiveDeviationAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) { }

        public OpcNodeId SetpointNodeId
        {
            get => this.DataStore.Get<OpcNodeId>(Opc.Ua.BrowseNames.SetpointNode);
        }
    }
}
