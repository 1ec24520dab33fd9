/*
 * Callback that receives a whole sequence of data change items in one call.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public delegate void OpcDataChangeReceivedCallback(IEnumerable<OpcDataChangeDataSetItem> dataChanges);
}
