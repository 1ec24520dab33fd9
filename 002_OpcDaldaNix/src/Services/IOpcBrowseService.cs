/*
 * Browses nodes from browse commands, optionally within a view, and returns the OPC UA stack's
 * BrowseResultCollection. The four overloads differ only in taking a sequence or a params array
 * and in having a view. MaxNodesPerBrowse is settable; UsedMaxNodesPerBrowse is read-only.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcBrowseService :
        IOpcService<OpcBrowseResponse, OpcBrowseRequest>
    {
        uint? MaxNodesPerBrowse { get; set; }

        uint? UsedMaxNodesPerBrowse { get; }

        [System.CLSCompliant(false)]
        Ua.BrowseResultCollection Browse(
            IEnumerable<OpcBrowseNode> commands);

        [System.CLSCompliant(false)]
        Ua.BrowseResultCollection Browse(
            params OpcBrowseNode[] commands);

        /// <summary>
        /// The view comes before the commands because a params array must be the last parameter.
        /// </summary>
        [System.CLSCompliant(false)]
        Ua.BrowseResultCollection Browse(
            OpcViewDescription view,
            IEnumerable<OpcBrowseNode> commands);

        [System.CLSCompliant(false)]
        Ua.BrowseResultCollection Browse(
            OpcViewDescription view,
            params OpcBrowseNode[] commands);
    }
}
