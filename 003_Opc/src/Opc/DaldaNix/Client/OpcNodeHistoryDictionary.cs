/*
 * A node-keyed dictionary of history values that also records a bad status code per node, looked
 * up through TryGetBadStatus.
 */
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    internal sealed class OpcNodeHistoryDictionary<TValue> : Dictionary<OpcNodeId, TValue>
    {
        #region Fields

        private readonly Dictionary<OpcNodeId, StatusCode> badStatus;

        #endregion Fields

        #region Constructors and Destructor

        public OpcNodeHistoryDictionary(IDictionary<OpcNodeId, TValue> values, IDictionary<OpcNodeId, StatusCode> badStatus)
            : base(values)
        {
            // Copies badStatus, so later changes to the caller's dictionary do not show up here.
            this.badStatus = new Dictionary<OpcNodeId, StatusCode>(badStatus);
        }

        #endregion Constructors and Destructor

        #region Public Methods

        public bool TryGetBadStatus(OpcNodeId nodeId, out StatusCode status)
        {
            return this.badStatus.TryGetValue(nodeId, out status);
        }

        #endregion Public Methods
    }
}
