/*
 * Contract for translating paths, with a nullable limit on paths per translate. Both overloads
 * return a result collection.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcTranslatePathsService :
        IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>
    {
        uint? MaxPathsPerTranslate { get; set; }

        /// <summary>
        /// Read-only, and kept apart from the settable MaxPathsPerTranslate.
        /// </summary>
        uint? UsedMaxPathsPerTranslate { get; }

        OpcTranslatePathResultCollection TranslatePaths(IEnumerable<OpcTranslatePath> commands);

        OpcTranslatePathResultCollection TranslatePaths(params OpcTranslatePath[] commands);
    }
}
