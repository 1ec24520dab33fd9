/*
 * Serves three kinds of history read requests for a node: values at given times, raw or modified
 * values over a range, and processed aggregate values. Each reader fetches the stored history once
 * through ReadHistory, throws BadNotSupported when that returns null, copies it to an array and
 * walks that array. Because each reader is an iterator, the read and the exception only happen
 * when the caller starts enumerating. The raw and processed readers pass each value through
 * ApplyDataEncoding before yielding it, while the at-time reader yields samples and interpolated
 * values without that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Server;
using Opc.DaldaNix;
using Opc.DaldaNix.Server;

internal sealed partial class HistoryNodeManager : CustomNodeManager2, IOpcNamespaceResolver
{
    /// <summary>
    /// For each requested time, yields an exact sample if one sits on that timestamp, BadNoData if
    /// FindValueIndex finds none, a stepped value when no next sample exists, or a sloped
    /// interpolation between the found sample and the next one.
    /// </summary>
    private IEnumerable<OpcHistoryValue> ReadAtTime(
        ReadAtTimeDetails details,
        NodeId nodeId)
    {
        var atTimeDetails = new OpcReadNodeHistoryAtTimeDetails(details);

        // The range is read once with no options, and every requested time is then looked up in
        // this one array.
        var values = this.ReadHistory(NodeIdConverter.Convert(nodeId),
            atTimeDetails.StartTime, atTimeDetails.EndTime, OpcReadHistoryOptions.None);

        if (values == null) {
            throw new ServiceResultException(StatusCodes.BadNotSupported);
        }

        var valueArray = values.ToArray();

        for (int i = 0; i < details.ReqTimes.Count; i++) {
            var time = details.ReqTimes[i];

            // UseSimpleBounds is negated for the lookup, and the doBad flag returned here later
            // downgrades an interpolated value to UncertainDataSubNormal.
            var index = this.FindValueIndex(valueArray, time, !details.UseSimpleBounds, out bool doBad);

            // if corresponding sample is not found, add a NoData value
            if (index == -1) {
                yield return new OpcHistoryValue(null, time, OpcStatusCode.BadNoData);
                continue;
            }

            // if a sample is found at the timestamp then return it
            if (valueArray[index].Timestamp == time) {
                yield return valueArray[index];
                continue;
            }

            DataValue timestampValue = null;
            var dv = (DataValue)valueArray[index];

            // The added flag returned here downgrades a sloped result in the same way that doBad
            // does.
            var indexNext = this.FindNextValueIndex(valueArray, index,
                !details.UseSimpleBounds,
                out bool added);

            // no more values available
            if (indexNext == -1) {
                timestampValue = AggregateCalculator.SteppedInterpolate(
                    time, dv);

                // Only a result whose status is not Bad is downgraded, so a Bad interpolation
                // result is yielded as it is.
                if (StatusCode.IsNotBad(timestampValue.StatusCode) && doBad)
                    timestampValue.StatusCode =
                        timestampValue.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);

                yield return new OpcHistoryValue(timestampValue);
                continue;
            }

            // Linear interpolation: with samples of 10 at 0s and 20 at 10s, a request at 4s gives
            // 10 + (20 - 10) * 4 / 10 = 14.
            timestampValue = AggregateCalculator.SlopedInterpolate(
                    time, dv, (DataValue)valueArray[indexNext]);

            if (StatusCode.IsNotBad(timestampValue.StatusCode) && (doBad || added))
                timestampValue.StatusCode = timestampValue.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);

            yield return new OpcHistoryValue(timestampValue);
        }
    }

    /// <summary>
    /// Walks the array forward, or backward for a reverse request, and yields the values in range.
    /// Bounding values can wrap the result, and NumValuesPerNode stops the walk only for open
    /// intervals.
    /// </summary>
    private IEnumerable<OpcHistoryValue> ReadRawModified(
        ReadRawModifiedDetails details,
        NodeId nodeId,
        ServerSystemContext context,
        HistoryReadValueId nodeToRead)
    {
        // Bounds are never returned for a modified read, even when ReturnBounds is set.
        bool returnBounds = !details.IsReadModified && details.ReturnBounds;
        // A MinValue time marks that end of the range as open. An open start also forces reverse
        // order, so StartTime=MinValue with EndTime=10:00 reads backward from the newest value.
        bool isOpenInterval = details.StartTime == DateTime.MinValue || details.EndTime == DateTime.MinValue;
        bool isReverseOrder = details.StartTime == DateTime.MinValue || (details.EndTime != DateTime.MinValue && details.EndTime < details.StartTime);
        var options = OpcReadHistoryOptions.None;

        if (details.IsReadModified) {
            var modifiedDetails = new OpcReadNodeHistoryModifiedDetails(details);

        } else {
            var changedDetails = new OpcReadNodeHistoryRawDetails(details);
        }

        if (details.IsReadModified) {
            options |= OpcReadHistoryOptions.Modified;
        }

        // Unlike ReadAtTime, the request's raw times are passed on as they are, MinValue included,
        // with Modified added for modified reads.
        var values = this.ReadHistory(NodeIdConverter.Convert(nodeId),
            details.StartTime, details.EndTime, options);

        if (values == null) {
            throw new ServiceResultException(StatusCodes.BadNotSupported);
        }

        var valueArray = values.ToArray();
        long count = 0L;
        var lastGoodIndex = -1;
        var firstGoodIndex = -1;
        // The finally block moves the index, so every continue still steps on to the next value in
        // the chosen direction.
        var index = isReverseOrder ? valueArray.Length - 1 : 0;

        while (index >= 0 && index < valueArray.Length) {
            try {
                var value = valueArray[index];
                var timestamp = value.Timestamp;

                // check if the start time is properly bounding
                if (count == 0L) {
                    if (isReverseOrder) {
                        // In reverse order the range begins at StartTime, or at EndTime when
                        // StartTime is open, and values beyond it are skipped.
                        if ((details.StartTime != DateTime.MinValue && timestamp >= details.StartTime) ||
                            (details.StartTime == DateTime.MinValue && timestamp >= details.EndTime)) {
                            lastGoodIndex = index;

                            if (timestamp > details.StartTime) {
                                continue;
                            }
                        }
                    } else {
                        if (timestamp <= details.StartTime) {
                            lastGoodIndex = index;

                            if (timestamp < details.StartTime) {
                                continue;
                            }
                        }
                    }
                }

                // check if the requested max values have been exceeded
                if (isOpenInterval && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= count) {
                    break;
                }

                // check if the end time is properly bounding
                if (details.EndTime != DateTime.MinValue && details.StartTime != DateTime.MinValue) {
                    if (isReverseOrder) {
                        if (timestamp <= details.EndTime) {
                            firstGoodIndex = index;
                            break;
                        }
                    }
                    else {
                        if (timestamp >= details.EndTime) {
                            firstGoodIndex = index;
                            break;
                        }
                    }
                }

                // include the starting bounding value
                if (returnBounds && count == 0 && lastGoodIndex != index && details.StartTime != DateTime.MinValue) {
                    if (lastGoodIndex == -1) {
                        yield return new OpcHistoryValue(new DataValue(Variant.Null,
                            StatusCodes.BadBoundNotFound, details.StartTime, details.StartTime));
                    } else {
                        var boundValue = valueArray[lastGoodIndex];
                        this.ApplyDataEncoding(context, nodeToRead, boundValue);

                        yield return boundValue;
                    }

                    count++;

                    // Check if the max values per node have been exceeded
                    if (isOpenInterval && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= count) {
                        break;
                    }
                }

                this.ApplyDataEncoding(context, nodeToRead, value);
                yield return value;
                count++;
            }
            finally {
                if (isReverseOrder) {
                    index--;
                } else {
                    index++;
                }
            }
        }

        // include the ending bounding value
        if (returnBounds && details.EndTime != DateTime.MinValue) {
            if (count == 0L) {
                if (lastGoodIndex == -1) {
                    yield return new OpcHistoryValue(new DataValue(Variant.Null,
                        StatusCodes.BadBoundNotFound, details.StartTime, details.StartTime));
                } else {
                    var boundValue = valueArray[lastGoodIndex];
                    this.ApplyDataEncoding(context, nodeToRead, boundValue);

                    yield return boundValue;
                }

                count++;
            }

            // Check if the max values per node have been exceeded
            if (isOpenInterval && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= count) {
                yield break;
            }

            if (firstGoodIndex == -1) {
                yield return new OpcHistoryValue(new DataValue(Variant.Null,
                   StatusCodes.BadBoundNotFound, details.EndTime, details.EndTime));

                yield break;
            }

            var endValue = valueArray[firstGoodIndex];
            this.ApplyDataEncoding(context, nodeToRead, endValue);

            yield return endValue;
        }
    }

    #region Processed

    /// <summary>
    /// Feeds raw values to an aggregate calculator and yields each processed value it releases,
    /// then flushes the remaining intervals once the raw values run out.
    /// </summary>
    private IEnumerable<OpcHistoryValue> ReadProcessed(
        ReadProcessedDetails details,
        NodeId nodeId,
        ServerSystemContext context,
        NodeId aggregateType,
        HistoryReadValueId nodeToRead)
    {
        // Reverse order holds only when EndTime precedes StartTime, and raw values are then queued
        // from the newest backward.
        var isReverseOrder = details.EndTime < details.StartTime;
        var processedDetails = new OpcReadNodeHistoryProcessedDetails(details);

        var values = this.ReadHistory(NodeIdConverter.Convert(nodeId),
            processedDetails.StartTime, processedDetails.EndTime, OpcReadHistoryOptions.None);

        if (values == null) {
            throw new ServiceResultException(StatusCodes.BadNotSupported);
        }

        var valueArray = values.ToArray();
        // ApplyAggregateConfiguration adjusts a memberwise copy rather than the configuration
        // object held by the request details.
        var config = (AggregateConfiguration)details.AggregateConfiguration.MemberwiseClone();
        this.ApplyAggregateConfiguration(context, config);

        // The calculator receives the request's own start and end times rather than those from
        // processedDetails used for the read, and false for the stepped flag.
        var aggregate = this.Server.AggregateManager.CreateCalculator(
            aggregateType, details.StartTime,
            details.EndTime, details.ProcessingInterval,
            false, config);

        int index = isReverseOrder ? valueArray.Length - 1 : 0;

        while (index >= 0 && index < valueArray.Length) {
            try {
                aggregate.QueueRawValue((DataValue)valueArray[index]);

                // One queued raw value can complete several intervals, so the inner loop drains
                // every finished value before the next raw value is queued.
                var value = aggregate.GetProcessedValue(false);

                while (value != null) {
                    var processedValue = new OpcHistoryValue(value);
                    this.ApplyDataEncoding(context, nodeToRead, processedValue);

                    yield return processedValue;
                    value = aggregate.GetProcessedValue(false);
                }
            }
            finally {
                if (isReverseOrder) {
                    index--;
                } else {
                    index++;
                }
            }
        }

        // Passing true also releases intervals that are still incomplete, and looping until null
        // empties the calculator.
        var finalValue = aggregate.GetProcessedValue(true);

        while (finalValue != null) {
            var processedValue = new OpcHistoryValue(finalValue);
            this.ApplyDataEncoding(context, nodeToRead, processedValue);

            yield return processedValue;
            finalValue = aggregate.GetProcessedValue(true);
        }
    }
    #endregion
}
