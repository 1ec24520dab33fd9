/*
 * Translates paths from commands, passed as a sequence or a params array, into a result
 * collection. MaxPathsPerTranslate is settable; UsedMaxPathsPerTranslate is read-only.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcTranslatePathsService :
        IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>
    {
        uint? MaxPathsPerTranslate { get; set; }

        uint? UsedMaxPathsPerTranslate { get; }

        OpcTranslatePathResultCollection TranslatePaths(
            IEnumerable<OpcTranslatePath> commands);

        OpcTranslatePathResultCollection TranslatePaths(
            params OpcTranslatePath[] commands);
    }
}
