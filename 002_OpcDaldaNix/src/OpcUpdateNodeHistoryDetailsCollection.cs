/*
 * Plain collection of history update details; per Collection<T>, the list constructor wraps the
 * given list rather than copying it.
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

        public OpcUpdateNodeHistoryDetailsCollection(IList<OpcUpdateNodeHistoryDetails> list)
            : base(list)
        {
        }
    }
}
