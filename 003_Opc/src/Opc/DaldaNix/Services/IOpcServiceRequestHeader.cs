/*
 * Request header with a settable timestamp and a timeout hint.
 */
using System;

namespace Opc.DaldaNix.Services
{
    public interface IOpcServiceRequestHeader
    {
        DateTime Timestamp { get; set; }

        long TimeoutHint { get; set; }
    }
}
