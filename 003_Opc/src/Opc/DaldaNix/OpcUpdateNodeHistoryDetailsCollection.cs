/*
 * Ordered list of history update descriptions of any subclass.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    public class OpcUpdateNodeHistoryDetailsCollection : Collection<OpcUpdateNodeHistoryDetails>
    {
        public OpcUpdateNodeHistoryDetailsCollection()
        {
        }

        /// <summary>
        /// Collection&lt;T&gt; wraps the given list without copying, so changes show through both.
        /// </summary>
        public OpcUpdateNodeHistoryDetailsCollection(IList<OpcUpdateNodeHistoryDetails> list)
            : base(list)
        {
        }
    }
}
