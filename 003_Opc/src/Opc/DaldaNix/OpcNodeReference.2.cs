using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a reference to an OPC UA node on an OPC UA server.
    /// </summary>
    /// <remarks>
    ///     Instances of <see cref="OpcNodeReference" /> are commonly used by <see cref="OpcClient.BrowseNode(string, OpcBrowseFilter)" />
    ///     in order to enumerate the <see cref="OpcReferenceDescription.TargetNode" /> nodes of all matched references for
    ///     <see cref="OpcReferenceDescription" /> instances that are returned by
    ///     <see cref="OpcClient.Browse(string, OpcBrowseScope, string, OpcBrowseFilter)"/>.
    /// </remarks>
    public class OpcNodeReference : IOpcNodeReferenceAware
    {
        #region IOpcNodeReferenceAware Members

        /// <summary>
        ///     Gets an enumeration of <see cref="OpcNodeReference" /> instances that contains
        ///     only this <see cref="OpcNodeReference" /> instance.
        /// </summary>
        /// <returns>
        ///     A new enumeration of <see cref="OpcNodeReference" /> objects that contain the current
        ///     <see cref="OpcNodeReference" /> instance.
        /// </returns>
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.EnumerateNodeReferences()
        {
            // A single reference lists just itself, so it can be used anywhere a set of references
            // is expected.
            yield return this;
        }

        /// <summary>
        ///     Validates the specified <paramref name="nodeId" /> and gets an empty enumeration of
        ///     <see cref="OpcNodeReference" /> instances.
        /// </summary>
        /// <returns>
        ///     An empty enumeration of <see cref="OpcNodeReference" /> objects.
        /// </returns>
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.EnumerateNodeReferences(OpcNodeId nodeId)
        {
            // Iterator method: the null check runs on the first MoveNext, not when this is called.
            Guard.ThrowIfNullDeep(nodeId, "nodeId", false);

            yield break;
        }

        /// <summary>
        ///     Validates the specified <paramref name="node" /> and gets an empty enumeration of
        ///     <see cref="OpcNodeReference" /> instances.
        /// </summary>
        /// <returns>
        ///     An empty enumeration of <see cref="OpcNodeReference" /> objects.
        /// </returns>
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.EnumerateNodeReferences(OpcNode node)
        {
            // As with the node id overload, validation is deferred until enumeration starts and
            // the result is always empty.
            Guard.ThrowIfNullDeep(node, "node", false);

            yield break;
        }

        #endregion
    }
}
