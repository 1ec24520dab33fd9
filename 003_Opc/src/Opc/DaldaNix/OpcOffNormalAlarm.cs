using Android.Runtime;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OffNormal alarm that is defined in the address space.
    /// </summary>
    public class OpcOffNormalAlarm : OpcDiscreteAlarm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcOffNormalAlarm"/>.
        /// </summary>
        /// <param name="dataStore">
        /// The underlying data store.
        /// </param>
        [Preserve]
        public OpcOffNormalAlarm(IOpcReadOnlyNodeDataStore dataStore) : base(dataStore)
        {
        }

        #region Variables

        /// <summary>
        /// Gets the NormalState property of the alarm.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> containing the id of the Normal state
        /// for the alarm or <c>null</c> if not available.
        /// </value>
        public OpcNodeId NormalStateId => this.DataStore.Get<OpcNodeId>("NormalState");

        #endregion Variables

    }
}
