/*
 * Adds references from command objects, passed as a sequence or a params array, and returns one
 * status collection for the batch.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcAddReferencesService :
        IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>
    {
        OpcStatusCollection AddReferences(
            IEnumerable<OpcAddReference> commands);

        OpcStatusCollection AddReferences(
            params OpcAddReference[] commands);
    }
}
