/*
 * Keeps a history of values of type T indexed by time. An ordered list of timestamps gives
 * positional access and the first and last times, and a dictionary maps each timestamp to its
 * value, so the two must change together. Reads and changes of both collections take the lock on
 * syncRoot. The private helpers that change them return an Exception instead of throwing, so the
 * public methods can leave the lock, raise Added, Removed or Replaced for what did succeed, and
 * only then throw. Range reads and removals treat the timestamp list as ascending and turn
 * inclusive time bounds into index bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Values are unique by Timestamp. Add rejects a second value with an existing timestamp
    /// instead of overwriting it; Replace or the indexers swap a stored value.
    /// </summary>
    [DebuggerDisplay(@"History, {StartTime} - {EndTime}, Count = {Count}")]
    public class OpcNodeHistory<T> : IEnumerable<T> where T : OpcHistoryValue
    {
        /// <summary>
        /// -1 means no limit; otherwise InsertValue evicts an entry once Count equals this value.
        /// </summary>
        private Int32 capacity;
        private Boolean enableRaisingEvents;
        /// <summary>
        /// Guards historyTimestamps and historyValues together. As a Monitor lock it is reentrant,
        /// which lets locked code call other locking members such as Contains, Enumerate or
        /// RemoveAt.
        /// </summary>
        private Object syncRoot;
        /// <summary>
        /// Index 0 backs StartTime and the last element backs EndTime. The range methods compare
        /// neighbouring entries as if the list were ascending.
        /// </summary>
        private ConcurrentList<DateTime> historyTimestamps;
        /// <summary>
        /// Must hold exactly the keys in historyTimestamps; each insert and remove path updates
        /// both collections.
        /// </summary>
        private Dictionary<DateTime, T> historyValues;
        public OpcNodeHistory()
        {
            this.capacity = -1;
            this.enableRaisingEvents = true;
            this.syncRoot = new object();
            this.historyTimestamps = new ConcurrentList<DateTime>();
            this.historyValues = new Dictionary<DateTime, T>();
        }
        public OpcNodeHistory(Int32 capacity) : this()
        {
            // Accepts -1 for no limit or any non-negative count; anything below -1 is rejected.
            ArgumentValidator.IsInRange(capacity, @"capacity", -1, Int32.MaxValue);
            this.capacity = capacity;
        }
        /// <summary>
        /// Denies a capacity other than -1 (no limit) or a non-negative count.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"/>
        internal static void DenyInvalidCapacity(Int32 capacity, String name)
        {
            ArgumentValidator.IsInRange(capacity, name, -1, Int32.MaxValue);
        }
        public OpcNodeHistory(IEnumerable<T> values) : this(-1, values)
        {
        }
        public OpcNodeHistory(Int32 capacity, IEnumerable<T> values) : this(capacity)
        {
            ArgumentValidator.IsNotNull(values, @"values", false);
            // When more values are supplied than the capacity allows, only the last ones are kept.
            // With 10 values and capacity 3, startIndex is 7 and items 7 to 9 are added. The
            // sequence is enumerated twice, once by Count and once by the loop.
            var startIndex = 0;
            if (this.capacity != -1)
            {
                startIndex = values.Count() - capacity;
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
            }
            foreach (var value in values.SkipWhile((item, index) => index < startIndex))
            {
                // Each value goes through Add, so a duplicate timestamp throws out of the
                // constructor.
                this.Add(value);
            }
        }
        /// <summary>
        /// The cast selects the IEnumerable&lt;T&gt; constructor rather than this params overload.
        /// </summary>
        public OpcNodeHistory(params T[] values) : this((IEnumerable<T>) values)
        {
        }
        public OpcNodeHistory(Int32 capacity, params T[] values) : this(capacity, (IEnumerable<T>) values)
        {
        }
        // This event is raised when history gets added
        public event EventHandler<OpcNodeHistoryEventArgs<T>> Added;
        // This event is raised when history gets removed
        public event EventHandler<OpcNodeHistoryEventArgs<T>> Removed;
        // This event is raised when a history gets replaced
        public event EventHandler<OpcNodeHistoryEventArgs<T>> Replaced;
        // This property gets or sets a history value at the specified index.
        public T this[Int32 index]
        {
            get
            {
                lock (this.syncRoot)
                {
                    // Resolves the position to its timestamp and reuses the timestamp indexer.
                    return this[this.historyTimestamps[index]];
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    // Goes through the timestamp setter, so Replaced is raised for the value being
                    // overwritten.
                    this[this.historyTimestamps[index]] = value;
                }
            }
        }
        // This property gets or sets a history value with the specified timestamp.
        public T this[DateTime timestamp]
        {
            get
            {
                lock (this.syncRoot)
                {
                    // Dictionary lookup, so a timestamp not in the history throws
                    // KeyNotFoundException.
                    return this.historyValues[timestamp];
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    // Reading the old value first makes this setter throw KeyNotFoundException for
                    // an unknown timestamp, so it can only replace and never add.
                    var old = this.historyValues[timestamp];
                    this.historyValues[timestamp] = value;
                    // Replaced carries the previous value, and its handlers run while the lock is
                    // still held.
                    this.RaiseReplaced(old);
                }
            }
        }
        // This property returns the maximum number of history entries to maintain.
        public Int32 Capacity
        {
            get
            {
                return this.capacity;
            }
        }
        // This property returns the number of available history values in this history.
        public Int32 Count
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.historyTimestamps.Count;
                }
            }
        }
        /// <summary>
        /// When false, the Raise helpers skip the On methods: changes still happen, but no Added,
        /// Removed or Replaced handler runs.
        /// </summary>
        public Boolean EnableRaisingEvents
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.enableRaisingEvents;
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.enableRaisingEvents = value;
                }
            }
        }
        // This property returns the timestamp of the last history entry.
        public DateTime? EndTime
        {
            get
            {
                lock (this.syncRoot)
                {
                    // Null on an empty history makes the lifted comparisons in the range methods
                    // false.
                    if (this.historyTimestamps.Count == 0)
                    {
                        return null;
                    }
                    return this.historyTimestamps[this.historyTimestamps.Count - 1];
                }
            }
        }
        // This property returns the timestamp of the first history entry.
        public DateTime? StartTime
        {
            get
            {
                lock (this.syncRoot)
                {
                    if (this.historyTimestamps.Count == 0)
                    {
                        return null;
                    }
                    return this.historyTimestamps[0];
                }
            }
        }
        // This method appends a history value to the history list.
        public void Add(T value)
        {
            ArgumentValidator.IsNotNull(value, @"value", false);
            var error = default(Exception);
            lock (this.syncRoot)
            {
                // InsertValue reports a duplicate timestamp as a returned exception. It is thrown
                // here after the lock is released; on success, Added is likewise raised outside
                // the lock.
                error = this.InsertValue(value);
            }
            if (error == null)
            {
                this.RaiseAdded(value);
                return;
            }
            throw error;
        }
        // This method appends multiple history values to the history list.
        public void AddRange(IEnumerable<T> values)
        {
            ArgumentValidator.IsNotNull(values, @"values", false);
            // Materialized once, so the source is enumerated a single time and the index can name
            // the failing element.
            var addedValues = values.ToArray();
            var insertedValues = new List<T>(addedValues.Length);
            var error = default(Exception);
            lock (this.syncRoot)
            {
                for (var index = 0; index < addedValues.Length; index++)
                {
                    var value = addedValues[index];
                    ArgumentValidator.IsNotNull(value, $"values[{index}]", false);
                    // Insertion stops at the first duplicate timestamp. Values before it stay
                    // inserted and values after it are not tried.
                    error = this.InsertValue(value);
                    if (error != null)
                    {
                        break;
                    }
                    insertedValues.Add(value);
                }
            }
            // Added is raised once for the values that did go in, even when that list is empty,
            // and then the stored error is thrown. Adding times 1, 2, 1 to an empty history
            // inserts 1 and 2, reports both, then throws for the second 1.
            this.RaiseAdded(insertedValues);
            if (error != null)
            {
                throw error;
            }
        }
        public void AddRange(params T[] values)
        {
            // The cast routes to the IEnumerable<T> overload instead of calling this params
            // overload again.
            this.AddRange((IEnumerable<T>) values);
        }
        // This method removes all history values from the history list.
        public void Clear()
        {
            var removedValues = default(IEnumerable<T>);
            lock (this.syncRoot)
            {
                // The values are captured before the collections are cleared so Removed can report
                // them; Enumerate re-enters syncRoot.
                removedValues = this.Enumerate().ToArray();
                this.historyTimestamps.Clear();
                this.historyValues.Clear();
            }
            // Raised even when the history was already empty, then with no values.
            this.RaiseRemoved(removedValues);
        }
        // This method detemines whether a specific history value with the timestamp is in this history.
        public Boolean Contains(DateTime timestamp)
        {
            lock (this.syncRoot)
            {
                return this.historyTimestamps.Contains(timestamp);
            }
        }
        // This method determines whether the specific history value is in this history.
        public Boolean Contains(T value)
        {
            ArgumentValidator.IsNotNull(value, @"value", false);
            lock (this.syncRoot)
            {
                var timestamp = value.Timestamp;
                // The timestamp must exist and the stored value's Equals must accept the argument,
                // so a different value at the same time gives false.
                return this.Contains(timestamp) && this.historyValues[timestamp].Equals(value);
            }
        }
        // This method enumerates all history values in the history list.
        public IEnumerable<T> Enumerate()
        {
            // Because this is an iterator, the lock is taken at the first MoveNext and held
            // between yields until the loop ends or the enumerator is disposed. Other threads
            // touching the history wait while a caller iterates.
            lock (this.syncRoot)
            {
                for (var index = 0; index < this.historyTimestamps.Count; index++)
                {
                    yield return this.historyValues[this.historyTimestamps[index]];
                }
            }
        }
        public IEnumerable<T> Enumerate(DateTime? startTime)
        {
            // A null start means no lower bound, so all entries are enumerated without the range
            // logic.
            if (startTime == null)
            {
                return this.Enumerate();
            }
            return this.Enumerate(startTime, null);
        }
        // This method enumerates all history values in the history list, starting at the specified time, and ending at the specified time including limit values.
        public IEnumerable<T> Enumerate(DateTime? startTime, DateTime? endTime)
        {
            // MinValue and MaxValue count as open bounds, the same as null. As this is an
            // iterator, none of this runs until enumeration starts.
            if ((startTime == DateTime.MinValue) || (startTime == DateTime.MaxValue))
            {
                startTime = null;
            }
            if ((endTime == DateTime.MinValue) || (endTime == DateTime.MaxValue))
            {
                endTime = null;
            }
            // If the start time is greater than the end time, then swap.
            if ((startTime > endTime))
            {
                var swap = startTime;
                startTime = endTime;
                endTime = swap;
            }
            // Check whether the read operation is outside the available timestamps. In this case ignore it by returning an empty enumeration.
            if ((startTime == null || startTime <= this.EndTime) && (endTime == null || endTime >= this.StartTime))
            {
                lock (this.syncRoot)
                {
                    // Determine the read start and end indenxes. Enumeration happens at these boundaries, regardless of the existence of limit values.
                    var startIndex = 0;
                    // An exact match starts the range; otherwise the first timestamp after
                    // startTime does, so the start bound is inclusive.
                    if (startTime > this.StartTime)
                    {
                        startIndex = this.historyTimestamps.IndexOf(startTime.Value);
                        if (startIndex == -1)
                        {
                            for (var index = 0; index < this.historyTimestamps.Count; index++)
                            {
                                var high = this.historyTimestamps[index];
                                if (high > startTime)
                                {
                                    startIndex = index;
                                    break;
                                }
                            }
                        }
                    }
                    var endIndex = this.historyTimestamps.Count - 1;
                    // Mirrors the start search from the end: an exact match is included, otherwise
                    // the last timestamp before endTime closes the range.
                    if (endTime < this.EndTime)
                    {
                        endIndex = this.historyTimestamps.IndexOf(endTime.Value);
                        if (endIndex == -1)
                        {
                            for (var index = (this.historyTimestamps.Count - 1); index >= 0; index--)
                            {
                                var low = this.historyTimestamps[index];
                                if (low < endTime)
                                {
                                    endIndex = index;
                                    break;
                                }
                            }
                        }
                    }
                    // With entries at 10:00, 10:05 and 10:10, start 10:03 and end 10:07 give
                    // indexes 1 and 1, yielding only 10:05. Start 10:06 and end 10:08 give
                    // startIndex 2 and endIndex 1, so nothing is yielded.
                    for (var index = startIndex; index <= endIndex; index++)
                    {
                        yield return this.historyValues[this.historyTimestamps[index]];
                    }
                }
            }
        }
        public IEnumerator<T> GetEnumerator()
        {
            // Goes through Enumerate, so a foreach over the history holds the lock for the whole
            // loop.
            return this.Enumerate().GetEnumerator();
        }
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        // This method removes the first occurence of a specific history value from this history.
        public Boolean Remove(T value)
        {
            // Returns false without any event when the timestamp is absent or holds a different
            // value.
            var result = false;
            ArgumentValidator.IsNotNull(value, @"value", false);
            lock (this.syncRoot)
            {
                // Make sure the specified value is in the current history list before actually remove it.
                if (this.Contains(value))
                {
                    // Removes by timestamp once Contains has confirmed the match. The nested
                    // RemoveAt re-enters the lock and raises Removed before the lock is released.
                    this.RemoveAt(value.Timestamp);
                    result = true;
                }
            }
            return result;
        }
        // This method removes the history value at the specified index.
        public void RemoveAt(Int32 index)
        {
            var error = default(Exception);
            var value = default(T);
            lock (this.syncRoot)
            {
                // An index outside 0 to Count-1 comes back as an exception, thrown here after
                // leaving the lock and without any event.
                error = this.RemoveValueAt(index, out value);
            }
            if (error == null)
            {
                this.RaiseRemoved(value);
                return;
            }
            throw error;
        }
        // This method removes the history value with the specified timestamp.
        public void RemoveAt(DateTime timestamp)
        {
            var error = default(Exception);
            var value = default(T);
            lock (this.syncRoot)
            {
                // An unknown timestamp comes back as an exception, thrown after leaving the lock
                // and without any event.
                error = this.RemoveValueAt(timestamp, out value);
            }
            if (error == null)
            {
                this.RaiseRemoved(value);
                return;
            }
            throw error;
        }
        // This method removes the history values with the specified timestamps.
        public void RemoveAt(IEnumerable<DateTime> timestamps)
        {
            ArgumentValidator.IsNotNull(timestamps, @"timestamps", false);
            // Materialized once so the timestamps are enumerated a single time.
            var removedTimestamps = timestamps.ToArray();
            var removedValues = new List<T>(removedTimestamps.Length);
            var error = default(Exception);
            lock (this.syncRoot)
            {
                var value = default(T);
                for (var index = 0; index < removedTimestamps.Length; index++)
                {
                    var timestamp = removedTimestamps[index];
                    // Stops at the first timestamp that is not present; removals done before it
                    // remain.
                    error = this.RemoveValueAt(timestamp, out value);
                    if (error != null)
                    {
                        break;
                    }
                    removedValues.Add(value);
                }
            }
            // Removed is raised once for what was removed, then the error is thrown. Removing
            // 10:00, 11:00 and 10:05 when 11:00 is missing removes only 10:00 and leaves 10:05.
            this.RaiseRemoved(removedValues);
            if (error != null)
            {
                throw error;
            }
        }
        public void RemoveAt(params DateTime[] timestamps)
        {
            ArgumentValidator.IsNotNull(timestamps, @"timestamps", false);
            // An empty array removes nothing and raises no event, while a single timestamp gets
            // the single-value Removed event.
            if (timestamps.Length == 0)
            {
                return;
            }
            if (timestamps.Length == 1)
            {
                this.RemoveAt(timestamps[0]);
                return;
            }
            // The cast routes to the IEnumerable<DateTime> overload instead of calling this params
            // overload again.
            this.RemoveAt((IEnumerable<DateTime>) timestamps);
        }
        // This method removes the specified history values with the timestamps starting at the specified time, and ending at the specified time including limit values.
        public void RemoveRange(DateTime? startTime)
        {
            if (startTime == null)
            {
                // A null start removes everything through Clear.
                this.Clear();
                return;
            }
            this.RemoveRange(startTime, null);
        }
        public void RemoveRange(DateTime? startTime, DateTime? endTime)
        {
            // Bounds are normalized as in Enumerate; this method is not an iterator, so it runs at
            // once.
            if ((startTime == DateTime.MinValue) || (startTime == DateTime.MaxValue))
            {
                startTime = null;
            }
            if ((endTime == DateTime.MinValue) || (endTime == DateTime.MaxValue))
            {
                endTime = null;
            }
            // If the start time is greater than the end time, then swap.
            if ((startTime > endTime))
            {
                var swap = startTime;
                startTime = endTime;
                endTime = swap;
            }
            // Check whether the remove operation is outside the available timestamps. In this case ignore it.
            if ((startTime == null || startTime <= this.EndTime) && (endTime == null || endTime >= this.StartTime))
            {
                var removedValues = new List<T>();
                var error = default(Exception);
                lock (this.syncRoot)
                {
                    // Determine the read start and end indenxes. Removal happens at these boundaries, regardless of the existence of limit values.
                    var startIndex = 0;
                    // Index bounds are found exactly as in Enumerate, so both time bounds are
                    // inclusive. A range lying between two entries gives startIndex greater than
                    // endIndex and removes nothing.
                    if (startTime > this.StartTime)
                    {
                        startIndex = this.historyTimestamps.IndexOf(startTime.Value);
                        if (startIndex == -1)
                        {
                            for (var index = 0; index < this.historyTimestamps.Count; index++)
                            {
                                var high = this.historyTimestamps[index];
                                if (high > startTime)
                                {
                                    startIndex = index;
                                    break;
                                }
                            }
                        }
                    }
                    var endIndex = this.historyTimestamps.Count - 1;
                    if (endTime < this.EndTime)
                    {
                        endIndex = this.historyTimestamps.IndexOf(endTime.Value);
                        if (endIndex == -1)
                        {
                            for (var index = this.historyTimestamps.Count - 1; index >= 0; index--)
                            {
                                var low = this.historyTimestamps[index];
                                if (low < endTime)
                                {
                                    endIndex = index;
                                    break;
                                }
                            }
                        }
                    }
                    var removedValue = default(T);
                    // Removal walks down from endIndex, so each removal leaves the lower indexes
                    // still to be visited unchanged; removedValues ends up in descending index
                    // order.
                    for (var index = endIndex; index >= startIndex; index--)
                    {
                        error = this.RemoveValueAt(index, out removedValue);
                        if (error != null)
                        {
                            break;
                        }
                        removedValues.Add(removedValue);
                    }
                }
                // Raised even when nothing was removed, before any error is thrown.
                this.RaiseRemoved(removedValues);
                if (error != null)
                {
                    throw error;
                }
            }
        }
        // This method replaces the specified history value in the history list.
        public void Replace(T value)
        {
            ArgumentValidator.IsNotNull(value, @"value", false);
            var error = default(Exception);
            var replacedValue = default(T);
            lock (this.syncRoot)
            {
                // ReplaceValue finds the stored value by the new value's Timestamp.
                error = this.ReplaceValue(value, out replacedValue);
            }
            if (error == null)
            {
                // Replaced carries the value that was overwritten, not the new one.
                this.RaiseReplaced(replacedValue);
                return;
            }
            throw error;
        }
        protected virtual void OnAdded(OpcNodeHistoryEventArgs<T> e)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            var handler = this.Added;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnRemoved(OpcNodeHistoryEventArgs<T> e)
        {
            var handler = this.Removed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnReplaced(OpcNodeHistoryEventArgs<T> e)
        {
            var handler = this.Replaced;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Called with syncRoot held. It returns an ArgumentException for a duplicate timestamp
        /// instead of throwing, so the caller decides when to throw.
        /// </summary>
        private Exception InsertValue(T value)
        {
            var error = default(Exception);
            var timestamp = value.Timestamp;
            if (this.historyTimestamps.Contains(timestamp))
            {
                error = new ArgumentException(string.Format(Strings.ErrorHistoryValueWithSameTimestampAlreadyExists, timestamp));
            }
            else
            {
                // If the collection capacity is reached, remove the first item.
                if (this.capacity == this.historyTimestamps.Count)
                {
                    // When full, the entry at index 0 is removed through the public RemoveAt,
                    // which re-enters the lock and raises Removed before the new value is stored.
                    // With capacity -1, Count never equals the capacity.
                    this.RemoveAt(0);
                }
                // Both collections are updated together so their keys stay in step.
                this.historyTimestamps.Insert(timestamp);
                this.historyValues.Add(timestamp, value);
            }
            return error;
        }
        /// <summary>
        /// The Raise helpers read enableRaisingEvents without taking the lock and build new event
        /// args for each notification.
        /// </summary>
        private void RaiseAdded(T value)
        {
            if (this.enableRaisingEvents)
            {
                this.OnAdded(new OpcNodeHistoryEventArgs<T>(value));
            }
        }
        private void RaiseAdded(IEnumerable<T> values)
        {
            if (this.enableRaisingEvents)
            {
                this.OnAdded(new OpcNodeHistoryEventArgs<T>(values));
            }
        }
        private void RaiseRemoved(T value)
        {
            if (this.enableRaisingEvents)
            {
                this.OnRemoved(new OpcNodeHistoryEventArgs<T>(value));
            }
        }
        private void RaiseRemoved(IEnumerable<T> values)
        {
            if (this.enableRaisingEvents)
            {
                this.OnRemoved(new OpcNodeHistoryEventArgs<T>(values));
            }
        }
        private void RaiseReplaced(T value)
        {
            if (this.enableRaisingEvents)
            {
                this.OnReplaced(new OpcNodeHistoryEventArgs<T>(value));
            }
        }
        /// <summary>
        /// Called with syncRoot held. An index outside 0 to Count-1 yields
        /// ArgumentOutOfRangeException and leaves value at default.
        /// </summary>
        private Exception RemoveValueAt(Int32 index, out T value)
        {
            var error = default(Exception);
            value = default(T);
            if ((index < 0) || (index >= this.historyTimestamps.Count))
            {
                error = new ArgumentOutOfRangeException(string.Format(Strings.ErrorHistoryValueWithIndexIsOutOfRange, index));
            }
            else
            {
                var timestamp = this.historyTimestamps[index];
                value = this.historyValues[timestamp];
                // Remove the history entry.
                this.historyTimestamps.RemoveAt(index);
                this.historyValues.Remove(timestamp);
            }
            return error;
        }
        /// <summary>
        /// Finds the position of the timestamp so both collections can be updated; an unknown
        /// timestamp returns an exception and leaves value at default.
        /// </summary>
        private Exception RemoveValueAt(DateTime timestamp, out T value)
        {
            var error = default(Exception);
            value = default(T);
            var index = this.historyTimestamps.IndexOf(timestamp);
            if (index == -1)
            {
                error = new ArgumentOutOfRangeException(string.Format(Strings.ErrorHistoryValueWithTimestampIsOutOfRange, timestamp));
            }
            else
            {
                value = this.historyValues[timestamp];
                this.historyTimestamps.RemoveAt(index);
                this.historyValues.Remove(timestamp);
            }
            return error;
        }
        /// <summary>
        /// Only an existing timestamp can be replaced. The old value is handed back for the
        /// Replaced event, and the timestamp list is left untouched because the key does not
        /// change.
        /// </summary>
        private Exception ReplaceValue(T value, out T old)
        {
            var error = default(Exception);
            old = default(T);
            var timestamp = value.Timestamp;
            if (this.historyTimestamps.Contains(timestamp))
            {
                old = this.historyValues[timestamp];
                this.historyValues[timestamp] = value;
            }
            else
            {
                error = new ArgumentException(string.Format(Strings.ErrorHistoryValueWithTimestampIsUnavailable, timestamp));
            }
            return error;
        }
    }
}
