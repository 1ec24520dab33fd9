/*
 * Holds one page of history values keyed by node and offers them as a flat sequence, as a map of
 * each node's first value, or as a copy of the map. The sequences are kept as given and are never
 * evaluated here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Opc.DaldaNix.Client
{
    class OpcNodeHistoryPage<T> : IOpcNodeHistoryPage<T>, IEnumerable<T>
        where T : OpcHistoryValue
    {
        private int index;
        private IDictionary<OpcNodeId, IEnumerable<T>> values;

        public OpcNodeHistoryPage(int index, IDictionary<OpcNodeId, IEnumerable<T>> values)
        {
            values.ThrowIfArgumentNull(nameof(values));
            this.index = index;
            this.values = values;
        }

        public IEnumerable<T> this[OpcNodeId nodeId] => values[nodeId];

        public int Index => index;

        public IDictionary<OpcNodeId, IEnumerable<T>> Values => values;

        public IEnumerator<T> GetEnumerator()
        {
            // The per-node sequences are joined lazily in the dictionary's enumeration order; an
            // empty map gives an empty enumerator.
            IEnumerable<T> _pResult = null;
            foreach (KeyValuePair<OpcNodeId, IEnumerable<T>> item in values)
            {
                if (_pResult == null)
                {
                    _pResult = item.Value;
                }
                else
                {
                    _pResult = _pResult.Concat(item.Value);
                }
            }
            return (_pResult ?? Enumerable.Empty<T>()).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IDictionary<OpcNodeId, T> ToValueDictionary()
        {
            var dic = new Dictionary<OpcNodeId, T>();
            foreach (KeyValuePair<OpcNodeId, IEnumerable<T>> item in values)
            {
                // A node whose sequence is empty maps to default(T).
                dic.Add(item.Key, item.Value.FirstOrDefault());
            }
            return dic;
        }

        public IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary()
        {
            // This is a shallow copy: callers can change the new map without affecting the page,
            // but the value sequences are shared.
            return new Dictionary<OpcNodeId, IEnumerable<T>>(values);
        }
    }
}
