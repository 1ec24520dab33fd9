/*
 * Callback that receives a whole sequence of event items in one call.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public delegate void OpcEventReceivedCallback(IEnumerable<OpcEventDataSetItem> events);
}
