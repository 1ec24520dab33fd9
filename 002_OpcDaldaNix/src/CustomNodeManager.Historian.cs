/*
 * Serves the three kinds of historical read for a node: values at requested times,
 * aggregate-processed values, and raw or modified values. Each enumerator fetches the node's
 * stored history through ReadNodeHistory and fails with BadNotSupported when that returns null. It
 * copies the result into an array so it can be indexed forward, backward and by neighbour. All
 * three are lazy iterators, so the history read and any exception happen only once a caller starts
 * enumerating. Processed and raw results pass through PrepareHistoryValue with the context and the
 * requested timestamps before they are yielded.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.Ua.Server;
using Opc.DaldaNix;
using Opc.DaldaNix.Server;

internal sealed partial class NodeHistoryManager : CustomNodeManager2, IOpcNamespaceResolver
{
    /// <summary>
    /// For each requested time this yields exactly one value, in request order: the stored value
    /// when the timestamps match, otherwise a value interpolated from its stored neighbours.
    /// </summary>
    private IEnumerable<OpcHistoryValue> EnumerateAtTimeHistory(ReadAtTimeDetails request, NodeState nodeId)
    {
        var details = new OpcReadNodeHistoryAtTimeDetails(request);
        var history = this.ReadNodeHistory(
                NodeStateExtensions.ToOpcNode(nodeId),
                details.StartTime,
                details.EndTime,
                OpcReadHistoryOptions.None);

        if (history == null)
            throw new ServiceResultException(StatusCodes.BadNotSupported);

        var values = history.ToArray();

        for (int index = 0; index < request.ReqTimes.Count; index++) {
            var time = request.ReqTimes[index];
            // The negated UseSimpleBounds is passed to the finder, and its isLowerExtended output
            // later decides whether a non-bad interpolated result is marked
            // UncertainDataSubNormal.
            var lowerIndex = this.FindValueIndex(values, time, !request.UseSimpleBounds, out bool isLowerExtended);

            // With no lower value there is nothing to interpolate from, so a null value with
            // BadNoData is yielded at the requested time.
            if (lowerIndex == -1) {
                yield return new OpcHistoryValue((object)null, time, OpcStatusCode.BadNoData);
                continue;
            }

            // An exact timestamp match returns the stored value itself, without interpolation.
            if (values[lowerIndex].Timestamp == time) {
                yield return values[lowerIndex];
                continue;
            }

            var lowerValue = (DataValue)(OpcValue)values[lowerIndex];
            var upperIndex = this.FindNextValueIndex(values, lowerIndex, !request.UseSimpleBounds, out bool isUpperExtended);

            // With no later value, the lower value is carried forward as a stepped value; for
            // example, a request at time 15 after a last value of 5 at time 10 yields 5 at time
            // 15.
            if (upperIndex == -1) {
                var steppedValue = AggregateCalculator.SteppedInterpolate(time, lowerValue);

                if (StatusCode.IsNotBad(steppedValue.StatusCode) && isLowerExtended)
                    steppedValue.StatusCode = steppedValue.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);

                yield return new OpcHistoryValue(steppedValue);
                continue;
            }

            // Between two stored values the result is linear: 10 at time 0 and 30 at time 10 give
            // 20 at time 5.
            var slopedValue = AggregateCalculator.SlopedInterpolate(
                    time,
                    lowerValue,
                    (DataValue)(OpcValue)values[upperIndex]);

            // Unlike the stepped case, either bound being extended is enough to mark the result
            // uncertain.
            if (StatusCode.IsNotBad(slopedValue.StatusCode) && (isLowerExtended || isUpperExtended))
                slopedValue.StatusCode = slopedValue.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);

            yield return new OpcHistoryValue(slopedValue);
        }
    }

    /// <summary>
    /// Feeds the stored values to the server's aggregate calculator for the requested aggregate and
    /// yields each processed interval as soon as the calculator reports it.
    /// </summary>
    private IEnumerable<OpcHistoryValue> EnumerateProcessedHistory(
            ServerSystemContext values,
            ReadProcessedDetails request,
            NodeId aggregateId,
            NodeState nodeId,
            TimestampsToReturn returnValues)
    {
        // An end before the start asks for a descending range, so the raw values are then queued
        // from the end of the array backward.
        var isReversed = request.EndTime < request.StartTime;
        var details = new OpcReadNodeHistoryProcessedDetails(request);
        var history = this.ReadNodeHistory(
                NodeStateExtensions.ToOpcNode(nodeId),
                details.StartTime,
                details.EndTime,
                OpcReadHistoryOptions.None);

        if (history == null)
            throw new ServiceResultException(StatusCodes.BadNotSupported);

        var processedValues = history.ToArray();

        // The configuration is cloned so that ApplyAggregateConfiguration works on a copy rather
        // than on the request's own object.
        var configuration = (AggregateConfiguration)request.AggregateConfiguration.Clone();
        this.ApplyAggregateConfiguration(values, configuration);

        var calculator = this.Server.AggregateManager.CreateCalculator(
                aggregateId,
                request.StartTime,
                request.EndTime,
                request.ProcessingInterval,
                false,
                configuration);

        for (int index = isReversed ? processedValues.Length - 1 : 0;
             index >= 0 && index < processedValues.Length;
             index += isReversed ? -1 : 1) {
            calculator.QueueRawValue((DataValue)(OpcValue)processedValues[index]);

            // Passing false returns only results the calculator can already give and null once
            // none remain, so one queued value can release zero or several results.
            var dataValue = calculator.GetProcessedValue(false);

            while (dataValue != null) {
                var processedValue = new OpcHistoryValue(dataValue);
                this.PrepareHistoryValue(values, returnValues, processedValue);

                yield return processedValue;
                dataValue = calculator.GetProcessedValue(false);
            }
        }

        // After the last raw value, passing true asks for the remaining intervals as well,
        // draining until null.
        var finalValue = calculator.GetProcessedValue(true);

        while (finalValue != null) {
            var processedValue = new OpcHistoryValue(finalValue);
            this.PrepareHistoryValue(values, returnValues, processedValue);

            yield return processedValue;
            finalValue = calculator.GetProcessedValue(true);
        }
    }

    /// <summary>
    /// Yields the stored values inside the requested range, optionally framed by bounding values,
    /// in forward or reverse order and with a per-node count limit.
    /// </summary>
    private IEnumerable<OpcHistoryValue> EnumerateRawHistory(
            ServerSystemContext values,
            ReadRawModifiedDetails request,
            NodeState nodeId,
            TimestampsToReturn aggregateId)
    {
        // Bounding values apply only to raw reads; a modified read ignores ReturnBounds.
        var returnBounds = !request.IsReadModified && request.ReturnBounds;

        // DateTime.MinValue marks an open end of the range, and NumValuesPerNode is enforced only
        // in this open case.
        var isUnbounded = request.StartTime == DateTime.MinValue
                || request.EndTime == DateTime.MinValue;

        // Reverse order is used when the start is open or when the end lies before the start.
        var isReversed = request.StartTime == DateTime.MinValue
                || (request.EndTime != DateTime.MinValue && request.EndTime < request.StartTime);

        if (request.IsReadModified)
            new OpcReadNodeHistoryModifiedDetails(request);
        else
            new OpcReadNodeHistoryRawDetails(request);

        var options = OpcReadHistoryOptions.None;

        if (request.IsReadModified)
            options |= OpcReadHistoryOptions.Modified;

        var history = this.ReadNodeHistory(
                NodeStateExtensions.ToOpcNode(nodeId),
                request.StartTime,
                request.EndTime,
                options);

        if (history == null)
            throw new ServiceResultException(StatusCodes.BadNotSupported);

        var rawValues = history.ToArray();

        // emittedCount counts everything yielded, bounds included. startIndex is the candidate
        // start bound, and endIndex is the value that stopped the scan at the end time. Both use
        // -1 for none.
        var emittedCount = 0;
        var startIndex = -1;
        var endIndex = -1;

        // For example, stored times 10, 20, 30, 40 with start 15, end 35 and bounds: 10 is skipped
        // as the start candidate, 20 first emits bound 10 and then itself, 30 is emitted, and 40
        // stops the loop as endIndex and is sent afterwards, giving 10, 20, 30, 40.
        for (int cursor = isReversed ? rawValues.Length - 1 : 0;
             cursor >= 0 && cursor < rawValues.Length;
             cursor += isReversed ? -1 : 1) {
            var timestamp = rawValues[cursor].Timestamp;

            // Until something is emitted, values before the start are skipped while startIndex
            // follows them. A value lying exactly on the start falls through and is emitted as
            // data.
            if (emittedCount == 0) {
                if (isReversed) {
                    if ((request.StartTime != DateTime.MinValue && timestamp >= request.StartTime)
                            || (request.StartTime == DateTime.MinValue && timestamp >= request.EndTime)) {
                        startIndex = cursor;

                        if (timestamp > request.StartTime)
                            continue;
                    }
                }
                else if (timestamp <= request.StartTime) {
                    startIndex = cursor;

                    if (timestamp < request.StartTime)
                        continue;
                }
            }

            // The limit is checked before every emission, so no more than NumValuesPerNode values
            // leave the loop.
            if (isUnbounded && request.NumValuesPerNode > 0 && request.NumValuesPerNode <= emittedCount)
                break;

            // Reaching the end time stops the scan and keeps that value as the end bound; a
            // reversed read with an open start does not stop here.
            if (request.EndTime != DateTime.MinValue && (isReversed ? timestamp <= request.EndTime : timestamp >= request.EndTime)) {
                if (!isReversed || request.StartTime != DateTime.MinValue) {
                    endIndex = cursor;
                    break;
                }
            }

            // Just before the first in-range value, the start bound goes out: the stored value at
            // startIndex, or a BadBoundNotFound null at StartTime. The startIndex != cursor test
            // keeps a value lying on the start from being sent twice.
            if (returnBounds
                    && emittedCount == 0
                    && startIndex != cursor
                    && request.StartTime != DateTime.MinValue) {
                if (startIndex == -1) {
                    yield return new OpcHistoryValue(new DataValue(
                            Variant.Null,
                            StatusCodes.BadBoundNotFound,
                            request.StartTime,
                            request.StartTime));
                }
                else {
                    var startValue = rawValues[startIndex];
                    this.PrepareHistoryValue(values, aggregateId, startValue);

                    yield return startValue;
                }

                // The bound counts toward the limit, so the limit is checked again before the data
                // value.
                emittedCount++;

                if (isUnbounded && request.NumValuesPerNode > 0 && request.NumValuesPerNode <= emittedCount)
                    break;
            }

            var rawValue = rawValues[cursor];
            this.PrepareHistoryValue(values, aggregateId, rawValue);

            yield return rawValue;
            emittedCount++;
        }

        // If nothing was emitted, the start bound is sent first. The end bound follows, either the
        // stored value at endIndex or a BadBoundNotFound null at EndTime.
        if (returnBounds && request.EndTime != DateTime.MinValue) {
            if (emittedCount == 0) {
                if (startIndex == -1) {
                    yield return new OpcHistoryValue(new DataValue(
                            Variant.Null,
                            StatusCodes.BadBoundNotFound,
                            request.StartTime,
                            request.StartTime));
                }
                else {
                    var startValue = rawValues[startIndex];
                    this.PrepareHistoryValue(values, aggregateId, startValue);

                    yield return startValue;
                }

                emittedCount++;
            }

            if (isUnbounded && request.NumValuesPerNode > 0 && request.NumValuesPerNode <= emittedCount)
                yield break;

            if (endIndex == -1) {
                yield return new OpcHistoryValue(new DataValue(
                        Variant.Null,
                        StatusCodes.BadBoundNotFound,
                        request.EndTime,
                        request.EndTime));
            }
            else {
                var endValue = rawValues[endIndex];
                this.PrepareHistoryValue(values, aggregateId, endValue);

                yield return endValue;
            }
        }
    }
}
