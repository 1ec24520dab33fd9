/*
 * Serves history reads for a node in three ways: raw or modified values over a time range, values
 * at requested instants, and aggregated values per interval. Each way fetches the stored values
 * through this.Q with the start and end times, turns a null result into BadNotSupported, and
 * copies the values into an array before walking it. Results are produced lazily, so the fetch and
 * that exception happen only once the caller starts enumerating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Server;

internal sealed partial class HistoryNodeManager : Opc.Ua.Server.CustomNodeManager2, IOpcNamespaceResolver {

    private IEnumerable<OpcHistoryValue> ReadRawHistory(ISystemContext context, ReadRawModifiedDetails details, NodeId nodeId, NumericRange indexRange) {

        // Bounds apply only to raw reads; a modified read never returns them.
        bool returnBounds = !details.IsReadModified && details.ReturnBounds;
        // A count limit applies only when one end of the range is unspecified (DateTime.MinValue);
        // with both ends given, NumValuesPerNode is ignored.
        bool limitCount = details.StartTime == DateTime.MinValue || details.EndTime == DateTime.MinValue;
        // The walk runs backward when no start is given or the end comes before the start, e.g.
        // start 10:00 and end 09:00.
        bool backward = details.StartTime == DateTime.MinValue
                || (details.EndTime != DateTime.MinValue && details.EndTime < details.StartTime);

        if (details.IsReadModified) {
            new OpcReadNodeHistoryModifiedDetails(details);
        }
        else {
            new OpcReadNodeHistoryRawDetails(details);
        }

        var options = OpcReadHistoryOptions.None;

        if (details.IsReadModified) {
            options |= OpcReadHistoryOptions.Modified;
        }

        var history = this.Q(NodeIdHelper.Q(nodeId), details.StartTime, details.EndTime, options);

        if (history == null) {
            throw new ServiceResultException(StatusCodes.BadNotSupported);
        }

        OpcHistoryValue[] values = history.ToArray();

        int count = 0;
        // -1 means no bound has been found yet; a bound that stays -1 later becomes a null value
        // with BadBoundNotFound.
        int startBoundIndex = -1;
        int endBoundIndex = -1;

        // Walks from the last element when backward, otherwise from the first.
        for (int index = backward ? values.Length - 1 : 0; index >= 0 && index < values.Length; index += backward ? -1 : 1) {

            DateTime timestamp = values[index].Timestamp;

            // Start-bound tracking runs only before any value is emitted. Going forward, each
            // value at or before StartTime becomes the candidate bound, and values strictly before
            // it are skipped; e.g. start 10:00 with values 09:58, 09:59, 10:01 skips both early
            // ones and leaves startBoundIndex at 09:59.
            if (count == 0) {

                if (backward) {

                    // Going backward, the candidate is a value at or after StartTime, or at or
                    // after EndTime when no start is given; it is skipped only when strictly later
                    // than StartTime.
                    if ((details.StartTime != DateTime.MinValue && timestamp >= details.StartTime)
                            || (details.StartTime == DateTime.MinValue && timestamp >= details.EndTime)) {

                        startBoundIndex = index;

                        if (timestamp > details.StartTime) {
                            continue;
                        }

                    }

                }
                else if (timestamp <= details.StartTime) {

                    startBoundIndex = index;

                    if (timestamp < details.StartTime) {
                        continue;
                    }

                }

            }

            // The walk stops once count reaches NumValuesPerNode.
            if (limitCount && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= count) {
                break;
            }

            // Going forward, the first value at or after EndTime ends the walk and becomes the end
            // bound without being emitted here. Going backward with a start given, the walk ends
            // at the first value at or before EndTime.
            if (details.EndTime != DateTime.MinValue && (timestamp >= details.EndTime || (backward && details.StartTime != DateTime.MinValue))) {

                if (backward) {

                    if (timestamp <= details.EndTime) {
                        endBoundIndex = index;
                        break;
                    }

                }
                else {
                    endBoundIndex = index;
                    break;
                }

            }

            // Before the first real value, a requested start bound is emitted unless it is that
            // same value; with no stored bound, a null BadBoundNotFound value stamped at StartTime
            // is sent instead. It counts toward the limit.
            if (returnBounds && count == 0 && startBoundIndex != index && details.StartTime != DateTime.MinValue) {

                if (startBoundIndex == -1) {
                    yield return new OpcHistoryValue(new DataValue(Variant.Null, StatusCodes.BadBoundNotFound, details.StartTime, details.StartTime));
                }
                else {
                    OpcHistoryValue bound = values[startBoundIndex];
                    // Every stored value that is emitted first passes through this.Q with the
                    // context and index range.
                    this.Q(context, indexRange, bound);

                    yield return bound;
                }

                count++;

                if (limitCount && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= count) {
                    break;
                }

            }

            OpcHistoryValue value = values[index];
            this.Q(context, indexRange, value);

            yield return value;
            count++;

        }

        // After the walk, if nothing was emitted, the start bound goes out first; then comes the
        // end bound, or a BadBoundNotFound value at EndTime, unless the count limit is already
        // reached.
        if (returnBounds && details.EndTime != DateTime.MinValue) {

            if (count == 0) {

                if (startBoundIndex == -1) {
                    yield return new OpcHistoryValue(new DataValue(Variant.Null, StatusCodes.BadBoundNotFound, details.StartTime, details.StartTime));
                }
                else {
                    OpcHistoryValue bound = values[startBoundIndex];
                    this.Q(context, indexRange, bound);

                    yield return bound;
                }

                count++;

            }

            if (limitCount && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= count) {
                yield break;
            }

            if (endBoundIndex == -1) {
                yield return new OpcHistoryValue(new DataValue(Variant.Null, StatusCodes.BadBoundNotFound, details.EndTime, details.EndTime));
            }
            else {
                OpcHistoryValue bound = values[endBoundIndex];
                this.Q(context, indexRange, bound);

                yield return bound;
            }

        }

    }

    private IEnumerable<OpcHistoryValue> ReadAtTimeHistory(ReadAtTimeDetails details, NodeId nodeId) {

        var atTimeDetails = new OpcReadNodeHistoryAtTimeDetails(details);
        var history = this.Q(NodeIdHelper.Q(nodeId), atTimeDetails.StartTime, atTimeDetails.EndTime, OpcReadHistoryOptions.None);

        if (history == null) {
            throw new ServiceResultException(StatusCodes.BadNotSupported);
        }

        OpcHistoryValue[] values = history.ToArray();

        for (int index = 0; index < details.ReqTimes.Count; index++) {

            DateTime time = details.ReqTimes[index];

            bool firstIsUncertain;
            int first = this.Q(values, time, !details.UseSimpleBounds, out firstIsUncertain);

            // An index of -1 means no usable value was found for this time, so a null BadNoData
            // value at the requested time is returned.
            if (first == -1) {
                yield return new OpcHistoryValue((object)null, time, OpcStatusCode.BadNoData);
                continue;
            }

            // An exact timestamp match returns the stored value unchanged, with no interpolation.
            if (values[first].Timestamp == time) {
                yield return values[first];
                continue;
            }

            DataValue firstValue = (DataValue)(OpcValue)values[first];

            bool secondIsUncertain;
            int second = this.Q(values, first, !details.UseSimpleBounds, out secondIsUncertain);

            // With only one usable value, it is held flat at the requested time; an uncertain flag
            // downgrades the status to UncertainDataSubNormal only when it is not already bad.
            if (second == -1) {

                DataValue stepped = Opc.Ua.Server.AggregateCalculator.SteppedInterpolate(time, firstValue);

                if (StatusCode.IsNotBad(stepped.StatusCode) && firstIsUncertain) {
                    stepped.StatusCode = stepped.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
                }

                yield return new OpcHistoryValue(stepped);
                continue;

            }

            // With two values, the result is interpolated along the line between them, and either
            // uncertain flag marks it the same way.
            DataValue sloped = Opc.Ua.Server.AggregateCalculator.SlopedInterpolate(time, firstValue, (DataValue)(OpcValue)values[second]);

            if (StatusCode.IsNotBad(sloped.StatusCode) && (firstIsUncertain || secondIsUncertain)) {
                sloped.StatusCode = sloped.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
            }

            yield return new OpcHistoryValue(sloped);

        }

    }

    private IEnumerable<OpcHistoryValue> ReadProcessedHistory(ISystemContext context, ReadProcessedDetails details, NodeId aggregateId, NodeId nodeId, NumericRange indexRange) {

        // As in raw reads, an end before the start means the raw values go to the calculator from
        // the last element.
        bool backward = details.EndTime < details.StartTime;

        var processedDetails = new OpcReadNodeHistoryProcessedDetails(details);
        var history = this.Q(NodeIdHelper.Q(nodeId), processedDetails.StartTime, processedDetails.EndTime, OpcReadHistoryOptions.None);

        if (history == null) {
            throw new ServiceResultException(StatusCodes.BadNotSupported);
        }

        OpcHistoryValue[] values = history.ToArray();

        // A shallow copy keeps changes made through this.Q off the request's own
        // AggregateConfiguration.
        var configuration = (AggregateConfiguration)details.AggregateConfiguration.MemberwiseClone();
        this.Q(context, configuration);

        Opc.Ua.Server.IAggregateCalculator calculator = this.Server.AggregateManager.CreateCalculator(
                aggregateId,
                details.StartTime,
                details.EndTime,
                details.ProcessingInterval,
                false,
                configuration);

        for (int index = backward ? values.Length - 1 : 0; index >= 0 && index < values.Length; index += backward ? -1 : 1) {

            calculator.QueueRawValue((DataValue)(OpcValue)values[index]);

            // After each raw value, every processed value the calculator can already complete is
            // drained; GetProcessedValue(false) returns null once none is ready.
            DataValue processed = calculator.GetProcessedValue(false);

            while (processed != null) {

                var value = new OpcHistoryValue(processed);
                this.Q(context, indexRange, value);

                yield return value;

                processed = calculator.GetProcessedValue(false);

            }

        }

        // Once all raw values are queued, passing true flushes the processed values still pending.
        DataValue remaining = calculator.GetProcessedValue(true);

        while (remaining != null) {

            var value = new OpcHistoryValue(remaining);
            this.Q(context, indexRange, value);

            yield return value;

            remaining = calculator.GetProcessedValue(true);

        }

    }

}
