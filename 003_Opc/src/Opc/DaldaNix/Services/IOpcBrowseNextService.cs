/*
 * Contract for continuing browses from continuation points, each a byte array. Results use the
 * Opc.Ua BrowseResultCollection type.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcBrowseNextService :
        IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>
    {
        [CLSCompliant(false)]
        Opc.Ua.BrowseResultCollection BrowseNext(IEnumerable<byte[]> continuationPoints);

        [CLSCompliant(false)]
        Opc.Ua.BrowseResultCollection BrowseNext(params byte[][] continuationPoints);
    }
}
