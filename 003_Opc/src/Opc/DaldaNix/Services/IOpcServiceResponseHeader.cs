/*
 * Response header with a settable result and timestamp.
 */
using System;

namespace Opc.DaldaNix.Services
{
    public interface IOpcServiceResponseHeader
    {
        OpcResult Result { get; set; }

        DateTime Timestamp { get; set; }
    }
}
