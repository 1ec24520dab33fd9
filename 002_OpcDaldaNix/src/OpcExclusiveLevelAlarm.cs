/*
 * An exclusive level alarm view that adds nothing beyond its data-store constructor.
 */
namespace Opc.DaldaNix
{
    public class OpcExclusiveLevelAlarm : OpcExclusiveLimitAlarm
    {
        [DataStoreConstructor]
        public OpcExclusiveLevelAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) { }
    }
}
