using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides an alarm that represents a discrete condition and notifies 
    /// if that value moves away from a certain state.
    /// </summary>
    /// <remarks>
    /// The <see cref="OpcOffNormalAlarm"/> contains a mandatory property 
    /// called <see cref="OpcOffNormalAlarm.NormalStateId"/> to specify 
    /// the normal state.
    /// </remarks>
    public class OpcOffNormalAlarm : OpcDiscreteAlarm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcOffNormalAlarm"/> class.
        /// </summary>
        /// 
        /// <param name="dataStore">
        /// The data store of the node.
        /// </param>
        [DataStoreConstructor]
        public OpcOffNormalAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        { }

        /// <summary>
        /// Gets the unique identifier of the normal state.
        /// </summary>
        /// 
        /// <returns>
        /// The unique identifier of the normal state; 
        /// or <c>null</c> if the identifier is not available or <c>null</c>.
        /// </returns>
        public OpcNodeId NormalStateId => DataStore.Get<OpcNodeId>(StringTable.Lookup(415215159));
    }
}
