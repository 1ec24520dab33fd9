using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Defines a <see cref="Dictionary{TKey, TValue}"/> class with <see cref="OpcNodeId"/> as the dictionary key
    /// and a generic reference as the value.
    /// </summary>
    /// <typeparam name="TValue">
    /// Defines the type of object being used that holds a reference.
    /// </typeparam>
    internal sealed class OpcNodeHistoryDictionary<TValue>
        : Dictionary<OpcNodeId, TValue>
    {
        /// <summary>
        /// Nodes whose history request had a bad status, kept apart from the values. The
        /// constructor copies both dictionaries, so later changes by the caller are not seen, and
        /// null for either throws ArgumentNullException.
        /// </summary>
        private readonly Dictionary<OpcNodeId, Opc.Ua.StatusCode> badStatus;
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryDictionary{TValue}"/> class.
        /// </summary>
        /// <param name="values">Defines a collection of key-value values indicating the results.</param>
        /// <param name="badStatus">Defines a collection of key-value values indicating the requests with bad status.</param>
        public OpcNodeHistoryDictionary(IDictionary<OpcNodeId, TValue> values, IDictionary<OpcNodeId, Opc.Ua.StatusCode> badStatus)
            : base(values) =>
            this.badStatus = new Dictionary<OpcNodeId, Opc.Ua.StatusCode>(badStatus);


        /// <summary>
        /// Tries to obtain the bad status of a node used in a previous history request.
        /// </summary>
        /// <returns>True if node had status was bad; false if node was not requested or had no erroneous status.</returns>
        public bool TryGetBadStatus(OpcNodeId nodeId, out Opc.Ua.StatusCode status) =>
            this.badStatus.TryGetValue(nodeId, out status);
    }
}
