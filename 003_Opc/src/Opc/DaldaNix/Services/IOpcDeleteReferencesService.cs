/*
 * Contract for deleting references. Both overloads take commands and return status values.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcDeleteReferencesService :
        IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>
    {
        OpcStatusCollection DeleteReferences(IEnumerable<OpcDeleteReference> commands);

        OpcStatusCollection DeleteReferences(params OpcDeleteReference[] commands);
    }
}
