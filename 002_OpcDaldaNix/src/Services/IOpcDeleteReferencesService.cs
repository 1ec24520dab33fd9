/*
 * Deletes references from command objects, passed as a sequence or a params array, and returns one
 * status collection for the batch.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcDeleteReferencesService :
        IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>
    {
        OpcStatusCollection DeleteReferences(
            IEnumerable<OpcDeleteReference> commands);

        OpcStatusCollection DeleteReferences(
            params OpcDeleteReference[] commands);
    }
}
