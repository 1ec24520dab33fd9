namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes a condition that can be acknowledged or confirmed.
    /// </summary>
    /// <remarks>
    /// The sole purpose of this class is to provide a parent class for all conditions that
    /// can be acknowledged or confirmed.
    /// </remarks>
    public class OpcAcknowledgeableCondition : OpcCondition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAcknowledgeableCondition"/> class that is based on the data store of
        /// the specified condition node.
        /// </summary>
        /// <param name="dataStore">The data store of the condition node this condition object is based on.
        /// </param>
        [Android.Runtime.Preserve]
        public OpcAcknowledgeableCondition(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
        }

        /// <summary>
        /// Gets a value that indicates whether the notification of the condition has been
        /// acknowledged.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the notification of the condition has been acknowledged; otherwise
        /// <c>false</c>.
        /// </returns>
        /// <value>
        /// <c>true</c> if the notification of the condition has been acknowledged; otherwise
        /// <c>false</c>.
        /// </value>
        public bool IsAcked => this.DataStore.Get<bool>(OpcAttribute.Value, "AckedState", "Id");

        /// <summary>
        /// Gets false if the event needs operator confirmation.
        /// </summary>
        /// <returns>
        /// A <see langword="false"/> if the event needs operator confirmation; otherwise
        /// <see langword="true"/> if this event doesn't need confirmation.
        /// </returns>
        /// <value>
        /// A <see langword="false"/> if the event needs operator confirmation; otherwise
        /// <see langword="true"/> if this event doesn't need confirmation.
        /// </value>
        public bool IsConfirmed => this.DataStore.Get<bool>(OpcAttribute.Value, "ConfirmedState", "Id");
    }
}
