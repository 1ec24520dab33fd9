/*
 * Contract for a provider that keeps and serves the value history of the variable node given by
 * Node. Each modifying member takes the request context and modification info and returns a status
 * collection. ReadHistory instead takes an optional start and end time plus options, and returns
 * history values.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    public interface IOpcNodeHistoryProvider
    {
        /// <summary>
        /// Gets the node that is associated with the provider.
        /// </summary>
        OpcVariableNode Node { get; }

        OpcStatusCollection CreateHistory(
            OpcContext context,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values);

        OpcStatusCollection DeleteHistory(
            OpcContext context,
            OpcHistoryModificationInfo modificationInfo,
            IEnumerable<DateTime> times);

        /// <summary>
        /// The three DeleteHistory overloads select entries by explicit times, by given values, or
        /// by a start/end range in which either bound may be null.
        /// </summary>
        OpcStatusCollection DeleteHistory(
            OpcContext context,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values);

        OpcStatusCollection DeleteHistory(
            OpcContext context,
            OpcHistoryModificationInfo modificationInfo,
            DateTime? startTime,
            DateTime? endTime,
            OpcDeleteHistoryOptions options);

        IEnumerable<OpcHistoryValue> ReadHistory(
            OpcContext context,
            DateTime? startTime,
            DateTime? endTime,
            OpcReadHistoryOptions options);

        OpcStatusCollection ReplaceHistory(
            OpcContext context,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values);

        OpcStatusCollection UpdateHistory(
            OpcContext context,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values);
    }
}
