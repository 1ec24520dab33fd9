using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about an event.
    /// </summary>
    public class OpcCondition : OpcEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCondition"/> class.
        /// </summary>
        /// <param name="dataStore">
        ///   The read-only data store that contains the event field values.
        /// </param>
        [DataStoreConstructor]
        public OpcCondition(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
        }
        /// <summary>
        /// Gets the unique identifier of the condition branch.
        /// </summary>
        public OpcNodeId BranchId => DataStore.Get<OpcNodeId>(StringTable.a(415042006));
        /// <summary>
        /// Gets the unique identifier of the user that has acknowledged the condition event.
        /// </summary>
        public String ClientUserId => DataStore.Get<String>(StringTable.a(414997986));
        /// <summary>
        /// Gets the comment that has been entered when the condition event has been acknowledged or confirmed.
        /// </summary>
        public OpcText Comment => DataStore.Get<OpcText>(StringTable.a(415004031));
        /// <summary>
        /// Gets the unique identifier of the condition class.
        /// </summary>
        public OpcNodeId ConditionClassId => DataStore.Get<OpcNodeId>(StringTable.a(415048528));
        /// <summary>
        /// Gets the name of the condition class.
        /// </summary>
        public OpcText ConditionClassName => DataStore.Get<OpcText>(StringTable.a(415048571));
        /// <summary>
        /// Gets the name of the condition.
        /// </summary>
        public String ConditionName => DataStore.Get<String>(StringTable.a(415048457));
        /// <summary>
        /// Gets a value indicating whether the condition is enabled.
        /// </summary>
        public Boolean IsEnabled => DataStore.Get<Boolean>(OpcAttribute.Value, new[] { (OpcName)StringTable.a(415048395), (OpcName)StringTable.a(415048424) });
        /// <summary>
        /// Gets a value indicating whether the condition event is retained.
        /// </summary>
        public Boolean IsRetained => DataStore.Get<Boolean>(StringTable.a(415048414));
        /// <summary>
        /// Gets the severity of the condition.
        /// </summary>
        public OpcEventSeverity LastSeverity => (OpcEventSeverity)DataStore.Get<UInt16>(StringTable.a(415041985));
        /// <summary>
        /// Gets the quality of the condition.
        /// </summary>
        public OpcStatus Quality => DataStore.Get<OpcStatus>(StringTable.a(415048509));
    }
}
