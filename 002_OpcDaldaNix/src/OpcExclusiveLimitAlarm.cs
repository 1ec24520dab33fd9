/*
 * An exclusive limit alarm view, built from a read-only node data store passed straight to
 * OpcLimitAlarm.
 */
namespace Opc.DaldaNix
{
    public class OpcExclusiveLimitAlarm : OpcLimitAlarm
    {
        [DataStoreConstructor]
        public OpcExclusiveLimitAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) { }
    }
}
