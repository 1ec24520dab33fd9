/*
 * Callback that receives a batch of event items as one sequence.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public delegate void OpcEventReceivedCallback(
        IEnumerable<OpcEventDataSetItem> events);
}
