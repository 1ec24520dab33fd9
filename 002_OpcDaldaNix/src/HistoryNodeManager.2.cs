/*
 * Serves OPC UA history reads of three kinds from one source, HistoryReadValues, which returns the
 * stored values of a node for a time range. Each method converts the node id, treats a null result
 * as BadNotSupported and copies the values into an array before walking it. At-time reads
 * interpolate one value per requested time. Processed reads feed an aggregate calculator. Raw or
 * modified reads apply start, end and count rules and can add bounding values. All three are
 * iterators, so nothing runs, not even the BadNotSupported throw, until the caller starts to
 * enumerate.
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
    #region Methods
    /// <summary>
    /// Returns exactly one value per entry of details.ReqTimes, in request order: an exact match,
    /// an interpolated value, or a BadNoData placeholder.
    /// </summary>
    public IEnumerable<OpcHistoryValue> HistoryReadAtTimes(
        ServerSystemContext context,
        ReadAtTimeDetails details,
        NodeId nodeId,
        TimestampsToReturn timestampsToReturn)
    {
        OpcReadNodeHistoryAtTimeDetails atTimeDetails = new OpcReadNodeHistoryAtTimeDetails(details);

        IEnumerable<OpcHistoryValue> values = this.HistoryReadValues(
            NodeIdConverter.ToOpcNodeId(nodeId),
            atTimeDetails.StartTime,
            atTimeDetails.EndTime,
            OpcReadHistoryOptions.None);

        if (values == null)
            throw new ServiceResultException(StatusCodes.BadNotSupported);

        OpcHistoryValue[] historyReadValues = values.ToArray();

        for (Int32 i = 0; i < details.ReqTimes.Count; i++)
        {
            DateTime reqTime = details.ReqTimes[i];
            Boolean nextValueSkipped = false;

            // find value before the first value which qualifies.
            Boolean valueSkipped;
            // IndexOf finds the starting value for this requested time, and its skipped flag later
            // decides whether a good result is downgraded.
            Int32 index = this.IndexOf(historyReadValues, reqTime, !details.UseSimpleBounds, out valueSkipped);

            // none available.
            if (index == -1)
            {
                // When no value is usable, a null value stamped with the requested time and
                // BadNoData fills the slot, so the output stays aligned with ReqTimes.
                yield return new OpcHistoryValue((object)null, reqTime, OpcStatusCode.BadNoData);
                continue;
            }

            // an exact match.
            if (historyReadValues[index].Timestamp == reqTime)
            {
                // The stored value is returned unchanged, with its own status and timestamps, and
                // no interpolation is done.
                yield return historyReadValues[index];
                continue;
            }

            // no match at the start of the period. must interpolate.
            DataValue value = null;
            // The value at index is cast to DataValue so the aggregate helpers can use it as the
            // first interpolation point.
            DataValue higher = (DataValue) historyReadValues[index];

            // This IndexOf overload searches onward from the found index for a second point and
            // reports its own skipped flag.
            Int32 nextIndex = this.IndexOf(historyReadValues, index, !details.UseSimpleBounds, out nextValueSkipped);

            if (nextIndex == -1)
            {
                // Without a second point, stepped interpolation carries the single value forward
                // to reqTime.
                value = AggregateCalculator.SteppedInterpolate(reqTime, higher);

                // Skipped raw values turn a result that is not bad into UncertainDataSubNormal,
                // while a bad status is kept as it is.
                if (StatusCode.IsNotBad(value.StatusCode) & valueSkipped)
                {
                    value.StatusCode = value.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
                }

                yield return new OpcHistoryValue(value);
                continue;
            }

            // With two points, the value at reqTime is computed by sloped interpolation between
            // them.
            value = AggregateCalculator.SlopedInterpolate(reqTime, higher, (DataValue) historyReadValues[nextIndex]);

            // A skip during either lookup marks a result that is not bad as
            // UncertainDataSubNormal.
            if (StatusCode.IsNotBad(value.StatusCode) && (valueSkipped || nextValueSkipped))
            {
                value.StatusCode = value.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
            }

            yield return new OpcHistoryValue(value);
        }
    }

    /// <summary>
    /// Raw values go into a calculator for aggregateId one at a time. Every processed value the
    /// calculator has ready is yielded before the next raw value is queued.
    /// </summary>
    public IEnumerable<OpcHistoryValue> HistoryReadProcessed(
        ServerSystemContext context,
        ReadProcessedDetails details,
        NodeId aggregateId,
        NodeId nodeId,
        TimestampsToReturn timestampsToReturn
        )
    {
        // A request whose end time is earlier than its start time is read in reverse. For example,
        // start 10:00 with end 09:00 walks the raw array from its last element down to the first.
        bool isReadReverse = (details.EndTime < details.StartTime);

        OpcReadNodeHistoryProcessedDetails processedDetails = new OpcReadNodeHistoryProcessedDetails(details);

        // get the raw data values.
        IEnumerable<OpcHistoryValue> historyValues = this.HistoryReadValues(
            NodeIdConverter.ToOpcNodeId(nodeId),
            processedDetails.StartTime,
            processedDetails.EndTime,
            OpcReadHistoryOptions.None);

        if (historyValues == null)
            throw new ServiceResultException(StatusCodes.BadNotSupported);

        OpcHistoryValue[] values = historyValues.ToArray();

        // MemberwiseClone makes a shallow copy, so filling in defaults does not change the
        // configuration object held by the request details.
        AggregateConfiguration configuration = (AggregateConfiguration) details.AggregateConfiguration.MemberwiseClone();

        // Defaults have to be in place before the calculator is created, because the calculator is
        // built with this configuration.
        this.ApplyDefaultAggregateConfiguration(context, configuration);

        // create the calculator.
        IAggregateCalculator calculator = this.Server.AggregateManager.CreateCalculator(
            aggregateId,
            details.StartTime,
            details.EndTime,
            details.ProcessingInterval,
            false,
            configuration);

        // The loop ends as soon as index leaves the range 0 to Length-1. An empty array skips
        // straight to the final flush.
        Int32 index = (isReadReverse) ? values.Length - 1 : 0;

        // process the data.
        while (index >= 0 && index < values.Length)
        {
            try
            {
                OpcHistoryValue rawValue = values[index];

                // pass the raw value to the calculator.
                calculator.QueueRawValue((DataValue) rawValue);

                // compute next processed value.
                DataValue processedValue = calculator.GetProcessedValue(false);

                // return next processed value.
                while (processedValue != null)
                {
                    var processedHistoryValue = new OpcHistoryValue(processedValue);

                    // Each processed value is adjusted for the requested timestamps option before
                    // it is yielded.
                    this.ApplyDefaultHistoryRequest(
                        context,
                        timestampsToReturn,
                        processedHistoryValue);

                    yield return processedHistoryValue;

                    // GetProcessedValue(false) is polled until it returns null, so a single raw
                    // value can complete several intervals or none.
                    processedValue = calculator.GetProcessedValue(false);
                }
            }
            finally
            {
                // Advancing in finally moves the index on however the try block is left. It goes
                // down by one on reverse reads.
                index = (isReadReverse) ? index - 1 : index + 1;
            }
        }

        // get last value.
        DataValue calculatedValue = calculator.GetProcessedValue(true);

        // return next processed value.
        while (calculatedValue != null)
        {
            var processedHistoryValue = new OpcHistoryValue(calculatedValue);

            this.ApplyDefaultHistoryRequest(
                context,
                timestampsToReturn,
                processedHistoryValue);

            yield return processedHistoryValue;

            // Passing true asks for the intervals that are still open once the data has ended, and
            // the loop stops at the first null.
            calculatedValue = calculator.GetProcessedValue(true);
        }
    }

    /// <summary>
    /// Returns raw values, or modified values when IsReadModified is set, between StartTime and
    /// EndTime. It applies the start rule, the NumValuesPerNode limit and the end rule, and adds
    /// bounding values when they are requested.
    /// </summary>
    public IEnumerable<OpcHistoryValue> HistoryReadRaw(
        ServerSystemContext context,
        ReadRawModifiedDetails details,
        NodeId nodeId,
        TimestampsToReturn timestampsToReturn
        )
    {
        // Only raw reads that set ReturnBounds get bounding values, so modified reads never do.
        Boolean startBounding = (!details.IsReadModified && details.ReturnBounds);

        // NumValuesPerNode is enforced only when at least one of the two times is unset
        // (DateTime.MinValue). With both times set, the limit is ignored.
        Boolean simpleBounds = (details.StartTime == DateTime.MinValue || details.EndTime == DateTime.MinValue);

        // For example, start unset with end 09:00 reads in reverse, start 10:00 with end 09:00
        // reads in reverse, and start 09:00 with end unset reads forward.
        Boolean isReadReverse = (details.StartTime == DateTime.MinValue)
            || (details.EndTime != DateTime.MinValue && details.EndTime < details.StartTime);

        OpcReadNodeHistoryDetails nodeDetails = null;

        if (details.IsReadModified)
        {
            nodeDetails = new OpcReadNodeHistoryModifiedDetails(details);
        }
        else
        {
            nodeDetails = new OpcReadNodeHistoryRawDetails(details);
        }

        OpcReadHistoryOptions nodeOptions = OpcReadHistoryOptions.None;

        // The Modified option is what HistoryReadValues receives to distinguish a modified read
        // from a raw one.
        if (details.IsReadModified)
        {
            nodeOptions |= OpcReadHistoryOptions.Modified;
        }

        IEnumerable<OpcHistoryValue> values = this.HistoryReadValues(NodeIdConverter.ToOpcNodeId(nodeId), details.StartTime, details.EndTime, nodeOptions);
        if (values == null)
            throw new ServiceResultException(StatusCodes.BadNotSupported);

        OpcHistoryValue[] array = values.ToArray();
        // counter counts everything yielded, bounds included. lowerBound and upperBound hold the
        // array indexes of the bounding values found, or -1 when none was found.
        Int32 counter = 0;
        Int32 lowerBound = -1;
        Int32 upperBound = -1;

        Int32 index = (isReadReverse) ? array.Length - 1 : 0;

        while (index >= 0 && index < array.Length)
        {
            try
            {
                OpcHistoryValue nextValue = array[index];

                // Apply the start time rules.
                DateTime timestamp = nextValue.Timestamp;

                // The start rule only runs until the first value is yielded, because every later
                // value lies past the start.
                if (counter == 0)
                {
                    if (isReadReverse)
                    {
                        // When StartTime is set and the walk goes backwards, each value at or
                        // after StartTime becomes the lower-bound candidate. It is skipped unless
                        // it sits exactly on StartTime. With start 10:00 and values 09:00, 10:00
                        // and 11:00, the 11:00 value is skipped and the 10:00 value is kept.
                        if ((details.StartTime != DateTime.MinValue && timestamp >= details.StartTime) ||
                            (details.StartTime == DateTime.MinValue && timestamp >= details.EndTime))
                        {
                            lowerBound = index;

                            if (timestamp > details.StartTime)
                            {
                                // This continue still runs the finally block, so the index moves
                                // past the skipped value.
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // Going forward, values at or before StartTime become the candidate, and
                        // those strictly earlier are skipped. With start 10:00 and values 09:00,
                        // 09:30 and 10:30, the first two are skipped, lowerBound ends at 1, and
                        // 10:30 is the first value returned.
                        if (timestamp <= details.StartTime)
                        {
                            lowerBound = index;

                            if (timestamp < details.StartTime)
                            {
                                continue;
                            }
                        }
                    }
                }

                // Apply the number of values rules.
                if (simpleBounds && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= counter)
                {
                    // A NumValuesPerNode of 0 means no limit. With a value of 2, the walk stops
                    // before a third item would be yielded.
                    break;
                }

                // Apply the end time rules.
                if (details.EndTime != DateTime.MinValue && details.StartTime != DateTime.MinValue)
                {
                    // The first value at or beyond EndTime in walk direction is recorded as the
                    // upper bound and ends the walk without being yielded here.
                    if (isReadReverse)
                    {
                        if (timestamp <= details.EndTime)
                        {
                            upperBound = index;
                            break;
                        }
                    }
                    else
                    {
                        if (timestamp >= details.EndTime)
                        {
                            upperBound = index;
                            break;
                        }
                    }
                }

                // check if a lower bound is required.
                if (startBounding && counter == 0 && lowerBound != index && details.StartTime != DateTime.MinValue)
                {
                    // Before the first value in range, a bound is emitted. It is a
                    // BadBoundNotFound null stamped with StartTime when no candidate was seen, and
                    // the candidate value otherwise. The lowerBound != index test stops a value
                    // lying exactly on StartTime from being sent twice.
                    if (lowerBound == -1)
                    {
                        // add a null value.
                        yield return new OpcHistoryValue(new DataValue(
                            Variant.Null,
                            StatusCodes.BadBoundNotFound,
                            details.StartTime,
                            details.StartTime));

                        counter++;
                    }
                    else
                    {
                        OpcHistoryValue lowerBoundVal = array[lowerBound];
                        this.ApplyDefaultHistoryRequest(context, timestampsToReturn, lowerBoundVal);

                        yield return lowerBoundVal;

                        counter++;
                    }

                    // Apply the number of values rules.
                    if (simpleBounds && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= counter)
                    {
                        // Bounds count toward NumValuesPerNode, so the limit can stop the walk
                        // before the first real value.
                        break;
                    }
                }

                // return the next value.
                OpcHistoryValue nextOpcValue = array[index];
                // The array element is passed through ApplyDefaultHistoryRequest with the
                // requested timestamps option before it is handed out.
                this.ApplyDefaultHistoryRequest(context, timestampsToReturn, nextOpcValue);

                yield return nextOpcValue;

                counter++;
            }
            finally
            {
                // go to next value.
                index = (isReadReverse) ? index - 1 : index + 1;
            }
        }

        // Closing bounds are added only for raw reads with bounds that have EndTime set: a lower
        // bound if nothing was yielded yet, then the upper bound.
        if (startBounding && details.EndTime != DateTime.MinValue)
        {
            // check if a lower bound is required.
            if (counter == 0)
            {
                // The lower bound is chosen the same way as inside the loop, so a request with no
                // values in range still gets its start bound.
                if (lowerBound == -1)
                {
                    // add a null value.
                    yield return new OpcHistoryValue(new DataValue(
                        Variant.Null,
                        StatusCodes.BadBoundNotFound,
                        details.StartTime,
                        details.StartTime));

                    counter++;
                }
                else
                {
                    var lowerBoundVal = array[lowerBound];
                    this.ApplyDefaultHistoryRequest(context, timestampsToReturn, lowerBoundVal);

                    yield return lowerBoundVal;

                    counter++;
                }
            }

            // Apply the number of values rules.
            if (simpleBounds && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= counter)
            {
                // The count limit can end the sequence before the upper bound is added.
                yield break;
            }

            // check if an upper bound is required.
            if (upperBound == -1)
            {
                // add an unknown value.
                yield return new OpcHistoryValue(new DataValue(
                    Variant.Null,
                    StatusCodes.BadBoundNotFound,
                    details.EndTime,
                    details.EndTime));

                counter++;
            }
            else
            {
                // upperBound is set only by the end rule, so this is the value that stopped the
                // walk at or beyond EndTime.
                var upperBoundVal = array[upperBound];
                this.ApplyDefaultHistoryRequest(context, timestampsToReturn, upperBoundVal);

                yield return upperBoundVal;

                counter++;
            }
        }
    }
    #endregion
}
