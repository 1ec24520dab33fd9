/*
 * Callback that receives a batch of data change items as one sequence.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public delegate void OpcDataChangeReceivedCallback(
        IEnumerable<OpcDataChangeDataSetItem> dataChanges);
}
