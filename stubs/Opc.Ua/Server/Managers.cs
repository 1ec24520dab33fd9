// Stand-in of the OPC UA stack, written from this project's callers: the resource, request, event
// and aggregate managers, the aggregate calculator and the diagnostics helper.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Opc.Ua.Server
{
    #region ResourceManager
    /// <summary>Holds the texts of the server per locale and translates localized texts and results.</summary>
    public partial class ResourceManager : IDisposable
    {
        private readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly object syncRoot = new object();

        public ResourceManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            Server = server;
            Configuration = configuration;
        }

        protected IServerInternal Server { get; private set; }
        protected ApplicationConfiguration Configuration { get; private set; }

        /// <summary>The stand-in holds no built-in texts; the owner adds its own.</summary>
        public virtual void LoadDefaultText()
        {
        }

        /// <summary>Adds the texts of the locale (a later key replaces an earlier one).</summary>
        public void Add(string locale, IDictionary<string, string> strings)
        {
            lock (syncRoot) {
                Dictionary<string, string> table;
                if (!tables.TryGetValue(locale ?? String.Empty, out table)) {
                    tables[locale ?? String.Empty] = table = new Dictionary<string, string>();
                }
                foreach (var entry in strings) {
                    table[entry.Key] = entry.Value;
                }
            }
        }

        public string[] GetAvailableLocales()
        {
            lock (syncRoot) {
                return tables.Keys.ToArray();
            }
        }

        /// <summary>Finds the text of the key in the first preferred locale that has it.</summary>
        private bool TryFind(IList<string> preferredLocales, string key, out string locale, out string text)
        {
            locale = null;
            text = null;
            if (String.IsNullOrEmpty(key)) {
                return false;
            }
            lock (syncRoot) {
                if (preferredLocales != null) {
                    foreach (var preferred in preferredLocales) {
                        if (String.IsNullOrEmpty(preferred)) {
                            continue;
                        }
                        foreach (var candidate in new[] { preferred, preferred.Split('-')[0] }) {
                            Dictionary<string, string> table;
                            if (tables.TryGetValue(candidate, out table) && table.TryGetValue(key, out text)) {
                                locale = candidate;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private static string Format(string text, object[] args)
        {
            if (args == null || args.Length == 0 || text == null) {
                return text;
            }
            try {
                return String.Format(CultureInfo.InvariantCulture, text, args);
            }
            catch (FormatException) {
                return text;
            }
        }

        public virtual LocalizedText Translate(IList<string> preferredLocales, string key, string text, params object[] args)
        {
            return Translate(preferredLocales, new LocalizedText(new TranslationInfo(key, null, text, args)));
        }

        /// <summary>Translates the text into the first preferred locale that has its key.</summary>
        public virtual LocalizedText Translate(IList<string> preferredLocales, LocalizedText text)
        {
            if (text == null) {
                return null;
            }
            var info = text.TranslationInfo;
            var key = info != null ? info.Key : text.Key;
            var args = info?.Args;
            string locale;
            string found;
            if (TryFind(preferredLocales, key, out locale, out found)) {
                return new LocalizedText(key, locale, Format(found, args));
            }
            if (info != null) {
                return new LocalizedText(key, info.Locale ?? text.Locale, Format(info.Text ?? text.Text, args));
            }
            return text;
        }

        /// <summary>Translates the text of the result (and of its inner results).</summary>
        public virtual ServiceResult Translate(IList<string> preferredLocales, ServiceResult result)
        {
            if (result == null) {
                return null;
            }
            var text = Translate(preferredLocales, result.LocalizedText);
            var inner = result.InnerResult != null ? Translate(preferredLocales, result.InnerResult) : null;
            if (ReferenceEquals(text, result.LocalizedText) && ReferenceEquals(inner, result.InnerResult)) {
                return result;
            }
            return new ServiceResult(result.StatusCode, result.SymbolicId, result.NamespaceUri, text, result.AdditionalInfo, inner);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
    #endregion

    #region RequestManager
    /// <summary>Keeps track of the requests in progress.</summary>
    public partial class RequestManager : IDisposable
    {
        private readonly Dictionary<uint, OperationContext> requests = new Dictionary<uint, OperationContext>();
        private readonly object syncRoot = new object();

        public RequestManager(IServerInternal server)
        {
            Server = server;
        }

        protected IServerInternal Server { get; private set; }

        public virtual void RequestReceived(OperationContext context)
        {
            if (context == null) {
                return;
            }
            lock (syncRoot) {
                requests[context.RequestId] = context;
            }
        }

        public virtual void RequestCompleted(OperationContext context)
        {
            if (context == null) {
                return;
            }
            lock (syncRoot) {
                requests.Remove(context.RequestId);
            }
        }

        /// <summary>Marks the requests of the session with the handle as cancelled.</summary>
        public void CancelRequests(uint requestHandle, out uint cancelCount)
        {
            cancelCount = 0;
            lock (syncRoot) {
                foreach (var context in requests.Values) {
                    if (context.ClientHandle == requestHandle) {
                        context.SetStatusCode(StatusCodes.BadRequestCancelledByClient);
                        cancelCount++;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
    #endregion

    #region EventManager
    /// <summary>Hands reported events to the server.</summary>
    public partial class EventManager : IDisposable
    {
        public EventManager(IServerInternal server, uint maxQueueSize)
        {
            Server = server;
            MaxQueueSize = maxQueueSize;
        }

        protected IServerInternal Server { get; private set; }
        public uint MaxQueueSize { get; private set; }

        public virtual void ReportEvent(IFilterTarget e)
        {
            Server.ReportEvent(e);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
    #endregion

    #region Aggregates
    /// <summary>Computes processed values from raw values, interval by interval.</summary>
    public partial interface IAggregateCalculator
    {
        NodeId AggregateId { get; }
        bool QueueRawValue(DataValue value);
        DataValue GetProcessedValue(bool returnPartial);
    }

    /// <summary>Makes the calculator of an aggregate function.</summary>
    public partial class AggregateManager : IDisposable
    {
        public AggregateManager(IServerInternal server)
        {
            Server = server;
        }

        protected IServerInternal Server { get; private set; }

        /// <summary>Whether the aggregate function has a calculator.</summary>
        public bool IsSupported(NodeId aggregateId)
        {
            return AggregateCalculator.IsSupported(aggregateId);
        }

        /// <summary>Makes a calculator, or null when the aggregate is not supported.</summary>
        public IAggregateCalculator CreateCalculator(NodeId aggregateId, DateTime startTime, DateTime endTime, double processingInterval, bool stepped, AggregateConfiguration configuration)
        {
            if (!IsSupported(aggregateId)) {
                return null;
            }
            return new AggregateCalculator(aggregateId, startTime, endTime, processingInterval, stepped, configuration);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A plain calculator: it collects the raw values of each processing interval and computes the
    /// aggregate when a later value (or the end) shows the interval is complete.
    /// </summary>
    public partial class AggregateCalculator : IAggregateCalculator
    {
        private static readonly uint[] supported = { 2341, 2342, 2343, 11285, 2344, 11304, 2346, 11286, 2347, 11287, 2348, 11305, 2349, 11306, 2350, 11288, 2352, 2357, 2358, 2359, 2364, 11292, 2362, 2363 };
        private readonly List<DataValue> values = new List<DataValue>();
        private readonly bool reverse;
        private DataValue lastBefore;
        private DateTime intervalStart;
        private bool done;

        public AggregateCalculator(NodeId aggregateId, DateTime startTime, DateTime endTime, double processingInterval, bool stepped, AggregateConfiguration configuration)
        {
            AggregateId = aggregateId;
            StartTime = startTime;
            EndTime = endTime;
            reverse = endTime < startTime;
            var span = Math.Abs((endTime - startTime).TotalMilliseconds);
            ProcessingInterval = processingInterval <= 0 || processingInterval > span ? span : processingInterval;
            Stepped = stepped;
            Configuration = configuration;
            intervalStart = startTime;
        }

        public NodeId AggregateId { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public double ProcessingInterval { get; private set; }
        public bool Stepped { get; private set; }
        public AggregateConfiguration Configuration { get; private set; }

        internal static bool IsSupported(NodeId aggregateId)
        {
            return aggregateId != null && aggregateId.NamespaceIndex == 0 && aggregateId.Identifier is uint && supported.Contains((uint)aggregateId.Identifier);
        }

        private DateTime IntervalEnd
        {
            get {
                var end = reverse ? intervalStart.AddMilliseconds(-ProcessingInterval) : intervalStart.AddMilliseconds(ProcessingInterval);
                return reverse ? (end < EndTime ? EndTime : end) : (end > EndTime ? EndTime : end);
            }
        }

        private bool Before(DateTime a, DateTime b)
        {
            return reverse ? a > b : a < b;
        }

        private bool InInterval(DateTime time)
        {
            return !Before(time, intervalStart) && Before(time, IntervalEnd);
        }

        /// <summary>Queues a raw value (in the order of the request); false when it is past the end.</summary>
        public bool QueueRawValue(DataValue value)
        {
            if (value == null) {
                return false;
            }
            if (Before(value.SourceTimestamp, StartTime)) {
                lastBefore = value;
                return true;
            }
            values.Add(value);
            return Before(value.SourceTimestamp, EndTime);
        }

        /// <summary>Returns the value of the next complete interval, or null when it is not complete yet.</summary>
        public DataValue GetProcessedValue(bool returnPartial)
        {
            if (done || ProcessingInterval <= 0) {
                return null;
            }
            var end = IntervalEnd;
            var complete = values.Any(v => !Before(v.SourceTimestamp, end));
            if (!complete && !returnPartial) {
                return null;
            }

            var inInterval = values.Where(v => InInterval(v.SourceTimestamp)).ToList();
            var result = Compute(intervalStart, end, inInterval);

            var after = values.Where(v => !Before(v.SourceTimestamp, end)).ToList();
            if (inInterval.Count > 0) {
                lastBefore = inInterval[inInterval.Count - 1];
            }
            values.Clear();
            values.AddRange(after);

            intervalStart = end;
            if (!Before(intervalStart, EndTime)) {
                done = true;
            }
            return result;
        }

        private static bool TryGetNumber(DataValue value, out double number)
        {
            number = 0;
            if (value == null || StatusCode.IsBad(value.StatusCode) || value.Value == null) {
                return false;
            }
            try {
                number = Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        private DataValue Compute(DateTime start, DateTime end, List<DataValue> interval)
        {
            var id = (uint)AggregateId.Identifier;
            var good = interval.Where(v => StatusCode.IsGood(v.StatusCode)).ToList();
            var numbers = new List<double>();
            foreach (var value in good) {
                double number;
                if (TryGetNumber(value, out number)) {
                    numbers.Add(number);
                }
            }
            var seconds = Math.Abs((end - start).TotalSeconds);

            switch (id) {
                case 2352: // Count
                    return Result(start, good.Count, StatusCodes.Good);
                case 2362: // PercentGood
                    return Result(start, interval.Count == 0 ? 0.0 : 100.0 * good.Count / interval.Count, StatusCodes.Good);
                case 2363: // PercentBad
                    return Result(start, interval.Count == 0 ? 0.0 : 100.0 * (interval.Count - good.Count) / interval.Count, StatusCodes.Good);
                case 2364: case 11292: { // WorstQuality
                    if (interval.Count == 0) {
                        return new DataValue((StatusCode)StatusCodes.BadNoData) { SourceTimestamp = start };
                    }
                    var worst = interval.OrderByDescending(v => v.StatusCode.Code >> 30).First().StatusCode;
                    return Result(start, worst, StatusCodes.Good);
                }
                case 2341: { // Interpolative
                    var first = interval.FirstOrDefault(v => v.SourceTimestamp == start);
                    if (first != null) {
                        return SteppedInterpolate(start, first);
                    }
                    if (lastBefore != null && interval.Count > 0 && !Stepped) {
                        return SlopedInterpolate(start, lastBefore, interval[0]);
                    }
                    if (lastBefore != null) {
                        return SteppedInterpolate(start, lastBefore);
                    }
                    return new DataValue((StatusCode)StatusCodes.BadNoData) { SourceTimestamp = start };
                }
            }

            if (numbers.Count == 0) {
                return new DataValue((StatusCode)StatusCodes.BadNoData) { SourceTimestamp = start };
            }

            switch (id) {
                // In this stub, Average, TimeAverage and TimeAverage2 all take the plain mean of
                // the good numeric values inside the interval. The OPC UA TimeAverage aggregates
                // instead weight each value by how long it holds and use bounding values at the
                // interval edges. So for 0 at the interval start and 10 one second before a
                // ten-second interval ends, this gives 5, where a time-weighted average would give
                // about 1.
                case 2342: case 2343: case 11285: // Average, TimeAverage
                    return Result(start, numbers.Average(), StatusCodes.Good);
                case 2344: case 11304: // Total (time average times the interval)
                    // Total here is that same plain mean multiplied by the interval length in
                    // seconds. The OPC UA Total aggregate is the time integral of the value, using
                    // the time-weighted average with bounding values. Two values 0 and 10 in a
                    // 10-second interval give 50 here, whatever their timestamps.
                    return Result(start, numbers.Average() * seconds, StatusCodes.Good);
                case 2346: case 11286: // Minimum
                    return Result(start, numbers.Min(), StatusCodes.Good);
                case 2347: case 11287: // Maximum
                    return Result(start, numbers.Max(), StatusCodes.Good);
                case 2348: case 11305: { // MinimumActualTime
                    var index = numbers.IndexOf(numbers.Min());
                    return Result(good[index].SourceTimestamp, numbers[index], StatusCodes.Good);
                }
                case 2349: case 11306: { // MaximumActualTime
                    var index = numbers.IndexOf(numbers.Max());
                    return Result(good[index].SourceTimestamp, numbers[index], StatusCodes.Good);
                }
                case 2350: case 11288: // Range
                    return Result(start, numbers.Max() - numbers.Min(), StatusCodes.Good);
                case 2357: // Start
                    return Result(good[0].SourceTimestamp, good[0].Value, StatusCodes.Good);
                case 2358: // End
                    return Result(good[good.Count - 1].SourceTimestamp, good[good.Count - 1].Value, StatusCodes.Good);
                case 2359: // Delta
                    return Result(start, numbers[numbers.Count - 1] - numbers[0], StatusCodes.Good);
            }
            return new DataValue((StatusCode)StatusCodes.BadAggregateNotSupported) { SourceTimestamp = start };
        }

        private static DataValue Result(DateTime time, object value, uint statusCode)
        {
            var result = new DataValue(new Variant(value), (StatusCode)statusCode);
            result.SourceTimestamp = time;
            return result;
        }

        /// <summary>The value at the time when the value holds until the next one.</summary>
        public static DataValue SteppedInterpolate(DateTime time, DataValue value)
        {
            if (value == null) {
                return new DataValue((StatusCode)StatusCodes.BadNoData) { SourceTimestamp = time };
            }
            var result = new DataValue(value.WrappedValue, value.SourceTimestamp == time ? value.StatusCode : (StatusCode)StatusCodes.UncertainDataSubNormal);
            if (StatusCode.IsGood(value.StatusCode) && value.SourceTimestamp != time) {
                result.StatusCode = StatusCodes.Good;
            }
            result.SourceTimestamp = time;
            return result;
        }

        /// <summary>The value at the time on the straight line between two values.</summary>
        public static DataValue SlopedInterpolate(DateTime time, DataValue earlyBound, DataValue lateBound)
        {
            double early;
            double late;
            if (!TryGetNumber(earlyBound, out early) || !TryGetNumber(lateBound, out late)) {
                return SteppedInterpolate(time, earlyBound);
            }
            var span = (lateBound.SourceTimestamp - earlyBound.SourceTimestamp).TotalMilliseconds;
            var value = span == 0 ? early : early + (late - early) * (time - earlyBound.SourceTimestamp).TotalMilliseconds / span;
            return Result(time, value, StatusCodes.Good);
        }
    }
    #endregion

    #region ServerUtils
    /// <summary>Helpers of the server.</summary>
    public static partial class ServerUtils
    {
        /// <summary>Makes the diagnostic info of an error in the form the request asked for.</summary>
        public static DiagnosticInfo CreateDiagnosticInfo(IServerInternal server, OperationContext context, ServiceResult error)
        {
            if (error == null || context == null) {
                return null;
            }
            var diagnosticsMask = context.DiagnosticsMask;
            var stringTable = context.StringTable;
            var info = new DiagnosticInfo();
            if ((diagnosticsMask & (DiagnosticsMasks.ServiceSymbolicId | DiagnosticsMasks.OperationSymbolicId)) != 0 && error.SymbolicId != null) {
                info.SymbolicId = Append(stringTable, error.SymbolicId);
            }
            if ((diagnosticsMask & (DiagnosticsMasks.ServiceLocalizedText | DiagnosticsMasks.OperationLocalizedText)) != 0 && error.LocalizedText != null) {
                var text = server?.ResourceManager != null ? server.ResourceManager.Translate(context.PreferredLocales, error.LocalizedText) : error.LocalizedText;
                if (!LocalizedText.IsNullOrEmpty(text)) {
                    info.LocalizedText = Append(stringTable, text.Text);
                    if (!String.IsNullOrEmpty(text.Locale)) {
                        info.Locale = Append(stringTable, text.Locale);
                    }
                }
            }
            if ((diagnosticsMask & (DiagnosticsMasks.ServiceAdditionalInfo | DiagnosticsMasks.OperationAdditionalInfo)) != 0) {
                info.AdditionalInfo = error.AdditionalInfo;
            }
            if (error.InnerResult != null) {
                info.InnerStatusCode = error.InnerResult.StatusCode;
                info.InnerDiagnosticInfo = CreateDiagnosticInfo(server, context, error.InnerResult);
            }
            return info;
        }

        public static DiagnosticInfo CreateDiagnosticInfo(IServerInternal server, OperationContext context, StatusCode error)
        {
            return CreateDiagnosticInfo(server, context, new ServiceResult(error));
        }

        private static int Append(StringTable stringTable, string text)
        {
            if (stringTable == null) {
                return -1;
            }
            var index = stringTable.GetIndex(text);
            return index >= 0 ? index : (int)stringTable.Append(text);
        }
    }
    #endregion
}
