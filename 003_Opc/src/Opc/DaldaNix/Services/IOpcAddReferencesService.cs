/*
 * Contract for adding references. Both overloads take commands, as a sequence or as a params
 * array, and return status values.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcAddReferencesService :
        IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>
    {
        OpcStatusCollection AddReferences(IEnumerable<OpcAddReference> commands);

        OpcStatusCollection AddReferences(params OpcAddReference[] commands);
    }
}
