namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Opc.DaldaNix.Services;

    /// <summary>
    /// Represents the base of all node addition commands supported by the OPC UA server.
    /// </summary>
    [DebuggerDisplay("Add.Node: {Category} as {Name} (Id = {NodeId})")]
    public abstract partial class OpcAddNode : OpcNodeServiceCommand
    {
        #region Private methods for PROPERTIES

        /// <summary>
        /// Root of the property chain: yields nothing, so derived commands add entries by extending
        /// base.GetProperties().
        /// </summary>
        private protected virtual IEnumerable<(String name, OpcAttribute attribute, Object value, Func<OpcNodeId, OpcAddNode> converter)> GetProperties()
        {
            yield break;
        }

        #endregion
    }
}
