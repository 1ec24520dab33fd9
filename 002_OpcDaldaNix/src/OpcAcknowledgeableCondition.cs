using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>Provides an object that represents an alarm condition or alarm with an operator accessible confirmation state.</summary>
    public class OpcAcknowledgeableCondition : OpcCondition
    {
        /// <summary>Initializes a new instance of the <see cref="OpcAcknowledgeableCondition" /> class.</summary>
        /// <param name="dataStore">The data store used to set and get the local values of the node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataStore" /> is <c>null</c>.</exception>
        [DataStoreConstructor]
        public OpcAcknowledgeableCondition(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        { }

        /// <summary>Determines whether this instance is acknowledged.</summary>
        /// <returns><c>true</c> if the condition has been acknowledged; otherwise, <c>false</c>.</returns>
        public bool IsAcked
        {
            // Reads the Id child of the AckedState variable from the local data store.
            get => DataStore.Get<bool>(OpcAttribute.Value, new OpcName[] { (OpcName)BrowseNames.AckedState, (OpcName)BrowseNames.Id });
        }
        /// <summary>Determines whether this instance is confirmed.</summary>
        /// <returns><c>true</c> if the condition has been confirmed; otherwise, <c>false</c>.</returns>
        public bool IsConfirmed
        {
            // Same pattern as IsAcked, reading the Id of ConfirmedState.
            get => DataStore.Get<bool>(OpcAttribute.Value, new OpcName[] { (OpcName)BrowseNames.ConfirmedState, (OpcName)BrowseNames.Id });
        }
    }
}
