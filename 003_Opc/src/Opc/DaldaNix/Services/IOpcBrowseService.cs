/*
 * Contract for browsing nodes, with or without a view description. Each form takes the commands as
 * a sequence or as a params array.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcBrowseService :
        IOpcService<OpcBrowseResponse, OpcBrowseRequest>
    {
        /// <summary>
        /// Nullable and settable, so null can be told apart from any explicit limit.
        /// </summary>
        uint? MaxNodesPerBrowse { get; set; }

        /// <summary>
        /// Read-only, and kept apart from the settable MaxNodesPerBrowse.
        /// </summary>
        uint? UsedMaxNodesPerBrowse { get; }

        [CLSCompliant(false)]
        Opc.Ua.BrowseResultCollection Browse(IEnumerable<OpcBrowseNode> commands);

        [CLSCompliant(false)]
        Opc.Ua.BrowseResultCollection Browse(params OpcBrowseNode[] commands);

        /// <summary>
        /// These overloads add an OpcViewDescription that the other two overloads do not take.
        /// </summary>
        [CLSCompliant(false)]
        Opc.Ua.BrowseResultCollection Browse(OpcViewDescription view, IEnumerable<OpcBrowseNode> commands);

        [CLSCompliant(false)]
        Opc.Ua.BrowseResultCollection Browse(OpcViewDescription view, params OpcBrowseNode[] commands);
    }
}
