/*
 * Continues browsing from byte-array continuation points and returns the OPC UA stack's
 * BrowseResultCollection. The params overload takes the points as a jagged byte array.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcBrowseNextService :
        IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>
    {
        [System.CLSCompliant(false)]
        Ua.BrowseResultCollection BrowseNext(
            IEnumerable<byte[]> continuationPoints);

        [System.CLSCompliant(false)]
        Ua.BrowseResultCollection BrowseNext(
            params byte[][] continuationPoints);
    }
}
