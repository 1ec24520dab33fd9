using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.Ua.Server;
using Opc.DaldaNix;
using Opc.DaldaNix.Server;

/// <summary>
/// The history reads of the manager: the values come from the history provider of the node in the
/// <see cref="OpcNodeManager"/>.
/// </summary>
internal sealed partial class NodeHistoryManager
{
    #region History Reads

    /// <inheritdoc />
    protected override void HistoryReadRawModified(ServerSystemContext context, ReadRawModifiedDetails details, TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
    {
        foreach (var handle in nodesToProcess)
            errors[handle.Index] = this.ReadHistoryData(results, handle, () => this.EnumerateRawHistory(context, details, handle.Node, timestampsToReturn));
    }

    /// <inheritdoc />
    protected override void HistoryReadProcessed(ServerSystemContext context, ReadProcessedDetails details, TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
    {
        foreach (var handle in nodesToProcess)
        {
            // The aggregate of each node to read stands at the same position in AggregateType.
            if (handle.Index >= details.AggregateType.Count || !this.Server.AggregateManager.IsSupported(details.AggregateType[handle.Index]))
            {
                errors[handle.Index] = StatusCodes.BadAggregateNotSupported;
                continue;
            }

            var aggregateId = details.AggregateType[handle.Index];
            errors[handle.Index] = this.ReadHistoryData(results, handle, () => this.EnumerateProcessedHistory(context, details, aggregateId, handle.Node, timestampsToReturn));
        }
    }

    /// <inheritdoc />
    protected override void HistoryReadAtTime(ServerSystemContext context, ReadAtTimeDetails details, TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
    {
        foreach (var handle in nodesToProcess)
            errors[handle.Index] = this.ReadHistoryData(results, handle, () => this.EnumerateAtTimeHistory(details, handle.Node));
    }

    #endregion

    #region History Helpers

    /// <summary>
    /// Reads the history of the node between the times; a MinValue or MaxValue time leaves that side open.
    /// Null means the node keeps no history.
    /// </summary>
    private IEnumerable<OpcHistoryValue> ReadNodeHistory(IOpcNode node, DateTime startTime, DateTime endTime, OpcReadHistoryOptions options)
    {
        DateTime? start = startTime == DateTime.MinValue || startTime == DateTime.MaxValue ? (DateTime?)null : startTime;
        DateTime? end = endTime == DateTime.MinValue || endTime == DateTime.MaxValue ? (DateTime?)null : endTime;

        return this.owner.ReadHistory(node, start, end, options);
    }

    /// <summary>
    /// Gets the index of the last value at or before the time; with skipBadValues the bad values before
    /// it are passed over, which sets valuesSkipped. -1 when there is none.
    /// </summary>
    private int FindValueIndex(OpcHistoryValue[] values, DateTime time, bool skipBadValues, out bool valuesSkipped)
    {
        int index = -1;
        valuesSkipped = false;

        int lower = 0;
        int upper = values.Length - 1;
        while (lower <= upper)
        {
            int mid = lower + ((upper - lower) / 2);
            if (values[mid].Timestamp <= time)
            {
                index = mid;
                lower = mid + 1;
            }
            else
            {
                upper = mid - 1;
            }
        }

        if (index != -1 && values[index].Timestamp == time)
        {
            while (index > 0 && values[index - 1].Timestamp == time)
                index--;

            return index;
        }

        while (index >= 0)
        {
            time = values[index].Timestamp;
            while (index > 0 && values[index - 1].Timestamp == time)
                index--;

            if (!skipBadValues || !StatusCode.IsBad(((DataValue)(OpcValue)values[index]).StatusCode))
                break;

            index--;
            valuesSkipped = true;
        }

        return index;
    }

    /// <summary>
    /// Gets the index of the first value after the timestamp of the value at startIndex; with skipBadValues
    /// the bad values are passed over, which sets valuesSkipped. -1 when there is none.
    /// </summary>
    private int FindNextValueIndex(OpcHistoryValue[] values, int startIndex, bool skipBadValues, out bool valuesSkipped)
    {
        valuesSkipped = false;
        if (startIndex < 0 || startIndex >= values.Length)
            return -1;

        int index = startIndex;
        var timestamp = values[index].Timestamp;
        while (index < values.Length && values[index].Timestamp == timestamp)
            index++;

        while (index < values.Length)
        {
            if (!skipBadValues || !StatusCode.IsBad(((DataValue)(OpcValue)values[index]).StatusCode))
                break;

            index++;
            valuesSkipped = true;
        }

        return index < values.Length ? index : -1;
    }

    /// <summary>
    /// Replaces the values of a configuration that asks for the defaults of the server.
    /// </summary>
    private void ApplyAggregateConfiguration(ServerSystemContext context, AggregateConfiguration configuration)
    {
        if (configuration.UseServerCapabilitiesDefaults)
        {
            var defaults = this.Server.AggregateManager.GetDefaultConfiguration(null);
            configuration.PercentDataBad = defaults.PercentDataBad;
            configuration.PercentDataGood = defaults.PercentDataGood;
            configuration.TreatUncertainAsBad = defaults.TreatUncertainAsBad;
            configuration.UseSlopedExtrapolation = defaults.UseSlopedExtrapolation;
        }

        configuration.UseServerCapabilitiesDefaults = false;
    }

    /// <summary>
    /// Keeps only the timestamps the client asked for.
    /// </summary>
    private void PrepareHistoryValue(ServerSystemContext context, TimestampsToReturn timestampsToReturn, OpcHistoryValue value)
    {
        if (timestampsToReturn == TimestampsToReturn.Source || timestampsToReturn == TimestampsToReturn.Neither)
            value.ServerTimestamp = null;

        if (timestampsToReturn == TimestampsToReturn.Server || timestampsToReturn == TimestampsToReturn.Neither)
            value.SourceTimestamp = null;
    }

    /// <summary>
    /// Puts the values read into the result of the node; a node without history gives BadHistoryOperationUnsupported.
    /// </summary>
    private ServiceResult ReadHistoryData(IList<HistoryReadResult> results, NodeHandle handle, Func<IEnumerable<OpcHistoryValue>> read)
    {
        try
        {
            var data = new HistoryData();
            foreach (var value in read())
                data.DataValues.Add((DataValue)(OpcValue)value);

            var result = results[handle.Index] ?? (results[handle.Index] = new HistoryReadResult());
            result.HistoryData = new ExtensionObject(data);
            result.StatusCode = data.DataValues.Count == 0 ? StatusCodes.GoodNoData : StatusCodes.Good;
            return result.StatusCode == StatusCodes.Good ? ServiceResult.Good : new ServiceResult(result.StatusCode);
        }
        catch (ServiceResultException ex) when (ex.StatusCode == StatusCodes.BadNotSupported)
        {
            return StatusCodes.BadHistoryOperationUnsupported;
        }
        catch (Exception ex)
        {
            return new ServiceResult(ex, StatusCodes.BadUnexpectedError);
        }
    }

    #endregion
}
