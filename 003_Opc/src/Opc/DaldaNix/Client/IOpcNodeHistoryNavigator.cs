/*
 * Declares paging over history values of type T. Callers read the current page, advance with
 * MoveNextPage, and convert values into per-node dictionaries, either for all pages or for one
 * page index. Close and Dispose release the navigator.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public interface IOpcNodeHistoryNavigator<T> : IDisposable, IEnumerable<T>
        where T : OpcHistoryValue
    {
        IEnumerable<T> this[OpcNodeId nodeId] { get; }

        IOpcNodeHistoryPage<T> CurrentPage { get; }

        void Close();

        bool MoveNextPage();

        IDictionary<OpcNodeId, T> ToValueDictionary();

        /// <summary>
        /// The pageIndex overloads limit the conversion to one page rather than the whole
        /// navigation.
        /// </summary>
        IDictionary<OpcNodeId, T> ToValueDictionary(int pageIndex);

        IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary();

        IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary(int pageIndex);
    }
}
